namespace BlueVisExport
{
    partial class FormExportMenu
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormExportMenu));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.dateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerStartTime = new System.Windows.Forms.DateTimePicker();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.dateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerEndTime = new System.Windows.Forms.DateTimePicker();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel4 = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBoxFermenter1 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter2 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter3 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter4 = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel5 = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBoxFermenter5 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter6 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter7 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter8 = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel6 = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBoxFermenter9 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter10 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter11 = new System.Windows.Forms.CheckBox();
            this.checkBoxFermenter12 = new System.Windows.Forms.CheckBox();
            this.groupBoxSelection = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel7 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonClearAll = new System.Windows.Forms.Button();
            this.groupBoxExportTo = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel8 = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButtonSingleFile = new System.Windows.Forms.RadioButton();
            this.radioButtonMultipleFiles = new System.Windows.Forms.RadioButton();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.flowLayoutPanel10 = new System.Windows.Forms.FlowLayoutPanel();
            this.panelTimePickerFrame = new System.Windows.Forms.FlowLayoutPanel();
            this.panelExportCancel = new System.Windows.Forms.Panel();
            this.panelAutoExportFrame = new System.Windows.Forms.Panel();
            this.checkBoxActivateAutoExport = new System.Windows.Forms.CheckBox();
            this.groupBoxAutoExport = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonAutoExportTest = new System.Windows.Forms.Button();
            this.buttonSetAutoExportPath = new System.Windows.Forms.Button();
            this.labelLastAutoExport = new System.Windows.Forms.Label();
            this.labelNextAutoExport = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownExportInterval = new System.Windows.Forms.NumericUpDown();
            this.notifyIconAutoExport = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuTaskIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextButtonShowForm = new System.Windows.Forms.ToolStripMenuItem();
            this.checkBoxUnassigned = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.flowLayoutPanel5.SuspendLayout();
            this.flowLayoutPanel6.SuspendLayout();
            this.groupBoxSelection.SuspendLayout();
            this.flowLayoutPanel7.SuspendLayout();
            this.groupBoxExportTo.SuspendLayout();
            this.flowLayoutPanel8.SuspendLayout();
            this.flowLayoutPanel10.SuspendLayout();
            this.panelTimePickerFrame.SuspendLayout();
            this.panelExportCancel.SuspendLayout();
            this.panelAutoExportFrame.SuspendLayout();
            this.groupBoxAutoExport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExportInterval)).BeginInit();
            this.contextMenuTaskIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.groupBox1.Controls.Add(this.flowLayoutPanel3);
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(193, 101);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "From";
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.AutoSize = true;
            this.flowLayoutPanel3.Controls.Add(this.dateTimePickerStartDate);
            this.flowLayoutPanel3.Controls.Add(this.dateTimePickerStartTime);
            this.flowLayoutPanel3.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel3.Location = new System.Drawing.Point(36, 20);
            this.flowLayoutPanel3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(143, 69);
            this.flowLayoutPanel3.TabIndex = 1;
            this.flowLayoutPanel3.Tag = "";
            // 
            // dateTimePickerStartDate
            // 
            this.dateTimePickerStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerStartDate.Location = new System.Drawing.Point(4, 4);
            this.dateTimePickerStartDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerStartDate.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
            this.dateTimePickerStartDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerStartDate.Name = "dateTimePickerStartDate";
            this.dateTimePickerStartDate.Size = new System.Drawing.Size(133, 22);
            this.dateTimePickerStartDate.TabIndex = 0;
            this.dateTimePickerStartDate.Value = new System.DateTime(2018, 3, 9, 17, 27, 41, 0);
            // 
            // dateTimePickerStartTime
            // 
            this.dateTimePickerStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerStartTime.Location = new System.Drawing.Point(4, 34);
            this.dateTimePickerStartTime.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerStartTime.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
            this.dateTimePickerStartTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerStartTime.Name = "dateTimePickerStartTime";
            this.dateTimePickerStartTime.ShowUpDown = true;
            this.dateTimePickerStartTime.Size = new System.Drawing.Size(133, 22);
            this.dateTimePickerStartTime.TabIndex = 1;
            this.dateTimePickerStartTime.Value = new System.DateTime(2018, 3, 9, 17, 27, 32, 0);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.groupBox2.Controls.Add(this.flowLayoutPanel1);
            this.groupBox2.Location = new System.Drawing.Point(205, 4);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Size = new System.Drawing.Size(193, 101);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "To";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.dateTimePickerEndDate);
            this.flowLayoutPanel1.Controls.Add(this.dateTimePickerEndTime);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(44, 20);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(143, 69);
            this.flowLayoutPanel1.TabIndex = 1;
            this.flowLayoutPanel1.Tag = "";
            // 
            // dateTimePickerEndDate
            // 
            this.dateTimePickerEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerEndDate.Location = new System.Drawing.Point(4, 4);
            this.dateTimePickerEndDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerEndDate.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
            this.dateTimePickerEndDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerEndDate.Name = "dateTimePickerEndDate";
            this.dateTimePickerEndDate.Size = new System.Drawing.Size(133, 22);
            this.dateTimePickerEndDate.TabIndex = 0;
            this.dateTimePickerEndDate.Value = new System.DateTime(2018, 3, 9, 17, 27, 45, 0);
            // 
            // dateTimePickerEndTime
            // 
            this.dateTimePickerEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerEndTime.Location = new System.Drawing.Point(4, 34);
            this.dateTimePickerEndTime.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerEndTime.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
            this.dateTimePickerEndTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerEndTime.Name = "dateTimePickerEndTime";
            this.dateTimePickerEndTime.ShowUpDown = true;
            this.dateTimePickerEndTime.Size = new System.Drawing.Size(133, 22);
            this.dateTimePickerEndTime.TabIndex = 1;
            this.dateTimePickerEndTime.Value = new System.DateTime(2018, 3, 9, 17, 27, 37, 0);
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel4);
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel5);
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel6);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(8, 66);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(487, 140);
            this.flowLayoutPanel2.TabIndex = 3;
            // 
            // flowLayoutPanel4
            // 
            this.flowLayoutPanel4.AutoSize = true;
            this.flowLayoutPanel4.Controls.Add(this.checkBoxFermenter1);
            this.flowLayoutPanel4.Controls.Add(this.checkBoxFermenter2);
            this.flowLayoutPanel4.Controls.Add(this.checkBoxFermenter3);
            this.flowLayoutPanel4.Controls.Add(this.checkBoxFermenter4);
            this.flowLayoutPanel4.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel4.Location = new System.Drawing.Point(4, 4);
            this.flowLayoutPanel4.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";
            this.flowLayoutPanel4.Size = new System.Drawing.Size(115, 116);
            this.flowLayoutPanel4.TabIndex = 0;
            // 
            // checkBoxFermenter1
            // 
            this.checkBoxFermenter1.AutoSize = true;
            this.checkBoxFermenter1.Checked = true;
            this.checkBoxFermenter1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter1.Enabled = false;
            this.checkBoxFermenter1.Location = new System.Drawing.Point(4, 4);
            this.checkBoxFermenter1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter1.Name = "checkBoxFermenter1";
            this.checkBoxFermenter1.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter1.TabIndex = 0;
            this.checkBoxFermenter1.Tag = "Fermenter01";
            this.checkBoxFermenter1.Text = "Fermenter 1";
            this.checkBoxFermenter1.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter2
            // 
            this.checkBoxFermenter2.AutoSize = true;
            this.checkBoxFermenter2.Checked = true;
            this.checkBoxFermenter2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter2.Enabled = false;
            this.checkBoxFermenter2.Location = new System.Drawing.Point(4, 33);
            this.checkBoxFermenter2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter2.Name = "checkBoxFermenter2";
            this.checkBoxFermenter2.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter2.TabIndex = 1;
            this.checkBoxFermenter2.Tag = "Fermenter02";
            this.checkBoxFermenter2.Text = "Fermenter 2";
            this.checkBoxFermenter2.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter3
            // 
            this.checkBoxFermenter3.AutoSize = true;
            this.checkBoxFermenter3.Checked = true;
            this.checkBoxFermenter3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter3.Enabled = false;
            this.checkBoxFermenter3.Location = new System.Drawing.Point(4, 62);
            this.checkBoxFermenter3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter3.Name = "checkBoxFermenter3";
            this.checkBoxFermenter3.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter3.TabIndex = 2;
            this.checkBoxFermenter3.Tag = "Fermenter03";
            this.checkBoxFermenter3.Text = "Fermenter 3";
            this.checkBoxFermenter3.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter4
            // 
            this.checkBoxFermenter4.AutoSize = true;
            this.checkBoxFermenter4.Checked = true;
            this.checkBoxFermenter4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter4.Enabled = false;
            this.checkBoxFermenter4.Location = new System.Drawing.Point(4, 91);
            this.checkBoxFermenter4.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter4.Name = "checkBoxFermenter4";
            this.checkBoxFermenter4.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter4.TabIndex = 4;
            this.checkBoxFermenter4.Tag = "Fermenter04";
            this.checkBoxFermenter4.Text = "Fermenter 4";
            this.checkBoxFermenter4.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel5
            // 
            this.flowLayoutPanel5.AutoSize = true;
            this.flowLayoutPanel5.Controls.Add(this.checkBoxFermenter5);
            this.flowLayoutPanel5.Controls.Add(this.checkBoxFermenter6);
            this.flowLayoutPanel5.Controls.Add(this.checkBoxFermenter7);
            this.flowLayoutPanel5.Controls.Add(this.checkBoxFermenter8);
            this.flowLayoutPanel5.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel5.Location = new System.Drawing.Point(127, 4);
            this.flowLayoutPanel5.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel5.Name = "flowLayoutPanel5";
            this.flowLayoutPanel5.Size = new System.Drawing.Size(115, 116);
            this.flowLayoutPanel5.TabIndex = 1;
            // 
            // checkBoxFermenter5
            // 
            this.checkBoxFermenter5.AutoSize = true;
            this.checkBoxFermenter5.Checked = true;
            this.checkBoxFermenter5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter5.Enabled = false;
            this.checkBoxFermenter5.Location = new System.Drawing.Point(4, 4);
            this.checkBoxFermenter5.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter5.Name = "checkBoxFermenter5";
            this.checkBoxFermenter5.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter5.TabIndex = 0;
            this.checkBoxFermenter5.Tag = "Fermenter05";
            this.checkBoxFermenter5.Text = "Fermenter 5";
            this.checkBoxFermenter5.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter6
            // 
            this.checkBoxFermenter6.AutoSize = true;
            this.checkBoxFermenter6.Checked = true;
            this.checkBoxFermenter6.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter6.Enabled = false;
            this.checkBoxFermenter6.Location = new System.Drawing.Point(4, 33);
            this.checkBoxFermenter6.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter6.Name = "checkBoxFermenter6";
            this.checkBoxFermenter6.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter6.TabIndex = 1;
            this.checkBoxFermenter6.Tag = "Fermenter06";
            this.checkBoxFermenter6.Text = "Fermenter 6";
            this.checkBoxFermenter6.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter7
            // 
            this.checkBoxFermenter7.AutoSize = true;
            this.checkBoxFermenter7.Checked = true;
            this.checkBoxFermenter7.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter7.Enabled = false;
            this.checkBoxFermenter7.Location = new System.Drawing.Point(4, 62);
            this.checkBoxFermenter7.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter7.Name = "checkBoxFermenter7";
            this.checkBoxFermenter7.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter7.TabIndex = 2;
            this.checkBoxFermenter7.Tag = "Fermenter07";
            this.checkBoxFermenter7.Text = "Fermenter 7";
            this.checkBoxFermenter7.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter8
            // 
            this.checkBoxFermenter8.AutoSize = true;
            this.checkBoxFermenter8.Checked = true;
            this.checkBoxFermenter8.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter8.Enabled = false;
            this.checkBoxFermenter8.Location = new System.Drawing.Point(4, 91);
            this.checkBoxFermenter8.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter8.Name = "checkBoxFermenter8";
            this.checkBoxFermenter8.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter8.TabIndex = 4;
            this.checkBoxFermenter8.Tag = "Fermenter08";
            this.checkBoxFermenter8.Text = "Fermenter 8";
            this.checkBoxFermenter8.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel6
            // 
            this.flowLayoutPanel6.AutoSize = true;
            this.flowLayoutPanel6.Controls.Add(this.checkBoxFermenter9);
            this.flowLayoutPanel6.Controls.Add(this.checkBoxFermenter10);
            this.flowLayoutPanel6.Controls.Add(this.checkBoxFermenter11);
            this.flowLayoutPanel6.Controls.Add(this.checkBoxFermenter12);
            this.flowLayoutPanel6.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel6.Location = new System.Drawing.Point(250, 4);
            this.flowLayoutPanel6.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel6.Name = "flowLayoutPanel6";
            this.flowLayoutPanel6.Size = new System.Drawing.Size(123, 116);
            this.flowLayoutPanel6.TabIndex = 2;
            // 
            // checkBoxFermenter9
            // 
            this.checkBoxFermenter9.AutoSize = true;
            this.checkBoxFermenter9.Checked = true;
            this.checkBoxFermenter9.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter9.Enabled = false;
            this.checkBoxFermenter9.Location = new System.Drawing.Point(4, 4);
            this.checkBoxFermenter9.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter9.Name = "checkBoxFermenter9";
            this.checkBoxFermenter9.Size = new System.Drawing.Size(107, 21);
            this.checkBoxFermenter9.TabIndex = 0;
            this.checkBoxFermenter9.Tag = "Fermenter09";
            this.checkBoxFermenter9.Text = "Fermenter 9";
            this.checkBoxFermenter9.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter10
            // 
            this.checkBoxFermenter10.AutoSize = true;
            this.checkBoxFermenter10.Checked = true;
            this.checkBoxFermenter10.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter10.Enabled = false;
            this.checkBoxFermenter10.Location = new System.Drawing.Point(4, 33);
            this.checkBoxFermenter10.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter10.Name = "checkBoxFermenter10";
            this.checkBoxFermenter10.Size = new System.Drawing.Size(115, 21);
            this.checkBoxFermenter10.TabIndex = 1;
            this.checkBoxFermenter10.Tag = "Fermenter10";
            this.checkBoxFermenter10.Text = "Fermenter 10";
            this.checkBoxFermenter10.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter11
            // 
            this.checkBoxFermenter11.AutoSize = true;
            this.checkBoxFermenter11.Checked = true;
            this.checkBoxFermenter11.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter11.Enabled = false;
            this.checkBoxFermenter11.Location = new System.Drawing.Point(4, 62);
            this.checkBoxFermenter11.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter11.Name = "checkBoxFermenter11";
            this.checkBoxFermenter11.Size = new System.Drawing.Size(115, 21);
            this.checkBoxFermenter11.TabIndex = 2;
            this.checkBoxFermenter11.Tag = "Fermenter11";
            this.checkBoxFermenter11.Text = "Fermenter 11";
            this.checkBoxFermenter11.UseVisualStyleBackColor = true;
            // 
            // checkBoxFermenter12
            // 
            this.checkBoxFermenter12.AutoSize = true;
            this.checkBoxFermenter12.Checked = true;
            this.checkBoxFermenter12.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFermenter12.Enabled = false;
            this.checkBoxFermenter12.Location = new System.Drawing.Point(4, 91);
            this.checkBoxFermenter12.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFermenter12.Name = "checkBoxFermenter12";
            this.checkBoxFermenter12.Size = new System.Drawing.Size(115, 21);
            this.checkBoxFermenter12.TabIndex = 4;
            this.checkBoxFermenter12.Tag = "Fermenter12";
            this.checkBoxFermenter12.Text = "Fermenter 12";
            this.checkBoxFermenter12.UseVisualStyleBackColor = true;
            // 
            // groupBoxSelection
            // 
            this.groupBoxSelection.Controls.Add(this.flowLayoutPanel7);
            this.groupBoxSelection.Controls.Add(this.flowLayoutPanel2);
            this.groupBoxSelection.Location = new System.Drawing.Point(4, 206);
            this.groupBoxSelection.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSelection.Name = "groupBoxSelection";
            this.groupBoxSelection.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSelection.Size = new System.Drawing.Size(404, 199);
            this.groupBoxSelection.TabIndex = 3;
            this.groupBoxSelection.TabStop = false;
            this.groupBoxSelection.Text = "Selection";
            // 
            // flowLayoutPanel7
            // 
            this.flowLayoutPanel7.AutoSize = true;
            this.flowLayoutPanel7.Controls.Add(this.buttonSelectAll);
            this.flowLayoutPanel7.Controls.Add(this.buttonClearAll);
            this.flowLayoutPanel7.Location = new System.Drawing.Point(8, 23);
            this.flowLayoutPanel7.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel7.Name = "flowLayoutPanel7";
            this.flowLayoutPanel7.Size = new System.Drawing.Size(384, 41);
            this.flowLayoutPanel7.TabIndex = 2;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.AutoSize = true;
            this.buttonSelectAll.Location = new System.Drawing.Point(4, 4);
            this.buttonSelectAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.buttonSelectAll.Size = new System.Drawing.Size(101, 33);
            this.buttonSelectAll.TabIndex = 0;
            this.buttonSelectAll.Text = "&Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAllClick);
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.AutoSize = true;
            this.buttonClearAll.Location = new System.Drawing.Point(113, 4);
            this.buttonClearAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.buttonClearAll.Size = new System.Drawing.Size(100, 33);
            this.buttonClearAll.TabIndex = 1;
            this.buttonClearAll.Text = "&Clear All";
            this.buttonClearAll.UseVisualStyleBackColor = true;
            this.buttonClearAll.Click += new System.EventHandler(this.ButtonClearAllClick);
            // 
            // groupBoxExportTo
            // 
            this.groupBoxExportTo.Controls.Add(this.flowLayoutPanel8);
            this.groupBoxExportTo.Location = new System.Drawing.Point(4, 122);
            this.groupBoxExportTo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxExportTo.Name = "groupBoxExportTo";
            this.groupBoxExportTo.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxExportTo.Size = new System.Drawing.Size(404, 76);
            this.groupBoxExportTo.TabIndex = 4;
            this.groupBoxExportTo.TabStop = false;
            this.groupBoxExportTo.Text = "Export to";
            // 
            // flowLayoutPanel8
            // 
            this.flowLayoutPanel8.AutoSize = true;
            this.flowLayoutPanel8.Controls.Add(this.radioButtonSingleFile);
            this.flowLayoutPanel8.Controls.Add(this.radioButtonMultipleFiles);
            this.flowLayoutPanel8.Location = new System.Drawing.Point(8, 23);
            this.flowLayoutPanel8.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel8.Name = "flowLayoutPanel8";
            this.flowLayoutPanel8.Size = new System.Drawing.Size(384, 33);
            this.flowLayoutPanel8.TabIndex = 0;
            // 
            // radioButtonSingleFile
            // 
            this.radioButtonSingleFile.AutoSize = true;
            this.radioButtonSingleFile.Checked = true;
            this.radioButtonSingleFile.Location = new System.Drawing.Point(4, 4);
            this.radioButtonSingleFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSingleFile.Name = "radioButtonSingleFile";
            this.radioButtonSingleFile.Size = new System.Drawing.Size(94, 21);
            this.radioButtonSingleFile.TabIndex = 0;
            this.radioButtonSingleFile.TabStop = true;
            this.radioButtonSingleFile.Text = "Single File";
            this.radioButtonSingleFile.UseVisualStyleBackColor = true;
            // 
            // radioButtonMultipleFiles
            // 
            this.radioButtonMultipleFiles.AutoSize = true;
            this.radioButtonMultipleFiles.Location = new System.Drawing.Point(106, 4);
            this.radioButtonMultipleFiles.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonMultipleFiles.Name = "radioButtonMultipleFiles";
            this.radioButtonMultipleFiles.Size = new System.Drawing.Size(110, 21);
            this.radioButtonMultipleFiles.TabIndex = 1;
            this.radioButtonMultipleFiles.Text = "Multiple Files";
            this.radioButtonMultipleFiles.UseVisualStyleBackColor = true;
            // 
            // buttonExport
            // 
            this.buttonExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExport.Location = new System.Drawing.Point(197, 4);
            this.buttonExport.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(100, 28);
            this.buttonExport.TabIndex = 1;
            this.buttonExport.Text = "&Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.ButtonExportClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(300, 4);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 28);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Canc&el";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            this.saveFileDialog.Filter = "Comma-separated value|*.csv";
            this.saveFileDialog.InitialDirectory = "%HOME%";
            // 
            // flowLayoutPanel10
            // 
            this.flowLayoutPanel10.AutoScroll = true;
            this.flowLayoutPanel10.Controls.Add(this.panelTimePickerFrame);
            this.flowLayoutPanel10.Controls.Add(this.groupBoxExportTo);
            this.flowLayoutPanel10.Controls.Add(this.groupBoxSelection);
            this.flowLayoutPanel10.Controls.Add(this.panelExportCancel);
            this.flowLayoutPanel10.Controls.Add(this.panelAutoExportFrame);
            this.flowLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel10.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel10.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.flowLayoutPanel10.Name = "flowLayoutPanel10";
            this.flowLayoutPanel10.Size = new System.Drawing.Size(425, 655);
            this.flowLayoutPanel10.TabIndex = 6;
            // 
            // panelTimePickerFrame
            // 
            this.panelTimePickerFrame.Controls.Add(this.groupBox1);
            this.panelTimePickerFrame.Controls.Add(this.groupBox2);
            this.panelTimePickerFrame.Location = new System.Drawing.Point(4, 4);
            this.panelTimePickerFrame.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelTimePickerFrame.Name = "panelTimePickerFrame";
            this.panelTimePickerFrame.Size = new System.Drawing.Size(404, 110);
            this.panelTimePickerFrame.TabIndex = 7;
            // 
            // panelExportCancel
            // 
            this.panelExportCancel.Controls.Add(this.checkBoxUnassigned);
            this.panelExportCancel.Controls.Add(this.buttonExport);
            this.panelExportCancel.Controls.Add(this.buttonCancel);
            this.panelExportCancel.Location = new System.Drawing.Point(4, 413);
            this.panelExportCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelExportCancel.Name = "panelExportCancel";
            this.panelExportCancel.Size = new System.Drawing.Size(404, 36);
            this.panelExportCancel.TabIndex = 8;
            // 
            // panelAutoExportFrame
            // 
            this.panelAutoExportFrame.Controls.Add(this.checkBoxActivateAutoExport);
            this.panelAutoExportFrame.Controls.Add(this.groupBoxAutoExport);
            this.panelAutoExportFrame.Location = new System.Drawing.Point(4, 457);
            this.panelAutoExportFrame.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelAutoExportFrame.Name = "panelAutoExportFrame";
            this.panelAutoExportFrame.Size = new System.Drawing.Size(404, 192);
            this.panelAutoExportFrame.TabIndex = 9;
            // 
            // checkBoxActivateAutoExport
            // 
            this.checkBoxActivateAutoExport.AutoSize = true;
            this.checkBoxActivateAutoExport.Location = new System.Drawing.Point(4, 4);
            this.checkBoxActivateAutoExport.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxActivateAutoExport.Name = "checkBoxActivateAutoExport";
            this.checkBoxActivateAutoExport.Size = new System.Drawing.Size(153, 21);
            this.checkBoxActivateAutoExport.TabIndex = 0;
            this.checkBoxActivateAutoExport.Text = "Activate AutoExport";
            this.checkBoxActivateAutoExport.UseVisualStyleBackColor = true;
            this.checkBoxActivateAutoExport.CheckedChanged += new System.EventHandler(this.CheckBoxActivateAutoExport_CheckedChanged);
            // 
            // groupBoxAutoExport
            // 
            this.groupBoxAutoExport.Controls.Add(this.label2);
            this.groupBoxAutoExport.Controls.Add(this.buttonAutoExportTest);
            this.groupBoxAutoExport.Controls.Add(this.buttonSetAutoExportPath);
            this.groupBoxAutoExport.Controls.Add(this.labelLastAutoExport);
            this.groupBoxAutoExport.Controls.Add(this.labelNextAutoExport);
            this.groupBoxAutoExport.Controls.Add(this.label1);
            this.groupBoxAutoExport.Controls.Add(this.numericUpDownExportInterval);
            this.groupBoxAutoExport.Location = new System.Drawing.Point(8, 32);
            this.groupBoxAutoExport.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxAutoExport.Name = "groupBoxAutoExport";
            this.groupBoxAutoExport.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxAutoExport.Size = new System.Drawing.Size(380, 151);
            this.groupBoxAutoExport.TabIndex = 7;
            this.groupBoxAutoExport.TabStop = false;
            this.groupBoxAutoExport.Text = "Auto Export Config";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 25);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 17);
            this.label2.TabIndex = 9;
            this.label2.Text = "Export Interval: ";
            // 
            // buttonAutoExportTest
            // 
            this.buttonAutoExportTest.Location = new System.Drawing.Point(248, 50);
            this.buttonAutoExportTest.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonAutoExportTest.Name = "buttonAutoExportTest";
            this.buttonAutoExportTest.Size = new System.Drawing.Size(100, 28);
            this.buttonAutoExportTest.TabIndex = 8;
            this.buttonAutoExportTest.Text = "&AutoExport Test";
            this.buttonAutoExportTest.UseVisualStyleBackColor = true;
            this.buttonAutoExportTest.Visible = false;
            this.buttonAutoExportTest.Click += new System.EventHandler(this.Button1_Click);
            // 
            // buttonSetAutoExportPath
            // 
            this.buttonSetAutoExportPath.Location = new System.Drawing.Point(8, 52);
            this.buttonSetAutoExportPath.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonSetAutoExportPath.Name = "buttonSetAutoExportPath";
            this.buttonSetAutoExportPath.Size = new System.Drawing.Size(233, 25);
            this.buttonSetAutoExportPath.TabIndex = 5;
            this.buttonSetAutoExportPath.Text = "Set Path";
            this.buttonSetAutoExportPath.UseVisualStyleBackColor = true;
            this.buttonSetAutoExportPath.Click += new System.EventHandler(this.ButtonSetAutoExportPath_Click);
            // 
            // labelLastAutoExport
            // 
            this.labelLastAutoExport.AutoSize = true;
            this.labelLastAutoExport.Location = new System.Drawing.Point(8, 114);
            this.labelLastAutoExport.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLastAutoExport.Name = "labelLastAutoExport";
            this.labelLastAutoExport.Size = new System.Drawing.Size(78, 17);
            this.labelLastAutoExport.TabIndex = 4;
            this.labelLastAutoExport.Text = "last ?? ago";
            // 
            // labelNextAutoExport
            // 
            this.labelNextAutoExport.AutoSize = true;
            this.labelNextAutoExport.Location = new System.Drawing.Point(8, 86);
            this.labelNextAutoExport.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNextAutoExport.Name = "labelNextAutoExport";
            this.labelNextAutoExport.Size = new System.Drawing.Size(49, 17);
            this.labelNextAutoExport.TabIndex = 3;
            this.labelNextAutoExport.Text = "next in";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(124, 25);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "1 day";
            // 
            // numericUpDownExportInterval
            // 
            this.numericUpDownExportInterval.Location = new System.Drawing.Point(225, 18);
            this.numericUpDownExportInterval.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.numericUpDownExportInterval.Maximum = new decimal(new int[] { 14, 0, 0, 0 });
            this.numericUpDownExportInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownExportInterval.Name = "numericUpDownExportInterval";
            this.numericUpDownExportInterval.Size = new System.Drawing.Size(47, 22);
            this.numericUpDownExportInterval.TabIndex = 1;
            this.numericUpDownExportInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownExportInterval.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.numericUpDownExportInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownExportInterval.Visible = false;
            this.numericUpDownExportInterval.ValueChanged += new System.EventHandler(this.NumericUpDownExportInterval_ValueChanged);
            // 
            // notifyIconAutoExport
            // 
            this.notifyIconAutoExport.ContextMenuStrip = this.contextMenuTaskIcon;
            this.notifyIconAutoExport.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconAutoExport.Icon")));
            this.notifyIconAutoExport.Text = "BlueVis AutoExport";
            this.notifyIconAutoExport.DoubleClick += new System.EventHandler(this.NotifyIconAutoExport_DoubleClick);
            // 
            // contextMenuTaskIcon
            // 
            this.contextMenuTaskIcon.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuTaskIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextButtonShowForm});
            this.contextMenuTaskIcon.Name = "contextMenuTaskIcon";
            this.contextMenuTaskIcon.Size = new System.Drawing.Size(115, 28);
            // 
            // ContextButtonShowForm
            // 
            this.ContextButtonShowForm.Name = "ContextButtonShowForm";
            this.ContextButtonShowForm.Size = new System.Drawing.Size(114, 24);
            this.ContextButtonShowForm.Text = "Show";
            this.ContextButtonShowForm.Click += new System.EventHandler(this.ContextButtonShowForm_Click);
            // 
            // checkBoxUnassigned
            // 
            this.checkBoxUnassigned.AutoSize = true;
            this.checkBoxUnassigned.Location = new System.Drawing.Point(12, 7);
            this.checkBoxUnassigned.Name = "checkBoxUnassigned";
            this.checkBoxUnassigned.Size = new System.Drawing.Size(103, 21);
            this.checkBoxUnassigned.TabIndex = 2;
            this.checkBoxUnassigned.Tag = "unassigned";
            this.checkBoxUnassigned.Text = "unassigned";
            this.checkBoxUnassigned.UseVisualStyleBackColor = true;
            // 
            // FormExportMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 655);
            this.Controls.Add(this.flowLayoutPanel10);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1327, 728);
            this.MinimumSize = new System.Drawing.Size(441, 481);
            this.Name = "FormExportMenu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BlueVis Export";
            this.Load += new System.EventHandler(this.FormExportMenu_Load);
            this.Resize += new System.EventHandler(this.FormExportMenu_Resize);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.flowLayoutPanel4.ResumeLayout(false);
            this.flowLayoutPanel4.PerformLayout();
            this.flowLayoutPanel5.ResumeLayout(false);
            this.flowLayoutPanel5.PerformLayout();
            this.flowLayoutPanel6.ResumeLayout(false);
            this.flowLayoutPanel6.PerformLayout();
            this.groupBoxSelection.ResumeLayout(false);
            this.groupBoxSelection.PerformLayout();
            this.flowLayoutPanel7.ResumeLayout(false);
            this.flowLayoutPanel7.PerformLayout();
            this.groupBoxExportTo.ResumeLayout(false);
            this.groupBoxExportTo.PerformLayout();
            this.flowLayoutPanel8.ResumeLayout(false);
            this.flowLayoutPanel8.PerformLayout();
            this.flowLayoutPanel10.ResumeLayout(false);
            this.panelTimePickerFrame.ResumeLayout(false);
            this.panelExportCancel.ResumeLayout(false);
            this.panelExportCancel.PerformLayout();
            this.panelAutoExportFrame.ResumeLayout(false);
            this.panelAutoExportFrame.PerformLayout();
            this.groupBoxAutoExport.ResumeLayout(false);
            this.groupBoxAutoExport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExportInterval)).EndInit();
            this.contextMenuTaskIcon.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
        private System.Windows.Forms.DateTimePicker dateTimePickerStartDate;
        private System.Windows.Forms.DateTimePicker dateTimePickerStartTime;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.DateTimePicker dateTimePickerEndDate;
        private System.Windows.Forms.DateTimePicker dateTimePickerEndTime;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel4;
        private System.Windows.Forms.CheckBox checkBoxFermenter1;
        private System.Windows.Forms.CheckBox checkBoxFermenter2;
        private System.Windows.Forms.CheckBox checkBoxFermenter3;
        private System.Windows.Forms.CheckBox checkBoxFermenter4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel5;
        private System.Windows.Forms.CheckBox checkBoxFermenter5;
        private System.Windows.Forms.CheckBox checkBoxFermenter6;
        private System.Windows.Forms.CheckBox checkBoxFermenter7;
        private System.Windows.Forms.CheckBox checkBoxFermenter8;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel6;
        private System.Windows.Forms.CheckBox checkBoxFermenter9;
        private System.Windows.Forms.CheckBox checkBoxFermenter10;
        private System.Windows.Forms.CheckBox checkBoxFermenter11;
        private System.Windows.Forms.CheckBox checkBoxFermenter12;
        private System.Windows.Forms.GroupBox groupBoxSelection;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel7;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonClearAll;
        private System.Windows.Forms.GroupBox groupBoxExportTo;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel8;
        private System.Windows.Forms.RadioButton radioButtonSingleFile;
        private System.Windows.Forms.RadioButton radioButtonMultipleFiles;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel10;
        private System.Windows.Forms.GroupBox groupBoxAutoExport;
        private System.Windows.Forms.Label labelNextAutoExport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownExportInterval;
        private System.Windows.Forms.CheckBox checkBoxActivateAutoExport;
        private System.Windows.Forms.Button buttonSetAutoExportPath;
        private System.Windows.Forms.Label labelLastAutoExport;
        private System.Windows.Forms.Button buttonAutoExportTest;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.FlowLayoutPanel panelTimePickerFrame;
        private System.Windows.Forms.Panel panelExportCancel;
        private System.Windows.Forms.Panel panelAutoExportFrame;
        private System.Windows.Forms.NotifyIcon notifyIconAutoExport;
        private System.Windows.Forms.ContextMenuStrip contextMenuTaskIcon;
        private System.Windows.Forms.ToolStripMenuItem ContextButtonShowForm;
        private System.Windows.Forms.CheckBox checkBoxUnassigned;
    }
}
