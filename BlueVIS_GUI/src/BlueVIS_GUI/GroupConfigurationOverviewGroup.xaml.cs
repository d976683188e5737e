/*
 * Renders one row of the group configuration list, showing a group's name with edit and delete
 * buttons. Delete asks for confirmation, removes the group through the controller and then
 * switches back to the configuration view. Groups of type "fermenter" keep their delete button
 * disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
	/// <summary>
	/// Interaction logic for GroupConfigurationOverviewGroup.xaml
	/// </summary>
	public partial class GroupConfigurationOverviewGroup : UserControl
	{
	
		private BlueVIS_Middleware.Group _group;

		public GroupConfigurationOverviewGroup(BlueVIS_Middleware.Group group)
		{
			InitializeComponent();
			
			this._group = group;
			GroupName.Content = _group.Name;

			// don't allow to delete the prepared fermenter groups
			if ("fermenter" == group.Type)
			{
				buttonDelete.IsEnabled = false;
			}

		}

		private void buttonDelete_Click(object sender, RoutedEventArgs e)
		{
			MessageBox messageBox = new MessageBox("Do you realy want to delete the group '" + _group.Name + "'?", "Delete Group '" + _group.Name + "'");

			if ((bool)messageBox.ShowDialog())
			{
				// Delete
				ControllerMain.GetInstance().DeleteGroup(_group);

				// Runs only after the dialog is confirmed; declining leaves the group and the view
				// unchanged.
				MainWindow.GetInstance().MainWindow_SwitchToGroupConfiguration();
			}
		}

		private void buttonEdit_Click(object sender, RoutedEventArgs e)
		{
			// Edits this row's existing group, handing over the configuration-view switch the same
			// way as creating a new group does.
			MainWindow.GetInstance().MainWindow_SwitchToGroupEditSingleGroup(_group, MainWindow.GetInstance().MainWindow_SwitchToGroupConfiguration);
		}
	}
}
