namespace plgSequenceControl
{
    partial class Configuration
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

        private void InitializeComponent()
        {
            this.panelFile = new System.Windows.Forms.FlowLayoutPanel();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.labelOutputs = new System.Windows.Forms.Label();
            this.numOutputs = new System.Windows.Forms.NumericUpDown();
            this.labelFile = new System.Windows.Forms.Label();
            this.gridSteps = new System.Windows.Forms.DataGridView();
            this.tableSwitches = new System.Windows.Forms.TableLayoutPanel();
            this.panelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numOutputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSteps)).BeginInit();
            this.panelFile.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFile
            // 
            this.panelFile.Controls.AddRange(new System.Windows.Forms.Control[] { this.btnNew, this.btnLoad, this.btnSave, this.btnSaveAs, this.labelOutputs, this.numOutputs, this.labelFile });
            this.panelFile.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFile.Height = 34;
            this.panelFile.Name = "panelFile";
            this.btnNew.Name = "btnNew";
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.BtnNew_Click);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Text = "Load...";
            this.btnLoad.Click += new System.EventHandler(this.BtnLoad_Click);
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Text = "Save as...";
            this.btnSaveAs.Click += new System.EventHandler(this.BtnSaveAs_Click);
            this.labelOutputs.AutoSize = true;
            this.labelOutputs.Margin = new System.Windows.Forms.Padding(12, 8, 3, 0);
            this.labelOutputs.Name = "labelOutputs";
            this.labelOutputs.Text = "Outputs:";
            this.numOutputs.Minimum = 1;
            this.numOutputs.Maximum = 32;
            this.numOutputs.Width = 50;
            this.numOutputs.Name = "numOutputs";
            this.numOutputs.ValueChanged += new System.EventHandler(this.NumOutputs_ValueChanged);
            this.labelFile.AutoSize = true;
            this.labelFile.Margin = new System.Windows.Forms.Padding(12, 8, 3, 0);
            this.labelFile.Name = "labelFile";
            // 
            // gridSteps: one row per step, Duration [min] and one column per output
            // 
            this.gridSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridSteps.Name = "gridSteps";
            // 
            // tableSwitches: Start, Pause, Cancel and Reset, each active flag, sensor, value, comparer, compare value
            // 
            this.tableSwitches.ColumnCount = 5;
            this.tableSwitches.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableSwitches.Height = 130;
            this.tableSwitches.Name = "tableSwitches";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.AddRange(new System.Windows.Forms.Control[] { this.btnCancel, this.btnOK });
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panelButtons.Height = 34;
            this.panelButtons.Name = "panelButtons";
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // Configuration
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(900, 520);
            this.Controls.Add(this.gridSteps);
            this.Controls.Add(this.tableSwitches);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelFile);
            this.Name = "Configuration";
            this.Text = "Sequence Control";
            ((System.ComponentModel.ISupportInitialize)(this.numOutputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSteps)).EndInit();
            this.panelFile.ResumeLayout(false);
            this.panelFile.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel panelFile;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.Label labelOutputs;
        private System.Windows.Forms.NumericUpDown numOutputs;
        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.DataGridView gridSteps;
        private System.Windows.Forms.TableLayoutPanel tableSwitches;
        private System.Windows.Forms.FlowLayoutPanel panelButtons;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
