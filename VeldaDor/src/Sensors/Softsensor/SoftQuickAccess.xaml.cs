/*
 * Minimal WPF window for a Softsensor. On load it shows the sensor's name in tbSensor and marks
 * itself open; closing clears IsOpen and the loop flag that UpdateData polls.
 */
using VeldaDor.Interfaces;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace VeldaDor.Sensors.Softsensor
{
    /// <summary>
    /// Interaktionslogik für SoftQuickAccess.xaml
    /// </summary>
    public partial class SoftQuickAccess : Window, IQuickAccessWindow
    {
        public SoftQuickAccess()
        {
            InitializeComponent();
        }

        public Globalvars GV { get; set; }

        public int SensorNumber { get; set; }
        public string SensorName { get; set; }
        public VeldaDor.Softsensor Sensor { get; set; }

        public bool IsAvailable { get; set; }
        public bool IsOpen { get; set; }

        public Window GetWindow()
        {
            return this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Tag = Sensor.stName;
            tbSensor.Text = Sensor.stName;
            IsOpen = true;
        }

        /// <summary>
        /// Blocks its thread, sleeping 3 s per pass and queuing an empty action on the UI
        /// dispatcher, so it must run off the UI thread. It ends after the first sleep that follows
        /// Window_Closing.
        /// </summary>
        private void UpdateData()
        {
            while (loop)
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
                Dispatcher.BeginInvoke(new Action(() =>
                {
                }));
            }
        }

        private bool loop = true;

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            loop = false;
            IsOpen = false;
        }
    }
}
