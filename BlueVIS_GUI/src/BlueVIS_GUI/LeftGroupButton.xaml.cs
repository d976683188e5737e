/*
 * Shows a group's Name on a button through a one-way binding; clicking it asks the main window
 * passed in to switch to that group's detail view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
	/// <summary>
	/// Interaction logic for LeftGroupButton.xaml
	/// </summary>
	public partial class LeftGroupButton : UserControl
	{

		private BlueVIS_Middleware.Group _group;

		MainWindow _main;



		public LeftGroupButton(BlueVIS_Middleware.Group group, MainWindow main)
		{
			this._group = group;

			this._main = main;

			InitializeComponent();


			// Binding for button content
			Binding labelBinding = new Binding();

			labelBinding.Mode = BindingMode.OneWay;
			labelBinding.Source = _group;
			labelBinding.Path = new System.Windows.PropertyPath("Name");

			GroupName.SetBinding(Label.ContentProperty, labelBinding);
		}

		private void Group_Click(object sender, RoutedEventArgs e)
		{
			// Uses the window reference captured at construction rather than a global instance.
			_main.MainWindow_SwitchToDetail(_group);
		}
	}
}
