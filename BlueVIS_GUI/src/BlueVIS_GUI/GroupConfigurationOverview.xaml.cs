/*
 * Builds one GroupConfigurationOverviewGroup row for each group the middleware controller returns,
 * and its button starts editing a brand-new, empty group.
 */
using System.Windows;
using System.Windows.Controls;

namespace BlueVIS_GUI
{
	/// <summary>
	/// Interaction logic for GroupConfigurationOverview.xaml
	/// </summary>
	public partial class GroupConfigurationOverview : UserControl
	{
		public GroupConfigurationOverview()
		{
			InitializeComponent();
			foreach (BlueVIS_Middleware.Group group in BlueVIS_Middleware.ControllerMain.GetInstance().GetGroups())
			{
				groupsList.Children.Add(new GroupConfigurationOverviewGroup(group));
			}
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			// Passes a fresh Group along with this window's group-configuration switch method as a
			// delegate.
			MainWindow.GetInstance().MainWindow_SwitchToGroupEditSingleGroup(new BlueVIS_Middleware.Group(), MainWindow.GetInstance().MainWindow_SwitchToGroupConfiguration);
		}
	}
}
