using System;
using System.IO.Pipes;
using System.Windows.Forms;

using VeldaDor;

namespace ServiceTool
{
    /// <summary>
    /// Short start of the service tool, which the GUI (017) opens from its left menu: reads the
    /// service's data over the pipe as the GUI does, then shows the sensor list.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Globalvars gv = new Globalvars();
            NamedPipeClientStream pipe = null;
            FillVars.ReadData(ref gv, ref pipe);
            Application.Run(new ServiceToolMainForm(ref gv));
        }
    }
}
