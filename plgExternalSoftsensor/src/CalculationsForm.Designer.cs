using System;
using System.Windows.Forms;
namespace plgExternalSoftsensor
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

        private struct ConfigFields
        {
            public Label lblName;
            public ComboBox cmbSensor;
            public ComboBox cmbValue;
            public Label lblSensorData;
            public FlowLayoutPanel VariableControlsPanel;
        }

        private RichTextBox InterpreterpathBox;
        private Label Interpreterpath;
        private Button Choosepath;
        private RichTextBox ScriptpathBox;
        private Label Scriptpathlbl;
        private Button LoadScirptbtn;
        private Button Cancelbtn;
        private FlowLayoutPanel flpInputVariables;
        private Label label1;
        private NumericUpDown numSensor;
        private System.Windows.Forms.OpenFileDialog OpenFileDialogExe;
        private System.Windows.Forms.OpenFileDialog OpenFileDialogScriptPy;
        private System.Windows.Forms.Button btnOK;
        private Label label2;
        private NumericUpDown numericOutValue;
        private System.Windows.Forms.SaveFileDialog saveFilePath;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.InterpreterpathBox = new System.Windows.Forms.RichTextBox();
            this.Interpreterpath = new System.Windows.Forms.Label();
            this.Choosepath = new System.Windows.Forms.Button();
            this.ScriptpathBox = new System.Windows.Forms.RichTextBox();
            this.Scriptpathlbl = new System.Windows.Forms.Label();
            this.LoadScirptbtn = new System.Windows.Forms.Button();
            this.Cancelbtn = new System.Windows.Forms.Button();
            this.flpInputVariables = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new Label();
            this.numSensor = new NumericUpDown();
            this.OpenFileDialogExe = new System.Windows.Forms.OpenFileDialog();
            this.OpenFileDialogScriptPy = new System.Windows.Forms.OpenFileDialog();
            this.btnOK = new System.Windows.Forms.Button();
            this.label2 = new Label();
            this.numericOutValue = new System.Windows.Forms.NumericUpDown();
            this.saveFilePath = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.numSensor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericOutValue)).BeginInit();
            this.SuspendLayout();
            // 
            // InterpreterpathBox
            // 
            this.InterpreterpathBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.InterpreterpathBox.Location = new System.Drawing.Point(93, 15);
            this.InterpreterpathBox.Name = "InterpreterpathBox";
            this.InterpreterpathBox.Size = new System.Drawing.Size(407, 23);
            this.InterpreterpathBox.TabIndex = 41;
            this.InterpreterpathBox.Text = "";
            // 
            // Interpreterpath
            // 
            this.Interpreterpath.AutoSize = true;
            this.Interpreterpath.Location = new System.Drawing.Point(7, 20);
            this.Interpreterpath.Name = "Interpreterpath";
            this.Interpreterpath.Size = new System.Drawing.Size(80, 13);
            this.Interpreterpath.TabIndex = 42;
            this.Interpreterpath.Text = "Interpreter Path";
            // 
            // Choosepath
            // 
            this.Choosepath.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Choosepath.Location = new System.Drawing.Point(508, 15);
            this.Choosepath.Name = "Choosepath";
            this.Choosepath.Size = new System.Drawing.Size(100, 23);
            this.Choosepath.TabIndex = 43;
            this.Choosepath.Text = "Choose Path";
            this.Choosepath.UseVisualStyleBackColor = true;
            this.Choosepath.Click += new System.EventHandler(this.Choosepath_Click);
            // 
            // ScriptpathBox
            // 
            this.ScriptpathBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ScriptpathBox.Location = new System.Drawing.Point(93, 51);
            this.ScriptpathBox.Name = "ScriptpathBox";
            this.ScriptpathBox.Size = new System.Drawing.Size(407, 23);
            this.ScriptpathBox.TabIndex = 44;
            this.ScriptpathBox.Text = "";
            // 
            // Scriptpathlbl
            // 
            this.Scriptpathlbl.AutoSize = true;
            this.Scriptpathlbl.Location = new System.Drawing.Point(7, 56);
            this.Scriptpathlbl.Name = "Scriptpathlbl";
            this.Scriptpathlbl.Size = new System.Drawing.Size(59, 13);
            this.Scriptpathlbl.TabIndex = 45;
            this.Scriptpathlbl.Text = "Script Path";
            // 
            // LoadScirptbtn
            // 
            this.LoadScirptbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LoadScirptbtn.Location = new System.Drawing.Point(508, 51);
            this.LoadScirptbtn.Name = "LoadScirptbtn";
            this.LoadScirptbtn.Size = new System.Drawing.Size(100, 23);
            this.LoadScirptbtn.TabIndex = 46;
            this.LoadScirptbtn.Text = "Choose Script";
            this.LoadScirptbtn.UseVisualStyleBackColor = true;
            this.LoadScirptbtn.Click += new System.EventHandler(this.LoadScriptbtn_Click);
            // 
            // Cancelbtn
            // 
            this.Cancelbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Cancelbtn.Location = new System.Drawing.Point(400, 86);
            this.Cancelbtn.Name = "Cancelbtn";
            this.Cancelbtn.Size = new System.Drawing.Size(100, 23);
            this.Cancelbtn.TabIndex = 48;
            this.Cancelbtn.Text = "Cancel";
            this.Cancelbtn.UseVisualStyleBackColor = true;
            this.Cancelbtn.Click += new System.EventHandler(this.Cancelbtn_Click);
            // 
            // flpInputVariables
            // 
            this.flpInputVariables.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flpInputVariables.BorderStyle = BorderStyle.FixedSingle;
            this.flpInputVariables.FlowDirection = FlowDirection.TopDown;
            this.flpInputVariables.Location = new System.Drawing.Point(10, 127);
            this.flpInputVariables.Name = "flpInputVariables";
            this.flpInputVariables.Size = new System.Drawing.Size(598, 311);
            this.flpInputVariables.TabIndex = 54;
            this.flpInputVariables.WrapContents = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 55;
            this.label1.Text = "Numbers of Invalues";
            // 
            // numSensor
            // 
            this.numSensor.Location = new System.Drawing.Point(117, 89);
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
            this.numSensor.Size = new System.Drawing.Size(45, 20);
            this.numSensor.TabIndex = 56;
            this.numSensor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSensor.ValueChanged += new System.EventHandler(this.NumSensor_ValueChanged);
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(508, 86);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 23);
            this.btnOK.TabIndex = 57;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(210, 91);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 13);
            this.label2.TabIndex = 59;
            this.label2.Text = "Numbers of Outvalues";
            // 
            // numericOutValue
            // 
            this.numericOutValue.Location = new System.Drawing.Point(328, 89);
            this.numericOutValue.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.numericOutValue.Name = "numericOutValue";
            this.numericOutValue.Size = new System.Drawing.Size(42, 20);
            this.numericOutValue.TabIndex = 60;
            this.numericOutValue.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});


            // 
            // ConfigWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(621, 452);
            this.Controls.Add(this.numericOutValue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numSensor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.flpInputVariables);
            this.Controls.Add(this.Cancelbtn);
            this.Controls.Add(this.LoadScirptbtn);
            this.Controls.Add(this.Scriptpathlbl);
            this.Controls.Add(ScriptpathBox);
            this.Controls.Add(this.Choosepath);
            this.Controls.Add(this.Interpreterpath);
            this.Controls.Add(this.InterpreterpathBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::plgExternalSoftsensor.Properties.Resources.vis_blueinone;
            this.Name = "CalculationsForm";
            this.Text = "External Softsensor";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ConfigWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numSensor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericOutValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
