/*
 * Shows the sensors known to the Globalvars it is given in a list that fills the window, filled
 * once on Load, and a double click opens a modal Details dialog for the chosen entry.
 */
using System;
using System.Windows.Forms;
using VeldaDor;

namespace ServiceTool
{
    /// <summary>
    /// Main window of the service tool, opened modeless by the GUI (017): lists the sensors of the
    /// globals it is given, and a double click on one opens its Details.
    /// </summary>
    public class ServiceToolMainForm : Form
    {
        private Globalvars gv;
        private System.Windows.Forms.ListBox listBoxSensors;

        public ServiceToolMainForm(ref Globalvars v)
        {
            this.gv = v;
            InitializeComponent();
        }

        private void ServiceToolMainForm_Load(object sender, EventArgs e)
        {
            // The Sensorfunctions instance lives only while the list is filled.
            using (Sensorfunctions sf = new Sensorfunctions(ref gv))
            {
                listBoxSensors.Items.AddRange(sf.ListSensors());
            }
        }

        private void ListBoxSensors_DoubleClick(object sender, EventArgs e)
        {
            // A double click with nothing selected opens nothing.
            if (listBoxSensors.SelectedItem != null)
            {
                using (Details details = new Details(gv, listBoxSensors.SelectedItem.ToString()))
                {
                    details.ShowDialog(this);
                }
            }
        }

        private void InitializeComponent()
        {
            this.listBoxSensors = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBoxSensors
            // 
            this.listBoxSensors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxSensors.Name = "listBoxSensors";
            this.listBoxSensors.TabIndex = 0;
            this.listBoxSensors.DoubleClick += new System.EventHandler(this.ListBoxSensors_DoubleClick);
            // 
            // ServiceToolMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(313, 400);
            this.Controls.Add(this.listBoxSensors);
            this.Name = "ServiceToolMainForm";
            this.Text = "Sensor Service Tool";
            this.Load += new System.EventHandler(this.ServiceToolMainForm_Load);
            this.ResumeLayout(false);
        }
    }
}
