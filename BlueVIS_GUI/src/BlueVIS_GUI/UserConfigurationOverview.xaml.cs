using BlueVIS_Middleware;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BlueVIS_GUI
{
    public partial class UserConfigurationOverview : UserControl
    {
        public UserConfigurationOverview()
        {
            InitializeComponent();
            List<User> userList = ControllerMain.GetInstance().AllUsers;
            // The handler is attached before ItemsSource is assigned, so every generated column
            // passes through it.
            dataGrid.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(dataGrid_AutoGeneratingColumn);
            dataGrid.ItemsSource = userList;
            // The resource column is appended after the generated ones.
            dataGrid.Columns.Add(this.FindResource("DGTemplateColumn") as DataGridTemplateColumn);
        }

        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
           e.Column.IsReadOnly = true;
            
           if(e.PropertyName == "Password")
           {
                e.Cancel = true;
           }

        }

        private void DGCell_Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the User bound to its row.
            User user = (sender as Button).DataContext as User;
            MainWindow.GetInstance().MainWindow_SwitchToUserConfigurationSingleUser(user);
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().MainWindow_SwitchToUserConfigurationSingleUser(null);
        }

     
    }
}
