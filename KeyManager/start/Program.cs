using System;
using System.IO.Pipes;
using System.Windows.Forms;

using VeldaDor;

namespace KeyManager
{
  /// <summary>
  /// Short start of the licence key form, which the GUI (017) opens from its configuration page:
  /// reads the service's data over the pipe as the GUI does, then shows the form.
  /// </summary>
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Globalvars gv = new Globalvars();
      NamedPipeClientStream pipe = null;
      FillVars.ReadData(ref gv, ref pipe);
      Application.Run(new KeyManagerForm(ref gv));
    }
  }
}
