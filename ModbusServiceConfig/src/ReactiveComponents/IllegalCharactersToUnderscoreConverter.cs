/*
 * WPF binding converter that replaces each space in a string with an underscore. Values that are
 * not strings pass through unchanged, and converting back returns the value as given.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ModbusServiceConfig.ReactiveComponents
{
public class IllegalCharactersToUnderscoreConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        if (!(value is string stringValue))
            return value;
        return RemoveIllegalCharacters(stringValue);
    }


    private object RemoveIllegalCharacters(string stringValue)
    {
        // Only spaces are replaced, so "Tank 1 A" becomes "Tank_1_A".
        return stringValue.Replace(' ', '_');
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return value;
    }
}
}
