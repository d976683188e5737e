namespace ModbusServiceConfig
{
	partial class HamiltonBluetooth
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader col_rfid;
		private System.Windows.Forms.ColumnHeader col_Type1;
		private System.Windows.Forms.ColumnHeader colModId;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button3;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HamiltonBluetooth));
			this.listView1 = new System.Windows.Forms.ListView();
			this.col_rfid = new System.Windows.Forms.ColumnHeader();
			this.col_Type1 = new System.Windows.Forms.ColumnHeader();
			this.colModId = new System.Windows.Forms.ColumnHeader();
			this.button1 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.col_rfid,
				this.col_Type1,
				this.colModId});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Top;
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(253, 253);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// col_rfid
			// 
			this.col_rfid.Text = "RF ID";
			this.col_rfid.Width = 90;
			// 
			// col_Type1
			// 
			this.col_Type1.Text = "Type PMC1";
			this.col_Type1.Width = 90;
			// 
			// colModId
			// 
			this.colModId.Text = "Modbus ID";
			this.colModId.Width = 68;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(175, 259);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "select";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.Button1_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(87, 259);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 23);
			this.button3.TabIndex = 3;
			this.button3.Text = "refresh";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.Button3_Click);
			// 
			// HamiltonBluetooth
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(253, 291);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.listView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HamiltonBluetooth";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "HamiltonBluetooth";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.HamiltonBluetooth_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HamiltonBluetoothKeyDown);
			this.ResumeLayout(false);
		}
	}
}
