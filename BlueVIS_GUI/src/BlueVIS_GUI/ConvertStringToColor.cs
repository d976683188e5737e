/*
 * WPF value converter that parses a colour string such as "#ff0000" into a Color with
 * ColorConverter and turns a value back into text with ToString, writing the incoming value to the
 * console in both directions.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace BlueVIS_GUI
{
    [System.Windows.Data.ValueConversion(typeof(string), typeof(Color))]
    public class ConvertStringToColor:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Console.WriteLine((string)value);
            return (Color)System.Windows.Media.ColorConverter.ConvertFromString((string)value);
        }

        /// <summary>
        /// Serialize
        /// Conversion Color in string
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Console.WriteLine(value.ToString());
            return value.ToString();
        }
    }
}
