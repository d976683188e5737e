namespace ModbusServiceConfig
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonEditInterface;
        private System.Windows.Forms.Button buttonDeleteSensor;
        private System.Windows.Forms.Button buttonEditSensor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView listViewInterfaces;
        private System.Windows.Forms.ColumnHeader Port;
        private System.Windows.Forms.ColumnHeader Baudrate;
        private System.Windows.Forms.ColumnHeader Parity;
        private System.Windows.Forms.ListView listViewSensors;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button buttonResetInterface;
        private System.Windows.Forms.Button buttonResetSensor;
        private System.Windows.Forms.Button buttonAddSensor;
        private System.Windows.Forms.ColumnHeader Type;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.ColumnHeader InterfaceType;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Button buttonExportConfiguration;
        private System.Windows.Forms.Button buttonImportConfiguration;
        private System.Windows.Forms.ColumnHeader Fermenter;
        private System.Windows.Forms.ColumnHeader StopBits;
        private System.Windows.Forms.Timer timerAutoUpdate;
        private System.Windows.Forms.Button EditInterfaceComButton;
        private System.Windows.Forms.ColumnHeader Line;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.buttonEditInterface = new System.Windows.Forms.Button();
            this.buttonDeleteSensor = new System.Windows.Forms.Button();
            this.buttonEditSensor = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.listViewInterfaces = new System.Windows.Forms.ListView();
            this.Line = new System.Windows.Forms.ColumnHeader();
            this.Port = new System.Windows.Forms.ColumnHeader();
            this.InterfaceType = new System.Windows.Forms.ColumnHeader();
            this.Baudrate = new System.Windows.Forms.ColumnHeader();
            this.Parity = new System.Windows.Forms.ColumnHeader();
            this.StopBits = new System.Windows.Forms.ColumnHeader();
            this.listViewSensors = new System.Windows.Forms.ListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.Type = new System.Windows.Forms.ColumnHeader();
            this.Fermenter = new System.Windows.Forms.ColumnHeader();
            this.buttonResetInterface = new System.Windows.Forms.Button();
            this.buttonResetSensor = new System.Windows.Forms.Button();
            this.buttonAddSensor = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.buttonExportConfiguration = new System.Windows.Forms.Button();
            this.buttonImportConfiguration = new System.Windows.Forms.Button();
            this.timerAutoUpdate = new System.Windows.Forms.Timer(this.components);
            this.EditInterfaceComButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Interfaces:";
            // 
            // buttonEditInterface
            // 
            this.buttonEditInterface.Enabled = false;
            this.buttonEditInterface.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEditInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.buttonEditInterface.Location = new System.Drawing.Point(513, 107);
            this.buttonEditInterface.Name = "buttonEditInterface";
            this.buttonEditInterface.Size = new System.Drawing.Size(50, 23);
            this.buttonEditInterface.TabIndex = 3;
            this.buttonEditInterface.Text = "&Edit";
            this.buttonEditInterface.UseVisualStyleBackColor = true;
            this.buttonEditInterface.Visible = false;
            this.buttonEditInterface.Click += new System.EventHandler(this.ButtonEditInterfaceClick);
            // 
            // buttonDeleteSensor
            // 
            this.buttonDeleteSensor.Enabled = false;
            this.buttonDeleteSensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDeleteSensor.Location = new System.Drawing.Point(224, 462);
            this.buttonDeleteSensor.Name = "buttonDeleteSensor";
            this.buttonDeleteSensor.Size = new System.Drawing.Size(50, 23);
            this.buttonDeleteSensor.TabIndex = 9;
            this.buttonDeleteSensor.Text = "De&lete";
            this.buttonDeleteSensor.UseVisualStyleBackColor = true;
            this.buttonDeleteSensor.Click += new System.EventHandler(this.ButtonDeleteSensorClick);
            // 
            // buttonEditSensor
            // 
            this.buttonEditSensor.Enabled = false;
            this.buttonEditSensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEditSensor.Location = new System.Drawing.Point(168, 462);
            this.buttonEditSensor.Name = "buttonEditSensor";
            this.buttonEditSensor.Size = new System.Drawing.Size(50, 23);
            this.buttonEditSensor.TabIndex = 8;
            this.buttonEditSensor.Text = "E&dit";
            this.buttonEditSensor.UseVisualStyleBackColor = true;
            this.buttonEditSensor.Click += new System.EventHandler(this.ButtonEditSensorClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 178);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Sensors:";
            // 
            // listViewInterfaces
            // 
            this.listViewInterfaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Line,
            this.Port,
            this.InterfaceType,
            this.Baudrate,
            this.Parity,
            this.StopBits});
            this.listViewInterfaces.FullRowSelect = true;
            this.listViewInterfaces.HideSelection = false;
            this.listViewInterfaces.Location = new System.Drawing.Point(12, 25);
            this.listViewInterfaces.MultiSelect = false;
            this.listViewInterfaces.Name = "listViewInterfaces";
            this.listViewInterfaces.ShowGroups = false;
            this.listViewInterfaces.Size = new System.Drawing.Size(495, 134);
            this.listViewInterfaces.TabIndex = 11;
            this.listViewInterfaces.UseCompatibleStateImageBehavior = false;
            this.listViewInterfaces.View = System.Windows.Forms.View.Details;
            this.listViewInterfaces.SelectedIndexChanged += new System.EventHandler(this.ListViewInterfacesSelectedIndexChanged);
            this.listViewInterfaces.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListViewInterfacesMouseDown);
            // 
            // Line
            // 
            this.Line.Text = "Line";
            this.Line.Width = 129;
            // 
            // Port
            // 
            this.Port.Text = "Port";
            this.Port.Width = 78;
            // 
            // InterfaceType
            // 
            this.InterfaceType.Text = "Type";
            this.InterfaceType.Width = 74;
            // 
            // Baudrate
            // 
            this.Baudrate.Text = "Baudrate";
            this.Baudrate.Width = 71;
            // 
            // Parity
            // 
            this.Parity.Text = "Parity";
            this.Parity.Width = 56;
            // 
            // StopBits
            // 
            this.StopBits.Text = "stop bits";
            this.StopBits.Width = 71;
            // 
            // listViewSensors
            // 
            this.listViewSensors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumn,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.Type,
            this.Fermenter});
            this.listViewSensors.FullRowSelect = true;
            this.listViewSensors.HideSelection = false;
            this.listViewSensors.Location = new System.Drawing.Point(12, 194);
            this.listViewSensors.MultiSelect = false;
            this.listViewSensors.Name = "listViewSensors";
            this.listViewSensors.Size = new System.Drawing.Size(619, 262);
            this.listViewSensors.TabIndex = 12;
            this.listViewSensors.UseCompatibleStateImageBehavior = false;
            this.listViewSensors.View = System.Windows.Forms.View.Details;
            this.listViewSensors.SelectedIndexChanged += new System.EventHandler(this.ListViewSensorsSelectedIndexChanged);
            this.listViewSensors.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListViewSensorsMouseDown);
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 90;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Sensor ID";
            this.columnHeader2.Width = 97;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Interface";
            this.columnHeader3.Width = 126;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "State";
            this.columnHeader4.Width = 82;
            // 
            // Type
            // 
            this.Type.Text = "Type";
            this.Type.Width = 94;
            // 
            // Fermenter
            // 
            this.Fermenter.Text = "Fermenter";
            this.Fermenter.Width = 104;
            // 
            // buttonResetInterface
            // 
            this.buttonResetInterface.Enabled = false;
            this.buttonResetInterface.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonResetInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonResetInterface.Location = new System.Drawing.Point(581, 107);
            this.buttonResetInterface.Name = "buttonResetInterface";
            this.buttonResetInterface.Size = new System.Drawing.Size(50, 23);
            this.buttonResetInterface.TabIndex = 13;
            this.buttonResetInterface.Text = "&Reset";
            this.buttonResetInterface.UseVisualStyleBackColor = true;
            this.buttonResetInterface.Visible = false;
            this.buttonResetInterface.Click += new System.EventHandler(this.ButtonResetInterfaceClick);
            // 
            // buttonResetSensor
            // 
            this.buttonResetSensor.Enabled = false;
            this.buttonResetSensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonResetSensor.Location = new System.Drawing.Point(280, 462);
            this.buttonResetSensor.Name = "buttonResetSensor";
            this.buttonResetSensor.Size = new System.Drawing.Size(50, 23);
            this.buttonResetSensor.TabIndex = 14;
            this.buttonResetSensor.Text = "Re&set";
            this.buttonResetSensor.UseVisualStyleBackColor = true;
            this.buttonResetSensor.Click += new System.EventHandler(this.ButtonResetSensorClick);
            // 
            // buttonAddSensor
            // 
            this.buttonAddSensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAddSensor.Location = new System.Drawing.Point(12, 462);
            this.buttonAddSensor.Name = "buttonAddSensor";
            this.buttonAddSensor.Size = new System.Drawing.Size(98, 23);
            this.buttonAddSensor.TabIndex = 7;
            this.buttonAddSensor.Text = "Add &Sensor";
            this.buttonAddSensor.UseVisualStyleBackColor = true;
            this.buttonAddSensor.Click += new System.EventHandler(this.ButtonAddSensorClick);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRefresh.Location = new System.Drawing.Point(574, 462);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(57, 23);
            this.buttonRefresh.TabIndex = 21;
            this.buttonRefresh.Text = "Re&fresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.ButtonRefreshClick);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "Config";
            this.saveFileDialog.Filter = "XML-Files|*.xml";
            this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.SaveFileDialogFileOk);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "bcf";
            this.openFileDialog.Filter = "XML-Files|*.xml";
            this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.OpenFileDialogFileOk);
            // 
            // buttonExportConfiguration
            // 
            this.buttonExportConfiguration.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonExportConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonExportConfiguration.Location = new System.Drawing.Point(513, 64);
            this.buttonExportConfiguration.Name = "buttonExportConfiguration";
            this.buttonExportConfiguration.Size = new System.Drawing.Size(118, 23);
            this.buttonExportConfiguration.TabIndex = 24;
            this.buttonExportConfiguration.Text = "E&xport Configuration";
            this.buttonExportConfiguration.UseVisualStyleBackColor = true;
            this.buttonExportConfiguration.Click += new System.EventHandler(this.ButtonExportConfigurationClick);
            // 
            // buttonImportConfiguration
            // 
            this.buttonImportConfiguration.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonImportConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonImportConfiguration.Location = new System.Drawing.Point(513, 25);
            this.buttonImportConfiguration.Name = "buttonImportConfiguration";
            this.buttonImportConfiguration.Size = new System.Drawing.Size(118, 23);
            this.buttonImportConfiguration.TabIndex = 25;
            this.buttonImportConfiguration.Text = "&Import Configuration";
            this.buttonImportConfiguration.UseVisualStyleBackColor = true;
            this.buttonImportConfiguration.Click += new System.EventHandler(this.ButtonImportConfigurationClick);
            // 
            // timerAutoUpdate
            // 
            this.timerAutoUpdate.Interval = 1000;
            this.timerAutoUpdate.Tick += new System.EventHandler(this.TimerAutoUpdateTick);
            // 
            // EditInterfaceComButton
            // 
            this.EditInterfaceComButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.EditInterfaceComButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.EditInterfaceComButton.Location = new System.Drawing.Point(513, 136);
            this.EditInterfaceComButton.Name = "EditInterfaceComButton";
            this.EditInterfaceComButton.Size = new System.Drawing.Size(118, 23);
            this.EditInterfaceComButton.TabIndex = 26;
            this.EditInterfaceComButton.Text = "Edit &ComInterfaces";
            this.EditInterfaceComButton.UseVisualStyleBackColor = true;
            this.EditInterfaceComButton.Click += new System.EventHandler(this.EditComInterfaceButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(645, 498);
            this.Controls.Add(this.EditInterfaceComButton);
            this.Controls.Add(this.buttonImportConfiguration);
            this.Controls.Add(this.buttonExportConfiguration);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.buttonResetSensor);
            this.Controls.Add(this.buttonResetInterface);
            this.Controls.Add(this.listViewSensors);
            this.Controls.Add(this.listViewInterfaces);
            this.Controls.Add(this.buttonDeleteSensor);
            this.Controls.Add(this.buttonEditSensor);
            this.Controls.Add(this.buttonAddSensor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonEditInterface);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 200);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Interface & Sensor Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormClosing);
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.VisibleChanged += new System.EventHandler(this.MainFormVisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainFormKeyDown);
            this.Leave += new System.EventHandler(this.MainFormLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
