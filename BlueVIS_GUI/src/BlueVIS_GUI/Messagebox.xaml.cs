/*
 * Modal message dialog showing a text and a title, with the title defaulting to "Error". OK sets
 * DialogResult to true and closes it.
 */
using System.Windows;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für Messagebox.xaml
    /// </summary>
    public partial class MessageBox : Window
    {
        public MessageBox()
        {
            InitializeComponent();
        }

        public MessageBox(string message, string title = "Error")
        {
            InitializeComponent();
            this.textBlock.Text = message;
            this.labelTitle.Content = title;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Close
            this.DialogResult = true;
            this.Close();
        }
    }
}
