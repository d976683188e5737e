/*
 * WPF window for one Fremdsensor that shows its name, data type and Modbus register and lets the
 * user send a single value. Window_Loaded fills the QuickAccessViewModel from Sensor, so Sensor
 * must be set first. BtnSend_Click checks the typed text against the sensor's Datentyp and writes
 * it through a NewPipe built on the usedPipe field, and focusing the value box clears the old text
 * and status. IsOpen follows load and closing for the IQuickAccessWindow interface.
 */
using VeldaDor.Interfaces;
using System;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Windows;

namespace VeldaDor.Sensors.ForeignSensor
{
    /// <summary>
    /// Interaktionslogik für ForeignQuickAccess.xaml
    /// </summary>
    public partial class ForeignQuickAccess : Window, IQuickAccessWindow
    {
        public QuickAccessViewModel ViewModel { get; private set; }

        /// <summary>
        /// Passed by ref into each new NewPipe, so that call may replace the stream this field
        /// holds.
        /// </summary>
        private NamedPipeClientStream usedPipe;


        /// <summary>
        /// Replaced on every send, so only the latest wrapper is kept.
        /// </summary>
        private NewPipe tempPipe;

        public Globalvars GV { get; set; }

        public int SensorNumber { get; set; }
        public string SensorName { get; set; }
        public Fremdsensor Sensor { get; set; }

        public bool IsAvailable { get; private set; }
        public bool IsOpen { get; private set; }

        public ForeignQuickAccess()
        {
            InitializeComponent();
            ViewModel = new QuickAccessViewModel();
            this.DataContext = ViewModel;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The text is parsed as the sensor's type and then formatted again from the parsed value,
        /// so "007" goes out as "7" for Byte. Out-of-range input such as "300" for Byte, text that
        /// cannot be parsed, or any other Datentyp sets InfoLine to "Value Error" and sends
        /// nothing.
        /// </summary>
        private void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            bool convert;
            string value = "";
            switch (this.Sensor.Datentyp)
            {
                case Fremdsensor.Datatype.Byte:
                    convert = byte.TryParse(ViewModel.SendValue, out byte parseByte);
                    value = parseByte.ToString();
                    break;

                case Fremdsensor.Datatype.Short:
                    convert = short.TryParse(ViewModel.SendValue, out short parseInt16);
                    value = parseInt16.ToString();
                    break;

                case Fremdsensor.Datatype.Float:
                    // float.TryParse uses the current culture, so the decimal separator it expects
                    // depends on the machine's settings.
                    convert = float.TryParse(ViewModel.SendValue, out float parseSingle);
                    value = parseSingle.ToString();
                    break;

                default:
                    convert = false;
                    break;
            }

            if (convert == false)
            {
                ViewModel.InfoLine = "Value Error";
                return;
            }

            tempPipe = new NewPipe(ref usedPipe, 5000);
            // The value is addressed by the sensor name held in the view model, which load set
            // from Sensor.stName.
            tempPipe.WriteSingleValue(ViewModel.SensorName, value);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Tag = Sensor.stName;
            ViewModel.SensorName = Sensor.stName;
            ViewModel.DataType = Sensor.Datentyp.ToString();
            ViewModel.ModbusRegister = Sensor.iModbusRegister.ToString();
            IsOpen = true;
        }

        private void TbxValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clearing on focus removes the last value and any "Value Error" before new input is
            // typed.
            ViewModel.SendValue = "";
            ViewModel.InfoLine = "";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            IsOpen = false;
        }

        public Window GetWindow()
        {
            return this;
        }
    }

    /// <summary>
    /// A separate view model from the BlueVary one with the same name; its setters always raise
    /// PropertyChanged with the property name.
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

        private string dataType;

        public string DataType
        {
            get { return dataType; }
            set { dataType = value; OnPropertyChanged("DataType"); }
        }

        private string modbusRegister;

        public string ModbusRegister
        {
            get { return modbusRegister; }
            set { modbusRegister = value; OnPropertyChanged("ModbusRegister"); }
        }

        private string infoLine;

        public string InfoLine
        {
            get { return infoLine; }
            set { infoLine = value; OnPropertyChanged("InfoLine"); }
        }

        private string sendValue;

        public string SendValue
        {
            get { return sendValue; }
            set { sendValue = value; OnPropertyChanged("SendValue"); }
        }
    }
}
