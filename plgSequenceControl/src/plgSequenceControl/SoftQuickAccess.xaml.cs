/*
 * Floating window that shows one sensor's sequence through a QuickAccessViewModel and lets the
 * user start, pause, resume, stop or reset it. A one-second DispatcherTimer, started on load and
 * stopped on closing, calls the view model's Update. Sensor must be set before the window loads,
 * since loading reads its name. IsOpen tells SequenceControl whether to reuse the window.
 */
using VeldaDor;
using VeldaDor.Interfaces;
using FenlaDor.SequencerPlugin;
using BlueVis.SequencerPlugin;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Softsensor = VeldaDor.Softsensor;

namespace plgSequenceControl
{
    /// <summary>
    /// Interaktionslogik für SoftQuickAccess.xaml
    /// </summary>
    public partial class SoftQuickAccess : Window, IQuickAccessWindow
    {
        private readonly DispatcherTimer Timer;

        public QuickAccessViewModel ViewModel { get; set; }
        public SoftQuickAccess(Sequence sequence, int sensorNo)
        {
            InitializeComponent();
            ViewModel = new QuickAccessViewModel(sequence, sensorNo);
            this.DataContext = ViewModel;
            // Ticks on the UI thread, so Update can set bound properties directly.
            this.Timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1)

            };
            this.Timer.Tick += Timer_Tick;
            // Fills the bindings before the window is first shown.
            this.UpdateData();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.UpdateData();
        }

        public Globalvars GV
        {
            get;
            set;
        }
        public int SensorNumber
        {
            get;
            set;
        }
        public string SensorName
        {
            get;
            set;
        }
        public Softsensor Sensor
        {
            get;
            set;
        }
        public bool IsAvailable
        {
            get;
            set;
        }
        public bool IsOpen
        {
            get;
            set;
        }
        public double MouseX
        {
            get;
            set;
        }
        public double MouseY
        {
            get;
            set;
        }
        public Window GetWindow()
        {
            return this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel.SensorName = this.Sensor.stName;
            IsOpen = true;
            this.Timer.Start();
            // Clever to ensure this will be the topmost this.
            Topmost = true;
            // Switching Topmost on and then off brings the window to the front without keeping it
            // above other windows.
            Topmost = false;
            this.UpdateData();
        }

        private void UpdateData()
        {
            this.ViewModel.Update();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Timer.Stop();
            // Cleared so SequenceControl stops handing out this closed window and builds a new
            // one.
            IsOpen = false;
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the sequence directly; the buttons' enabled states catch up on the next
            // tick.
            this.ViewModel.Sequence.Start();
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Sequence.Pause();
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Sequence.Resume();
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Sequence.Stop();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Sequence.Reset();
        }
    }
}
