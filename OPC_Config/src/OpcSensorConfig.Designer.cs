namespace OPC_Config
{
    partial class OpcSensorConfig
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcSensorConfig));
            this.buttonSave = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxMachine = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxServer = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxSensorName = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxOpcTag = new System.Windows.Forms.TextBox();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxDataType = new System.Windows.Forms.ComboBox();
            this.grpOPC = new System.Windows.Forms.GroupBox();
            this.checkBoxManualConfiguration = new System.Windows.Forms.CheckBox();
            this.checkBoxIsWritable = new System.Windows.Forms.CheckBox();
            this.comboBoxOutputType = new System.Windows.Forms.ComboBox();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.comboBoxSensor = new System.Windows.Forms.ComboBox();
            this.comboBoxSensorChannel = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.grpWrite = new System.Windows.Forms.GroupBox();
            this.label21 = new System.Windows.Forms.Label();
            this.comboBoxFermenter = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBoxFunction = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.textBoxMinimum = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxMaximum = new System.Windows.Forms.TextBox();
            this.textBoxUnit = new System.Windows.Forms.TextBox();
            this.grpMinMax = new System.Windows.Forms.GroupBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpOPC.SuspendLayout();
            this.grpWrite.SuspendLayout();
            this.grpMinMax.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(306, 401);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.ButtonSaveClick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 13);
            this.label3.TabIndex = 60;
            this.label3.Text = "Machine:";
            // 
            // textBoxMachine
            // 
            this.textBoxMachine.Location = new System.Drawing.Point(106, 25);
            this.textBoxMachine.Name = "textBoxMachine";
            this.textBoxMachine.Size = new System.Drawing.Size(170, 20);
            this.textBoxMachine.TabIndex = 0;
            this.textBoxMachine.TextChanged += new System.EventHandler(this.TextBoxMachineTextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Server:";
            this.label2.Visible = false;
            // 
            // comboBoxServer
            // 
            this.comboBoxServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxServer.FormattingEnabled = true;
            this.comboBoxServer.Location = new System.Drawing.Point(106, 51);
            this.comboBoxServer.Name = "comboBoxServer";
            this.comboBoxServer.Size = new System.Drawing.Size(170, 21);
            this.comboBoxServer.Sorted = true;
            this.comboBoxServer.TabIndex = 2;
            this.comboBoxServer.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxServerSelectionChangeCommitted);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 44;
            this.label5.Text = "Name:";
            // 
            // textBoxSensorName
            // 
            this.textBoxSensorName.Location = new System.Drawing.Point(126, 6);
            this.textBoxSensorName.Name = "textBoxSensorName";
            this.textBoxSensorName.Size = new System.Drawing.Size(168, 20);
            this.textBoxSensorName.TabIndex = 0;
            this.textBoxSensorName.TextChanged += new System.EventHandler(this.TextBoxSensorNameTextChanged);
            this.textBoxSensorName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxSensorNameKeyDown);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(282, 51);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 3;
            this.buttonBrowse.Text = "&Browse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.ButtonBrowseClick);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 81);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(54, 13);
            this.label7.TabIndex = 65;
            this.label7.Text = "OPC Tag:";
            // 
            // textBoxOpcTag
            // 
            this.textBoxOpcTag.Enabled = false;
            this.textBoxOpcTag.Location = new System.Drawing.Point(106, 78);
            this.textBoxOpcTag.Name = "textBoxOpcTag";
            this.textBoxOpcTag.Size = new System.Drawing.Size(170, 20);
            this.textBoxOpcTag.TabIndex = 5;
            this.textBoxOpcTag.TextChanged += new System.EventHandler(this.TextBoxOpcTagTextChanged);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(282, 25);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonRefresh.TabIndex = 1;
            this.buttonRefresh.Text = "&Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.ButtonRefreshClick);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(4, 107);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(60, 13);
            this.label10.TabIndex = 73;
            this.label10.Text = "Data Type:";
            // 
            // comboBoxDataType
            // 
            this.comboBoxDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataType.Enabled = false;
            this.comboBoxDataType.FormattingEnabled = true;
            this.comboBoxDataType.Location = new System.Drawing.Point(106, 104);
            this.comboBoxDataType.Name = "comboBoxDataType";
            this.comboBoxDataType.Size = new System.Drawing.Size(170, 21);
            this.comboBoxDataType.Sorted = true;
            this.comboBoxDataType.TabIndex = 6;
            this.comboBoxDataType.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxDataTypeSelectionChangeCommitted);
            // 
            // grpOPC
            // 
            this.grpOPC.Controls.Add(this.checkBoxManualConfiguration);
            this.grpOPC.Controls.Add(this.comboBoxDataType);
            this.grpOPC.Controls.Add(this.comboBoxServer);
            this.grpOPC.Controls.Add(this.label2);
            this.grpOPC.Controls.Add(this.label10);
            this.grpOPC.Controls.Add(this.textBoxMachine);
            this.grpOPC.Controls.Add(this.label3);
            this.grpOPC.Controls.Add(this.buttonBrowse);
            this.grpOPC.Controls.Add(this.textBoxOpcTag);
            this.grpOPC.Controls.Add(this.buttonRefresh);
            this.grpOPC.Controls.Add(this.label7);
            this.grpOPC.Location = new System.Drawing.Point(12, 85);
            this.grpOPC.Name = "grpOPC";
            this.grpOPC.Size = new System.Drawing.Size(369, 156);
            this.grpOPC.TabIndex = 3;
            this.grpOPC.TabStop = false;
            this.grpOPC.Text = "OPC";
            // 
            // checkBoxManualConfiguration
            // 
            this.checkBoxManualConfiguration.AutoSize = true;
            this.checkBoxManualConfiguration.Location = new System.Drawing.Point(7, 133);
            this.checkBoxManualConfiguration.Name = "checkBoxManualConfiguration";
            this.checkBoxManualConfiguration.Size = new System.Drawing.Size(125, 17);
            this.checkBoxManualConfiguration.TabIndex = 4;
            this.checkBoxManualConfiguration.Text = "&Manual configuration";
            this.checkBoxManualConfiguration.UseVisualStyleBackColor = true;
            this.checkBoxManualConfiguration.CheckedChanged += new System.EventHandler(this.CheckBoxManualConfigurationCheckedChanged);
            // 
            // checkBoxIsWritable
            // 
            this.checkBoxIsWritable.AutoSize = true;
            this.checkBoxIsWritable.Location = new System.Drawing.Point(8, 22);
            this.checkBoxIsWritable.Name = "checkBoxIsWritable";
            this.checkBoxIsWritable.Size = new System.Drawing.Size(82, 17);
            this.checkBoxIsWritable.TabIndex = 0;
            this.checkBoxIsWritable.Text = "Is &Writeable";
            this.checkBoxIsWritable.UseVisualStyleBackColor = true;
            this.checkBoxIsWritable.CheckedChanged += new System.EventHandler(this.CheckBoxIsWritableChanged);
            // 
            // comboBoxOutputType
            // 
            this.comboBoxOutputType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOutputType.Enabled = false;
            this.comboBoxOutputType.FormattingEnabled = true;
            this.comboBoxOutputType.Items.AddRange(new object[] {
            "Fixed",
            "Sensor"});
            this.comboBoxOutputType.Location = new System.Drawing.Point(96, 20);
            this.comboBoxOutputType.Name = "comboBoxOutputType";
            this.comboBoxOutputType.Size = new System.Drawing.Size(121, 21);
            this.comboBoxOutputType.Sorted = true;
            this.comboBoxOutputType.TabIndex = 1;
            this.comboBoxOutputType.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxOutputTypeSelectionChangeCommitted);
            // 
            // textBoxValue
            // 
            this.textBoxValue.Enabled = false;
            this.textBoxValue.Location = new System.Drawing.Point(223, 21);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(121, 20);
            this.textBoxValue.TabIndex = 2;
            this.textBoxValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxValueKeyPress);
            // 
            // comboBoxSensor
            // 
            this.comboBoxSensor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSensor.Enabled = false;
            this.comboBoxSensor.FormattingEnabled = true;
            this.comboBoxSensor.Items.AddRange(new object[] {
            "Fixed",
            "Sensor"});
            this.comboBoxSensor.Location = new System.Drawing.Point(96, 49);
            this.comboBoxSensor.Name = "comboBoxSensor";
            this.comboBoxSensor.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSensor.Sorted = true;
            this.comboBoxSensor.TabIndex = 3;
            this.comboBoxSensor.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxSensorSelectionChangeCommitted);
            // 
            // comboBoxSensorChannel
            // 
            this.comboBoxSensorChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSensorChannel.Enabled = false;
            this.comboBoxSensorChannel.FormattingEnabled = true;
            this.comboBoxSensorChannel.Items.AddRange(new object[] {
            "Fixed",
            "Sensor"});
            this.comboBoxSensorChannel.Location = new System.Drawing.Point(223, 49);
            this.comboBoxSensorChannel.Name = "comboBoxSensorChannel";
            this.comboBoxSensorChannel.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSensorChannel.Sorted = true;
            this.comboBoxSensorChannel.TabIndex = 4;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 52);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(44, 13);
            this.label15.TabIndex = 91;
            this.label15.Text = "Source:";
            // 
            // grpWrite
            // 
            this.grpWrite.Controls.Add(this.comboBoxSensorChannel);
            this.grpWrite.Controls.Add(this.label15);
            this.grpWrite.Controls.Add(this.comboBoxSensor);
            this.grpWrite.Controls.Add(this.textBoxValue);
            this.grpWrite.Controls.Add(this.comboBoxOutputType);
            this.grpWrite.Controls.Add(this.checkBoxIsWritable);
            this.grpWrite.Location = new System.Drawing.Point(12, 247);
            this.grpWrite.Name = "grpWrite";
            this.grpWrite.Size = new System.Drawing.Size(369, 76);
            this.grpWrite.TabIndex = 4;
            this.grpWrite.TabStop = false;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(12, 35);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(57, 13);
            this.label21.TabIndex = 95;
            this.label21.Text = "Fermenter:";
            // 
            // comboBoxFermenter
            // 
            this.comboBoxFermenter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFermenter.FormattingEnabled = true;
            this.comboBoxFermenter.Location = new System.Drawing.Point(126, 32);
            this.comboBoxFermenter.Name = "comboBoxFermenter";
            this.comboBoxFermenter.Size = new System.Drawing.Size(168, 21);
            this.comboBoxFermenter.Sorted = true;
            this.comboBoxFermenter.TabIndex = 1;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(12, 61);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(51, 13);
            this.label12.TabIndex = 98;
            this.label12.Text = "Function:";
            // 
            // comboBoxFunction
            // 
            this.comboBoxFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFunction.FormattingEnabled = true;
            this.comboBoxFunction.Location = new System.Drawing.Point(126, 58);
            this.comboBoxFunction.Name = "comboBoxFunction";
            this.comboBoxFunction.Size = new System.Drawing.Size(168, 21);
            this.comboBoxFunction.Sorted = true;
            this.comboBoxFunction.TabIndex = 2;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(32, 70);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(29, 13);
            this.label28.TabIndex = 77;
            this.label28.Text = "Unit:";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(10, 17);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(51, 13);
            this.label27.TabIndex = 79;
            this.label27.Text = "Minimum:";
            // 
            // textBoxMinimum
            // 
            this.textBoxMinimum.Location = new System.Drawing.Point(67, 14);
            this.textBoxMinimum.Name = "textBoxMinimum";
            this.textBoxMinimum.Size = new System.Drawing.Size(96, 20);
            this.textBoxMinimum.TabIndex = 0;
            this.textBoxMinimum.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxMinimumKeyPress);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(7, 43);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(54, 13);
            this.label13.TabIndex = 85;
            this.label13.Text = "Maximum:";
            // 
            // textBoxMaximum
            // 
            this.textBoxMaximum.Location = new System.Drawing.Point(67, 40);
            this.textBoxMaximum.Name = "textBoxMaximum";
            this.textBoxMaximum.Size = new System.Drawing.Size(96, 20);
            this.textBoxMaximum.TabIndex = 1;
            this.textBoxMaximum.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxMaximumKeyPress);
            // 
            // textBoxUnit
            // 
            this.textBoxUnit.Location = new System.Drawing.Point(67, 66);
            this.textBoxUnit.Name = "textBoxUnit";
            this.textBoxUnit.Size = new System.Drawing.Size(96, 20);
            this.textBoxUnit.TabIndex = 2;
            // 
            // grpMinMax
            // 
            this.grpMinMax.Controls.Add(this.textBoxUnit);
            this.grpMinMax.Controls.Add(this.textBoxMaximum);
            this.grpMinMax.Controls.Add(this.label13);
            this.grpMinMax.Controls.Add(this.textBoxMinimum);
            this.grpMinMax.Controls.Add(this.label27);
            this.grpMinMax.Controls.Add(this.label28);
            this.grpMinMax.Location = new System.Drawing.Point(12, 323);
            this.grpMinMax.Name = "grpMinMax";
            this.grpMinMax.Size = new System.Drawing.Size(217, 101);
            this.grpMinMax.TabIndex = 5;
            this.grpMinMax.TabStop = false;
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            // 
            // OpcSensorConfig
            // 
            this.AcceptButton = this.buttonSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(399, 437);
            this.Controls.Add(this.grpMinMax);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.comboBoxFunction);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.comboBoxFermenter);
            this.Controls.Add(this.grpWrite);
            this.Controls.Add(this.grpOPC);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxSensorName);
            this.Controls.Add(this.buttonSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpcSensorConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OPC Sensor Configuration";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConfigKeyDown);
            this.grpOPC.ResumeLayout(false);
            this.grpOPC.PerformLayout();
            this.grpWrite.ResumeLayout(false);
            this.grpWrite.PerformLayout();
            this.grpMinMax.ResumeLayout(false);
            this.grpMinMax.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxMachine;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxServer;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxSensorName;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxOpcTag;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxDataType;
        private System.Windows.Forms.GroupBox grpOPC;
        private System.Windows.Forms.CheckBox checkBoxIsWritable;
        private System.Windows.Forms.ComboBox comboBoxOutputType;
        private System.Windows.Forms.TextBox textBoxValue;
        private System.Windows.Forms.ComboBox comboBoxSensor;
        private System.Windows.Forms.ComboBox comboBoxSensorChannel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.GroupBox grpWrite;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ComboBox comboBoxFermenter;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBoxFunction;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox textBoxMinimum;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxMaximum;
        private System.Windows.Forms.TextBox textBoxUnit;
        private System.Windows.Forms.GroupBox grpMinMax;
        private System.Windows.Forms.CheckBox checkBoxManualConfiguration;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
