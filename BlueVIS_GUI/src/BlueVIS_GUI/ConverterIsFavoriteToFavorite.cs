/*
 * Binding converter that reports whether the bound Sensor is a favourite in the group whose ID was
 * given to the constructor; the incoming value must be a Sensor or the cast throws, and
 * ConvertBack passes the bool through unchanged.
 */
using System;
using System.Windows.Data;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
    class ConverterIsFavoriteToFavorite : IValueConverter
    {
        private int _groupID;

        public ConverterIsFavoriteToFavorite(int groupID)
        {
            _groupID = groupID;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (((Sensor)value).GetIsFavoriteInGroup(_groupID))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value;
        }
    }
}
