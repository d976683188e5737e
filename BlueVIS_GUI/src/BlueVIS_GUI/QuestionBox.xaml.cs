/*
 * Modal OK/Cancel dialog. The second constructor fills the message and the title, which defaults
 * to "Error". OK sets DialogResult to true and Cancel sets it to false before closing.
 */
using System.Windows;

namespace BlueVIS_GUI
{
    public partial class QuestionBox
    {
        public QuestionBox()
        {
            InitializeComponent();

        }

        public QuestionBox(string message, string title = "Error") 
        {
            InitializeComponent();
            textBlock.Text = message;
            labelTitle.Content = title;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
