/*
 * Shows one group's sensors in a data grid that starts with only the sensors marked favorite in
 * this group and can expand to all of them. addSensors fills both collections once from
 * group.Sensors at construction, and the expand button swaps the grid's ItemsSource between them.
 * When the group has no favorites, the grid shows the full list and the expand button is hidden.
 * The column handlers keep a fixed set of Sensor properties as translated columns and drop every
 * other property. The header button opens the group's detail view in the given main window.
 */
using BlueVIS_Middleware;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace BlueVIS_GUI
{
	/// <summary>
	/// Interaction logic for GroupOverview2.xaml
	/// </summary>
	public partial class GroupOverview2 : UserControl
	{
		private BlueVIS_Middleware.Group _group;
		private ObservableCollection<Sensor> _sensors;
		private ObservableCollection<Sensor> _sensorsFavorite;
		private readonly MainWindow _main;
		

		public GroupOverview2()
		{
			InitializeComponent();
		}
		public GroupOverview2(BlueVIS_Middleware.Group group, MainWindow main)
		{
			// Added before InitializeComponent so the key already exists when the XAML loads; the
			// converter is built with this group's ID.
			Resources.Add("myConverter", new ConverterIsFavoriteToFavorite(group.ID));
			InitializeComponent();
			_main = main;
			this._group = group;
			PropertyPath propPath = new System.Windows.PropertyPath("Name");

			Binding groupNameBinder = new Binding
			{
				Mode = BindingMode.OneWay,
				Source = _group,
				Path = propPath
			};

			GroupName.SetBinding(Label.ContentProperty, groupNameBinder);
			dataGridSensors.RowHeight = 18;
			// Must run before the favorites check below, since both collections are null until
			// addSensors creates them.
			addSensors(_group);
			if (_sensorsFavorite.Count < 1)
			{
				dataGridSensors.ItemsSource = _sensors;
				buttonExpand.Visibility = Visibility.Collapsed;
			}
			else
                dataGridSensors.ItemsSource = _sensorsFavorite;
			// The grid's items are ordered ascending by the Sensor.Favorite property.
			dataGridSensors.Items.SortDescriptions.Clear();
			string prop = nameof(Sensor.Favorite);
			dataGridSensors.Items.SortDescriptions.Add(new SortDescription(prop, ListSortDirection.Ascending));
			dataGridSensors.Items.Refresh();
		}
		/// <summary>
		/// Creates new collections each call. Every sensor goes into _sensors, and it also goes
		/// into _sensorsFavorite when it is a favorite for this group's ID, so favorites appear in
		/// both, in group.Sensors order.
		/// </summary>
		private void addSensors(BlueVIS_Middleware.Group group)
		{
			List<Sensor> sensors = group.Sensors;
			_sensors = new ObservableCollection<Sensor>();
			_sensorsFavorite = new ObservableCollection<Sensor>();
			foreach (Sensor sensor in sensors)
			{
				_sensors.Add(sensor);
				if (sensor.GetIsFavoriteInGroup(group.ID))
					_sensorsFavorite.Add(sensor);
			}
		}
		private void group_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Cancelled, so CurrentFavorite never gets a column.
				case nameof(Sensor.CurrentFavorite): e.Column.Header = Translation.translate("Favorite"); e.Column.IsReadOnly = true;  e.Cancel = true; break;
				case nameof(Sensor.Favorite): e.Column.Header = Translation.translate("Favorite"); break;
				case nameof(Sensor.Name): e.Column.Header = Translation.translate("Name"); break;
				case nameof(Sensor.Value): e.Column.Header = Translation.translate("Value"); break;
				case nameof(Sensor.Unit): e.Column.Header = Translation.translate("Unit"); break;
				case nameof(Sensor.MinValue): e.Column.Header = Translation.translate("MinValue"); break;
				case nameof(Sensor.MaxValue): e.Column.Header = Translation.translate("MaxValue"); break;
				case nameof(Sensor.Fermenter): e.Column.Header = Translation.translate("Fermenter"); break;
				case nameof(Sensor.State): e.Column.Header = Translation.translate("State"); break;
				case nameof(Sensor.Element): e.Column.Header = Translation.translate("Element"); break;
				// Any Sensor property not named above gets no column.
				default: e.Cancel = true; break;
			}
		}
		/// <summary>
		/// Matches group_AutoGeneratingColumn except that Sensor.Fermenter falls to the default
		/// case and is dropped.
		/// </summary>
		private void fermenter_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Sensor.CurrentFavorite): e.Column.Header = Translation.translate("Favorite"); e.Column.IsReadOnly = true; e.Cancel = true; break;
				case nameof(Sensor.Favorite): e.Column.Header = Translation.translate("Favorite"); break;
				case nameof(Sensor.Name): e.Column.Header = Translation.translate("Name"); break;
				case nameof(Sensor.Value): e.Column.Header = Translation.translate("Value"); break;
				case nameof(Sensor.Unit): e.Column.Header = Translation.translate("Unit"); break;
				case nameof(Sensor.MinValue): e.Column.Header = Translation.translate("MinValue"); break;
				case nameof(Sensor.MaxValue): e.Column.Header = Translation.translate("MaxValue"); break;
				case nameof(Sensor.State): e.Column.Header = Translation.translate("State"); break;
				case nameof(Sensor.Element): e.Column.Header = Translation.translate("Element"); break;
				default: e.Cancel = true; break;
			}
		}
		private void button_Click(object sender, RoutedEventArgs e)
		{
			_main.MainWindow_SwitchToDetail(_group);
		}

		/// <summary>
		/// Compares by reference: if the grid is not showing the favorites collection it switches
		/// to it and labels the button "more"; otherwise it shows all sensors and labels it "less".
		/// </summary>
		private void buttonExpand_Click(object sender, RoutedEventArgs e)
		{
			if (dataGridSensors.ItemsSource != _sensorsFavorite)
			{
				dataGridSensors.ItemsSource = _sensorsFavorite;
				labelExpand.Content = "more";
			}
			else
			{
				dataGridSensors.ItemsSource = _sensors;
				labelExpand.Content = "less";
			}
		}
	}
}
