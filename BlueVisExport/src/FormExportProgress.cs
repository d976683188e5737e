using System;
using System.Windows.Forms;

namespace BlueVisExport
{
    /// <summary>
    /// Shows the running export's message and progress; Cancel asks the menu to cancel every exporter.
    /// </summary>
    public partial class FormExportProgress : Form
    {
        public event EventHandler<CancelExportRequestEventArgs> CancelExportRequest;

        public FormExportProgress()
        {
            InitializeComponent();
        }

        public void Status(string message)
        {
            labelStatus.Text = message;
        }

        /// <summary>
        /// A null message only moves the bar and keeps the last message.
        /// </summary>
        public void Status(string message, int progress)
        {
            if (message != null)
            {
                Status(message);
            }
            progressBarExport.Value = progress;
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            CancelExportRequest?.Invoke(this, new CancelExportRequestEventArgs());
        }
    }
}
