namespace ModbusServiceConfig
{
	partial class CtrConfig
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonResetAll;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrConfig));
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonResetAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(93, 322);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 1;
			this.buttonSave.Text = "&Save";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.ButtonSaveClick);
			// 
			// buttonResetAll
			// 
			this.buttonResetAll.Location = new System.Drawing.Point(12, 322);
			this.buttonResetAll.Name = "buttonResetAll";
			this.buttonResetAll.Size = new System.Drawing.Size(75, 23);
			this.buttonResetAll.TabIndex = 3;
			this.buttonResetAll.Text = "reset all";
			this.buttonResetAll.UseVisualStyleBackColor = true;
			this.buttonResetAll.Click += new System.EventHandler(this.Button3_Click);
			// 
			// CtrConfig
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(492, 356);
			this.Controls.Add(this.buttonResetAll);
			this.Controls.Add(this.buttonSave);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CtrConfig";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Counterbox Configuration";
			this.Load += new System.EventHandler(this.CtrConfig_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CtrConfigKeyDown);
			this.ResumeLayout(false);
		}
	}
}
