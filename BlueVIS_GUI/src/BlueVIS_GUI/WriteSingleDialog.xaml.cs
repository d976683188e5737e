/*
 * A dialog that writes one value to a Fremdsensor over a named pipe. The caller sets FremdSensor
 * and MouseY before showing it. On load, the labels show the sensor name, data type and Modbus
 * register. Send parses the typed text according to the sensor's data type. If parsing succeeds,
 * it writes the re-formatted value under the displayed name through a new NewPipe; otherwise it
 * shows an error.
 */
using VeldaDor;
using System.IO.Pipes;
using System.Windows;

namespace BlueVIS_GUI
{
    public partial class WriteSingleDialog : Window
    {

        NamedPipeClientStream usedPipe;
        NewPipe tempPipe;

        public double MouseX { get; set; }
        public double MouseY { get; set; }
        public Fremdsensor FremdSensor { get; set; }

        public WriteSingleDialog()
        {
            InitializeComponent();
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            string temp = "";
            bool test;

            // The text is parsed to the sensor's type and written back as a string, e.g. "012" as
            // Byte becomes "12", while "300" fails for Byte. Types other than Byte, Short and
            // Float are always rejected.
            switch (FremdSensor.Datentyp)
            {
                case Fremdsensor.Datatype.Byte:
                    byte tempByte;
                    test = byte.TryParse(ValueTextBox.Text, out tempByte);
                    temp = tempByte.ToString();
                    break;
                case Fremdsensor.Datatype.Short:
                    short tempInt16;
                    test = short.TryParse(ValueTextBox.Text, out tempInt16);
                    temp = tempInt16.ToString();
                    break;
                case Fremdsensor.Datatype.Float:
                    float tempFloat;
                    test = float.TryParse(ValueTextBox.Text, out tempFloat);
                    temp = tempFloat.ToString();
                    break;
                default:
                    test = false;
                    break;
            }

            InfoLabel.Content = "";

            if (test)
            {
                tempPipe = new NewPipe(ref usedPipe, 5000);
                // The target name comes from NameLabel, which Window_Loaded fills from
                // FremdSensor.stName.
                tempPipe.WriteSingleValue(NameLabel.Content.ToString(), temp);
            }
            else
            {
                InfoLabel.Content = "Send Value Error";
            }  
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is placed 250 units above the mouse and centred for a 400-wide window,
            // e.g. MouseY 600 gives Top 350, and a screen 1920 wide gives Left 760.
            Top = MouseY - 250;
            Left = (SystemParameters.PrimaryScreenWidth - 400) / 2;

            NameLabel.Content = FremdSensor.stName;
            VarTypLabel.Content = FremdSensor.Datentyp.ToString();
            RegisterLabel.Content = FremdSensor.iModbusRegister.ToString();
        }
    }
}
