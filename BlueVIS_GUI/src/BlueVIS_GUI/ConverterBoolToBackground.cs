using System;
using System.Windows.Data;
using System.Windows.Media;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Maps a bool to one of two fixed brushes for background bindings.
    /// </summary>
    public class ConverterBoolToBackground : IValueConverter
    {
        private Brush _bgTRUE;
        private Brush _bgFALSE;

        /// <summary>
        /// Der Konverter nimmt 2 String-Hexadezimalcode für Brush-Farben.
        /// </summary>
        /// <param name="colorTRUE">z.B. #a09a88 für grauä</param>
        /// <param name="colorFALSE">z.B. #ffffff für Weiß</param>
        /// <param name="blink">bool für blink-effekt hinzufügen. (nicht implementiert)</param>
        public ConverterBoolToBackground(string colorTRUE, string colorFALSE, bool blink = false)
        {
            //Übergebene Brush-String-Werte in das System-Brush-Format wandeln
            _bgTRUE = (SolidColorBrush)new BrushConverter().ConvertFrom(colorTRUE);
            // BrushConverter throws on an unparsable colour string, so invalid input fails at
            // construction rather than during binding.
            _bgFALSE = (SolidColorBrush)new BrushConverter().ConvertFrom(colorFALSE);
        }

        /// <summary>
        /// Der Konverter akzeptiert direkt die vormarls konvertierten Brush-Formate. WPF nimmt keine Strings für Brush-Werte
        /// </summary>
        /// <param name="brushTRUE">Brush</param>
        /// <param name="brushFALSE">Brush</param>
        public ConverterBoolToBackground(Brush brushTRUE, Brush brushFALSE)
        {
            _bgTRUE = brushTRUE;
            _bgFALSE = brushFALSE;
        }

        //Von Bool in Farbe umwandeln
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or another type throws an exception here.
            if((bool)value == true)
            {
                return _bgTRUE;
            }
            else
            {
                return _bgFALSE;
            }
        }

        /// <summary>
        /// ConvertBack ignores its input and always returns true, so a two-way binding writes true
        /// back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
