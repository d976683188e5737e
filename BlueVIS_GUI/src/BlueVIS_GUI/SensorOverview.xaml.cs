/*
 * Displays one sensor's name, value and unit in three labels. Each label is bound one-way to the
 * matching property of the Sensor given to the constructor. When the sensor raises change
 * notifications, the labels follow its current state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BlueVIS_GUI
{
    public partial class SensorOverview : UserControl
    {
        private BlueVIS_Middleware.Sensor _sensor = null;
        /// <summary>
        /// This constructor creates no bindings, so the labels show only what the XAML gives them.
        /// </summary>
        public SensorOverview()
        {
            InitializeComponent();
        }

        public SensorOverview(BlueVIS_Middleware.Sensor sensor) 
        {
            InitializeComponent();
            _sensor = sensor;


            Binding binding_name = new Binding();
            binding_name.Mode = BindingMode.OneWay;
            binding_name.Source = _sensor;
            binding_name.Path = new PropertyPath("Name");

            Binding binding_value = new Binding();
            binding_value.Mode = BindingMode.OneWay;
            binding_value.Source = _sensor;
            binding_value.Path = new PropertyPath("Value");

            Binding binding_unit = new Binding();
            binding_unit.Mode = BindingMode.OneWay;
            binding_unit.Source = _sensor;
            binding_unit.Path = new PropertyPath("Unit");
           
            

            name.SetBinding(Label.ContentProperty, binding_name);
            value.SetBinding(Label.ContentProperty, binding_value);
            unit.SetBinding(Label.ContentProperty, binding_unit);

        }


    }
}
