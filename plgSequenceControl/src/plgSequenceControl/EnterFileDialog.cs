/*
 * Dialog that asks for a new file name: OK rejects blank or whitespace-only input with a message
 * and keeps the dialog open, otherwise stores the text in FileName and closes with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace plgSequenceControl
{
    public partial class EnterFileDialog : Form
    {


        public EnterFileDialog()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtFilename.Text))
            {
                MessageBox.Show("invalid filename");
                return;
            }
            this.FileName = this.txtFilename.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Stays null unless OK accepted a name.
        /// </summary>
        public string FileName { get; set; }
    }
}
