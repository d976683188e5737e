namespace KeyManager
{
  partial class KeyManagerForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeyManagerForm));
      this.serialNumberLabel = new System.Windows.Forms.Label();
      this.label17 = new System.Windows.Forms.Label();
      this.textBoxKeyTupel4 = new System.Windows.Forms.TextBox();
      this.textBoxKeyTupel3 = new System.Windows.Forms.TextBox();
      this.textBoxKeyTupel2 = new System.Windows.Forms.TextBox();
      this.textBoxKeyTupel1 = new System.Windows.Forms.TextBox();
      this.buttonWrite = new System.Windows.Forms.Button();
      this.label18 = new System.Windows.Forms.Label();
      this.label19 = new System.Windows.Forms.Label();
      this.lblOPC = new System.Windows.Forms.Label();
      this.lblLog = new System.Windows.Forms.Label();
      this.comboBoxKey = new System.Windows.Forms.ComboBox();
      this.enabledFermenterNumberLable = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.GetKeyButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // serialNumberLabel
      // 
      this.serialNumberLabel.AutoSize = true;
      this.serialNumberLabel.Location = new System.Drawing.Point(91, 15);
      this.serialNumberLabel.Name = "serialNumberLabel";
      this.serialNumberLabel.Size = new System.Drawing.Size(13, 13);
      this.serialNumberLabel.TabIndex = 171;
      this.serialNumberLabel.Text = "0";
      // 
      // label17
      // 
      this.label17.AutoSize = true;
      this.label17.Location = new System.Drawing.Point(14, 15);
      this.label17.Name = "label17";
      this.label17.Size = new System.Drawing.Size(74, 13);
      this.label17.TabIndex = 170;
      this.label17.Text = "Serial number:";
      // 
      // textBoxKeyTupel4
      // 
      this.textBoxKeyTupel4.Location = new System.Drawing.Point(218, 75);
      this.textBoxKeyTupel4.MaxLength = 8;
      this.textBoxKeyTupel4.Name = "textBoxKeyTupel4";
      this.textBoxKeyTupel4.Size = new System.Drawing.Size(61, 20);
      this.textBoxKeyTupel4.TabIndex = 4;
      this.textBoxKeyTupel4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TupelTextBox_MouseClick);
      this.textBoxKeyTupel4.TextChanged += new System.EventHandler(this.TupelTextBox_TextChanged);
      // 
      // textBoxKeyTupel3
      // 
      this.textBoxKeyTupel3.Location = new System.Drawing.Point(151, 75);
      this.textBoxKeyTupel3.MaxLength = 8;
      this.textBoxKeyTupel3.Name = "textBoxKeyTupel3";
      this.textBoxKeyTupel3.Size = new System.Drawing.Size(61, 20);
      this.textBoxKeyTupel3.TabIndex = 3;
      this.textBoxKeyTupel3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TupelTextBox_MouseClick);
      this.textBoxKeyTupel3.TextChanged += new System.EventHandler(this.TupelTextBox_TextChanged);
      // 
      // textBoxKeyTupel2
      // 
      this.textBoxKeyTupel2.Location = new System.Drawing.Point(84, 75);
      this.textBoxKeyTupel2.MaxLength = 8;
      this.textBoxKeyTupel2.Name = "textBoxKeyTupel2";
      this.textBoxKeyTupel2.Size = new System.Drawing.Size(61, 20);
      this.textBoxKeyTupel2.TabIndex = 2;
      this.textBoxKeyTupel2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TupelTextBox_MouseClick);
      this.textBoxKeyTupel2.TextChanged += new System.EventHandler(this.TupelTextBox_TextChanged);
      // 
      // textBoxKeyTupel1
      // 
      this.textBoxKeyTupel1.Location = new System.Drawing.Point(17, 75);
      this.textBoxKeyTupel1.MaxLength = 8;
      this.textBoxKeyTupel1.Name = "textBoxKeyTupel1";
      this.textBoxKeyTupel1.Size = new System.Drawing.Size(61, 20);
      this.textBoxKeyTupel1.TabIndex = 1;
      this.textBoxKeyTupel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TupelTextBox_MouseClick);
      this.textBoxKeyTupel1.TextChanged += new System.EventHandler(this.TupelTextBox_TextChanged);
      // 
      // buttonWrite
      // 
      this.buttonWrite.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonWrite.Location = new System.Drawing.Point(204, 171);
      this.buttonWrite.Name = "buttonWrite";
      this.buttonWrite.Size = new System.Drawing.Size(75, 23);
      this.buttonWrite.TabIndex = 5;
      this.buttonWrite.Text = "&Write";
      this.buttonWrite.UseVisualStyleBackColor = true;
      this.buttonWrite.Click += new System.EventHandler(this.ButtonWriteClick);
      // 
      // label18
      // 
      this.label18.AutoSize = true;
      this.label18.Location = new System.Drawing.Point(14, 116);
      this.label18.Name = "label18";
      this.label18.Size = new System.Drawing.Size(48, 13);
      this.label18.TabIndex = 172;
      this.label18.Text = "Logging:";
      // 
      // label19
      // 
      this.label19.AutoSize = true;
      this.label19.Location = new System.Drawing.Point(14, 146);
      this.label19.Name = "label19";
      this.label19.Size = new System.Drawing.Size(32, 13);
      this.label19.TabIndex = 173;
      this.label19.Text = "OPC:";
      // 
      // lblOPC
      // 
      this.lblOPC.AutoSize = true;
      this.lblOPC.Location = new System.Drawing.Point(111, 146);
      this.lblOPC.Name = "lblOPC";
      this.lblOPC.Size = new System.Drawing.Size(46, 13);
      this.lblOPC.TabIndex = 177;
      this.lblOPC.Text = "disabled";
      // 
      // lblLog
      // 
      this.lblLog.AutoSize = true;
      this.lblLog.Location = new System.Drawing.Point(111, 116);
      this.lblLog.Name = "lblLog";
      this.lblLog.Size = new System.Drawing.Size(46, 13);
      this.lblLog.TabIndex = 176;
      this.lblLog.Text = "disabled";
      // 
      // comboBoxKey
      // 
      this.comboBoxKey.FormattingEnabled = true;
      this.comboBoxKey.Items.AddRange(new object[] {
            "Fermenter Key 2-4",
            "Fermenter Key 5-8",
            "Fermenter Key 9-12",
            "Fermenter Key 13-16",
            "OPC Key"});
      this.comboBoxKey.Location = new System.Drawing.Point(17, 45);
      this.comboBoxKey.Name = "comboBoxKey";
      this.comboBoxKey.Size = new System.Drawing.Size(262, 21);
      this.comboBoxKey.TabIndex = 0;
      this.comboBoxKey.Text = "Fermenter Key 2-4";
      this.comboBoxKey.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxKeySelectionChangeCommitted);
      // 
      // enabledFermenterNumberLable
      // 
      this.enabledFermenterNumberLable.AutoSize = true;
      this.enabledFermenterNumberLable.Location = new System.Drawing.Point(111, 176);
      this.enabledFermenterNumberLable.Name = "enabledFermenterNumberLable";
      this.enabledFermenterNumberLable.Size = new System.Drawing.Size(13, 13);
      this.enabledFermenterNumberLable.TabIndex = 184;
      this.enabledFermenterNumberLable.Text = "0";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(14, 176);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(98, 13);
      this.label2.TabIndex = 183;
      this.label2.Text = "enabled Fermenter:";
      // 
      // GetKeyButton
      // 
      this.GetKeyButton.BackgroundImage = global::KeyManager.Properties.Resources.BlueLupe18;
      this.GetKeyButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.GetKeyButton.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
      this.GetKeyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.GetKeyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.GetKeyButton.ForeColor = System.Drawing.SystemColors.ControlText;
      this.GetKeyButton.Location = new System.Drawing.Point(204, 136);
      this.GetKeyButton.Name = "GetKeyButton";
      this.GetKeyButton.Padding = new System.Windows.Forms.Padding(5);
      this.GetKeyButton.Size = new System.Drawing.Size(75, 23);
      this.GetKeyButton.TabIndex = 185;
      this.GetKeyButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.GetKeyButton.UseVisualStyleBackColor = true;
      this.GetKeyButton.Click += new System.EventHandler(this.GetKey_Click);
      // 
      // KeyManagerForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(299, 215);
      this.Controls.Add(this.GetKeyButton);
      this.Controls.Add(this.enabledFermenterNumberLable);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.comboBoxKey);
      this.Controls.Add(this.lblOPC);
      this.Controls.Add(this.lblLog);
      this.Controls.Add(this.label19);
      this.Controls.Add(this.label18);
      this.Controls.Add(this.serialNumberLabel);
      this.Controls.Add(this.label17);
      this.Controls.Add(this.textBoxKeyTupel4);
      this.Controls.Add(this.textBoxKeyTupel3);
      this.Controls.Add(this.textBoxKeyTupel2);
      this.Controls.Add(this.textBoxKeyTupel1);
      this.Controls.Add(this.buttonWrite);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "KeyManagerForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "License Manager";
      this.Load += new System.EventHandler(this.Form1Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1KeyDown);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label serialNumberLabel;
    private System.Windows.Forms.Label label17;
    private System.Windows.Forms.TextBox textBoxKeyTupel4;
    private System.Windows.Forms.TextBox textBoxKeyTupel3;
    private System.Windows.Forms.TextBox textBoxKeyTupel2;
    private System.Windows.Forms.TextBox textBoxKeyTupel1;
    private System.Windows.Forms.Button buttonWrite;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.Label lblOPC;
    private System.Windows.Forms.Label lblLog;
    private System.Windows.Forms.ComboBox comboBoxKey;
    private System.Windows.Forms.Label enabledFermenterNumberLable;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button GetKeyButton;
  }
}
