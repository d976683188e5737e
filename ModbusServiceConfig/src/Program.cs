using System;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Forms;
using VeldaDor;

namespace ModbusServiceConfig
{
    /// <summary>
    /// The tool's own start: reads the service's data into a Globalvars over the pipe, keeps it
    /// current in the background (as the GUI's middleware does) and shows MainForm.
    /// </summary>
    internal static class Program
    {
        private const int RefreshPeriod = 2000;
        private static Globalvars gv;
        private static NamedPipeClientStream pipe;
        private static int reading;

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            gv = new Globalvars();
            if (!FillVars.ReadData(ref gv, ref pipe))
                MessageBox.Show("The service does not answer on its pipe. The list stays empty until it does.");

            using (new System.Threading.Timer(_ => Refresh(), null, RefreshPeriod, RefreshPeriod))
            using (var mainForm = new MainForm(ref gv))
                // MainForm only hides on closing, which ends ShowDialog.
                mainForm.ShowDialog();
        }

        private static void Refresh()
        {
            // A slow pipe read is not stacked by the next tick.
            if (Interlocked.Exchange(ref reading, 1) == 1)
                return;
            try
            {
                FillVars.ReadData(ref gv, ref pipe);
            }
            finally
            {
                reading = 0;
            }
        }
    }
}
