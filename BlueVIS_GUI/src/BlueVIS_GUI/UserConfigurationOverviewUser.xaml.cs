/*
 * Loads the XAML layout of a per-user control that has delete and edit buttons.
 */
using System.Windows;
using System.Windows.Controls;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
    public partial class UserConfigurationOverviewUser : UserControl
    {
        public UserConfigurationOverviewUser()
        {
            InitializeComponent();
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        
    }
}
