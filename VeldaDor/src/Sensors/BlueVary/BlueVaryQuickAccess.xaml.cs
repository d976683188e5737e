/*
 * Small WPF window that shows the name and the first two channel readings of one BlueVary sensor.
 * Sensor must be set before the window loads. Window_Loaded copies the controller name, each
 * channel's gas name and its flSignalResult into a QuickAccessViewModel bound as DataContext, then
 * starts a one-second DispatcherTimer whose ticks copy only the two readings again. Closing stops
 * the timer and clears IsOpen, which with IsAvailable and GetWindow serves the IQuickAccessWindow
 * interface.
 */
using VeldaDor.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace VeldaDor.Sensors.BlueVary
{
    /// <summary>
    /// Interaktionslogik für BlueVaryQuickAccess.xaml
    /// </summary>
    public partial class BlueVaryQuickAccess : Window, IQuickAccessWindow
    {
        /// <summary>
        /// Created in the constructor but started only on load, so no refresh reads Sensor before
        /// the window is shown.
        /// </summary>
        private readonly DispatcherTimer Timer;

        public QuickAccessViewModel ViewModel { get; set; }

        public Globalvars GV { get; set; }

        public int SensorNumber { get; set; }
        public string SensorName { get; set; }
        public VeldaDor.BlueVary Sensor { get; set; }

        public bool IsAvailable { get; set; }
        public bool IsOpen { get; set; }

        public BlueVaryQuickAccess()
        {
            InitializeComponent();
            ViewModel = new QuickAccessViewModel();
            DataContext = ViewModel;

            // A DispatcherTimer ticks on the UI thread, so UpdateData can set bound properties
            // directly.
            Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            Timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnDo1Point_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sensors must hold at least two entries; indexes 0 and 1 feed channels 1 and 2.
            ViewModel.SensorName = Sensor.Controller.stName;
            this.Tag = Sensor.Controller.stName;
            // Both channel check boxes start cleared each time the window loads.
            ViewModel.Channel1Checked = false;
            ViewModel.Channel1Gas = Sensor.Sensors[0].flSignalResult.ToString();
            ViewModel.Channel1GasName = Sensor.Sensors[0].stGas;
            ViewModel.Channel2Checked = false;
            ViewModel.Channel2Gas = Sensor.Sensors[1].flSignalResult.ToString();
            ViewModel.Channel2GasName = Sensor.Sensors[1].stGas;
            IsOpen = true;
            Timer.Start();
        }

        private void UpdateData()
        {
            // Only the readings are refreshed here, not the gas names, and they use the default
            // float format of the current culture.
            ViewModel.Channel1Gas = Sensor.Sensors[0].flSignalResult.ToString();
            ViewModel.Channel2Gas = Sensor.Sensors[1].flSignalResult.ToString();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stopping the timer here ends the refreshes once the window goes away.
            Timer.Stop();
            IsOpen = false;
        }

        public Window GetWindow()
        {
            return this;
        }
    }

    /// <summary>
    /// Bound view model for the window. Each setter stores the value and raises PropertyChanged
    /// with the property's name, even when the value is unchanged.
    /// </summary>
    public class QuickAccessViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string sensorName;

        public string SensorName
        {
            get { return sensorName; }
            set { sensorName = value; OnPropertyChanged("SensorName"); }
        }

        private bool channel1Checked;

        public bool Channel1Checked
        {
            get { return channel1Checked; }
            set { channel1Checked = value; OnPropertyChanged("Channel1Checked"); }
        }

        private string channel1Gas;

        public string Channel1Gas
        {
            get { return channel1Gas; }
            set { channel1Gas = value; OnPropertyChanged("Channel1Gas"); }
        }

        private string channel1GasName;

        public string Channel1GasName
        {
            get { return channel1GasName; }
            set { channel1GasName = value; OnPropertyChanged("Channel1GasName"); }
        }

        private bool channel2Checked;

        public bool Channel2Checked
        {
            get { return channel2Checked; }
            set { channel2Checked = value; OnPropertyChanged("Channel2Checked"); }
        }

        private string channel2Gas;

        public string Channel2Gas
        {
            get { return channel2Gas; }
            set { channel2Gas = value; OnPropertyChanged("Channel2Gas"); }
        }

        private string channel2GasName;

        public string Channel2GasName
        {
            get { return channel2GasName; }
            set { channel2GasName = value; OnPropertyChanged("Channel2GasName"); }
        }
    }
}
