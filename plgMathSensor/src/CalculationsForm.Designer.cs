namespace plgMathSensor
{
    partial class CalculationsForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculationsForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rtFormula = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numSensor = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonParseFormula = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.btnLoadTemplate = new System.Windows.Forms.Button();
            this.btnSaveTemplate = new System.Windows.Forms.Button();
            this.ofdLoadTemplate = new System.Windows.Forms.OpenFileDialog();
            this.sfdSaveTemplate = new System.Windows.Forms.SaveFileDialog();
            this.label5 = new System.Windows.Forms.Label();
            this.rtfComment = new System.Windows.Forms.RichTextBox();
            this.flpInputVariables = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.numSensor)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(506, 244);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 39;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(425, 244);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // rtFormula
            // 
            this.rtFormula.Location = new System.Drawing.Point(10, 34);
            this.rtFormula.Name = "rtFormula";
            this.rtFormula.Size = new System.Drawing.Size(571, 46);
            this.rtFormula.TabIndex = 41;
            this.rtFormula.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 42;
            this.label1.Text = "Formula:";
            // 
            // numSensor
            // 
            this.numSensor.Location = new System.Drawing.Point(117, 282);
            this.numSensor.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.numSensor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSensor.Name = "numSensor";
            this.numSensor.Size = new System.Drawing.Size(50, 20);
            this.numSensor.TabIndex = 43;
            this.numSensor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSensor.ValueChanged += new System.EventHandler(this.NumSensor_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 284);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 44;
            this.label2.Text = "Number of Invalues:";
            // 
            // buttonParseFormula
            // 
            this.buttonParseFormula.Location = new System.Drawing.Point(335, 8);
            this.buttonParseFormula.Name = "buttonParseFormula";
            this.buttonParseFormula.Size = new System.Drawing.Size(84, 23);
            this.buttonParseFormula.TabIndex = 45;
            this.buttonParseFormula.Text = "Test Formula";
            this.buttonParseFormula.UseVisualStyleBackColor = true;
            this.buttonParseFormula.Click += new System.EventHandler(this.ButtonParseFormula_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(425, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 46;
            this.label3.Text = "Result:";
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.Location = new System.Drawing.Point(471, 13);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(13, 13);
            this.lblResult.TabIndex = 47;
            this.lblResult.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(12, 87);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(238, 20);
            this.label4.TabIndex = 48;
            this.label4.Text = "Use dot (.) as decimal seperator!";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(245, 8);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(84, 23);
            this.button2.TabIndex = 49;
            this.button2.Text = "Function help";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.ButtonShowHelp_Click);
            // 
            // btnLoadTemplate
            // 
            this.btnLoadTemplate.Location = new System.Drawing.Point(10, 244);
            this.btnLoadTemplate.Name = "btnLoadTemplate";
            this.btnLoadTemplate.Size = new System.Drawing.Size(100, 23);
            this.btnLoadTemplate.TabIndex = 51;
            this.btnLoadTemplate.Text = "Load Template";
            this.btnLoadTemplate.UseVisualStyleBackColor = true;
            this.btnLoadTemplate.Click += new System.EventHandler(this.BtnLoadTemplate_Click);
            // 
            // btnSaveTemplate
            // 
            this.btnSaveTemplate.Location = new System.Drawing.Point(117, 244);
            this.btnSaveTemplate.Name = "btnSaveTemplate";
            this.btnSaveTemplate.Size = new System.Drawing.Size(100, 23);
            this.btnSaveTemplate.TabIndex = 50;
            this.btnSaveTemplate.Text = "Save Template";
            this.btnSaveTemplate.UseVisualStyleBackColor = true;
            this.btnSaveTemplate.Click += new System.EventHandler(this.BtnSaveTemplate_Click);
            // 
            // ofdLoadTemplate
            // 
            this.ofdLoadTemplate.DefaultExt = "frmt";
            this.ofdLoadTemplate.FileName = "openFileDialog1";
            this.ofdLoadTemplate.Filter = "Math-Template|*.frmt";
            // 
            // sfdSaveTemplate
            // 
            this.sfdSaveTemplate.DefaultExt = "frmt";
            this.sfdSaveTemplate.Filter = "Math-Template|*.frmt";
            this.sfdSaveTemplate.OverwritePrompt = false;
            this.sfdSaveTemplate.FileOk += new System.ComponentModel.CancelEventHandler(this.SfdSaveTemplate_FileOk);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 121);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 13);
            this.label5.TabIndex = 53;
            this.label5.Text = "Comments:";
            // 
            // rtfComment
            // 
            this.rtfComment.Location = new System.Drawing.Point(10, 137);
            this.rtfComment.Name = "rtfComment";
            this.rtfComment.Size = new System.Drawing.Size(571, 98);
            this.rtfComment.TabIndex = 52;
            this.rtfComment.Text = "";
            // 
            // flpInputVariables
            // 
            this.flpInputVariables.AutoScroll = true;
            this.flpInputVariables.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpInputVariables.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flpInputVariables.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpInputVariables.Location = new System.Drawing.Point(10, 305);
            this.flpInputVariables.Name = "flpInputVariables";
            this.flpInputVariables.Size = new System.Drawing.Size(571, 133);
            this.flpInputVariables.TabIndex = 54;
            this.flpInputVariables.WrapContents = false;
            // 
            // CalculationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(600, 452);
            this.Controls.Add(this.flpInputVariables);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.rtfComment);
            this.Controls.Add(this.btnLoadTemplate);
            this.Controls.Add(this.btnSaveTemplate);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonParseFormula);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.numSensor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rtFormula);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::plgMathSensor.Properties.Resources.vis_blueinone;
            this.MaximizeBox = false;
            this.Name = "CalculationsForm";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.Text = "Math Sensor";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ConfigWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numSensor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        struct ConfigFields
        {
            public System.Windows.Forms.Label lblName;
            public System.Windows.Forms.ComboBox cmbSensor, cmbValue;
            public System.Windows.Forms.Label lblSensorData;
            public System.Windows.Forms.FlowLayoutPanel VariableControlsPanel;
        }
        
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RichTextBox rtFormula;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numSensor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonParseFormula;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button btnLoadTemplate;
        private System.Windows.Forms.Button btnSaveTemplate;
        private System.Windows.Forms.OpenFileDialog ofdLoadTemplate;
        private System.Windows.Forms.SaveFileDialog sfdSaveTemplate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RichTextBox rtfComment;
        private System.Windows.Forms.FlowLayoutPanel flpInputVariables;
    }
}
