using System;
using System.Windows.Forms;

namespace BlueVisExport
{
    static class Program
    {
        /// <summary>
        /// 017's chart starts the tool as BlueVisExport.exe "from" "to" "groupName", the times local and
        /// in the current culture. Started without arguments, the tool runs in auto export mode.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            DateTime? from = args.Length > 0 ? DateTime.Parse(args[0]) : (DateTime?)null;
            DateTime? to = args.Length > 1 ? DateTime.Parse(args[1]) : (DateTime?)null;
            Application.Run(new FormExportMenu(from, to, args.Length > 2 ? args[2] : null, args.Length == 0));
        }
    }
}
