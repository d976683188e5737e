using System;
using System.ComponentModel;
using System.Windows.Data;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// How far the start of the middleware has come (0 to 1), for the splash screen's progress bar
    /// and percent text. Only the two binding methods touch WPF.
    /// </summary>
    public class ProgressState : INotifyPropertyChanged
    {
        private double _state;

        public event PropertyChangedEventHandler PropertyChanged;

        public double State => _state;

        /// <summary>Percent, 0 to 100.</summary>
        public double Progress => Math.Min(_state, 1.0) * 100.0;

        public string ProgressText => Math.Round(Progress).ToString(System.Globalization.CultureInfo.InvariantCulture) + " %";

        public void incrementState(double value)
        {
            _state += value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressText)));
        }

        public Binding getProgressDoubleBinding()
        {
            return new Binding(nameof(Progress)) { Source = this, Mode = BindingMode.OneWay };
        }

        public Binding getProgressTextBinding()
        {
            return new Binding(nameof(ProgressText)) { Source = this, Mode = BindingMode.OneWay };
        }
    }
}
