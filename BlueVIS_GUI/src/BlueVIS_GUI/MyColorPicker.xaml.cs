/*
 * Color dialog that starts at the given color string. OK writes the chosen color into the
 * GroupConfigSensor passed in; Cancel closes without changing it.
 */
using System.Windows;
using System.Windows.Media;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für MyColorPicker.xaml
    /// </summary>
    public partial class MyColorPicker : Window
    {
        private CreateEditGroup.GroupConfigSensor _sens;

        public MyColorPicker(string color, CreateEditGroup.GroupConfigSensor sens)
        {
            InitializeComponent();

            _sens = sens;
            // The string must be parseable by ColorConverter, otherwise construction throws.
            _colorPicker.SelectedColor = (Color)ColorConverter.ConvertFromString(color);
        }

        private void button_ok_Click(object sender, RoutedEventArgs e)
        {
            // Color.ToString gives the "#AARRGGBB" form, which is lowercased, for example
            // "#ff00ff00".
            _sens.Color = _colorPicker.SelectedColor.ToString().ToLower();
            Close();
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
