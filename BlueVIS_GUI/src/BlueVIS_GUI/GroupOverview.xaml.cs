/*
 * Shows one group's name and its sensors as SensorOverview controls, placed alternately in a left
 * and a right column. Each left/right pair forms a row, and rows alternate grey and white
 * backgrounds through one-way bindings to this control's bgGrey and bgWhite properties. The
 * parameterless constructor only loads the XAML, with no group and no sensors.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
	/// <summary>
	/// Interaction logic for GroupOverview.xaml
	/// </summary>
	public partial class GroupOverview : UserControl
	{

		/// <summary>
		/// Both bindings are built in the group constructor before addSensors runs, because
		/// addSensors attaches them to every sensor control.
		/// </summary>
		private Binding _binding_bgDarkColumn, _binding_bgBrightColumn;



		private string _bgGrey = "#d5d5d5";
		public string bgGrey
		{
			get
			{
				return _bgGrey;
			}
		}

		private string _bgWhite = "#FFFFFF";
		public string bgWhite
		{
			get
			{
				return _bgWhite;
			}
		}



		private BlueVIS_Middleware.Group _group;


		
		public GroupOverview()
		{
			InitializeComponent();
		}


		public GroupOverview(BlueVIS_Middleware.Group group)
		{
			InitializeComponent();


			this._group = group;


			_binding_bgDarkColumn = new Binding();
			_binding_bgDarkColumn.Mode = BindingMode.OneWay;
			_binding_bgDarkColumn.Source = this;
			_binding_bgDarkColumn.Path = new System.Windows.PropertyPath("bgGrey");
			

			_binding_bgBrightColumn = new Binding();
			_binding_bgBrightColumn.Mode = BindingMode.OneWay;
			_binding_bgBrightColumn.Source = this;
			_binding_bgBrightColumn.Path = new System.Windows.PropertyPath("bgWhite");



			// Binding for group name

			Binding groupNameBinder = new Binding();

			groupNameBinder.Mode = BindingMode.OneWay;
			groupNameBinder.Source = _group;
			groupNameBinder.Path = new System.Windows.PropertyPath("Name");

			GroupName.SetBinding(Label.ContentProperty, groupNameBinder);

			



			addSensors(_group);
		}

		private void addSensors(BlueVIS_Middleware.Group group)
		{
			List<Sensor> sensors = group.Sensors;

			
			// i advances only after a right-column placement, so sensors 0 and 1 get grey (i=0),
			// sensors 2 and 3 get white (i=1), and sensors 4 and 5 get grey again; an odd last
			// sensor sits alone on the left.
			bool left = true;
			int i = 0;
			foreach (Sensor sensor in sensors)
			{
				SensorOverview sensorOverview = new SensorOverview(sensor);

				if (i % 2 == 0)
				{
					sensorOverview.SetBinding(Button.BackgroundProperty, _binding_bgDarkColumn);
				}
				else
				{
					sensorOverview.SetBinding(Button.BackgroundProperty, _binding_bgBrightColumn);
				}

				if (left)
				{
					GroupMiddleStackpanelLeft.Children.Add(sensorOverview);
					left = !left;
				}
				else
				{
					GroupMiddleStackpanelRight.Children.Add(sensorOverview);
					left = !left;
					i++;
				}
				
			}

			
		}






	}
}
