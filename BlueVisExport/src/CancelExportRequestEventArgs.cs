/*
 * Empty event arguments carrying no data beyond the EventArgs base.
 */
using System;

namespace BlueVisExport
{
    public class CancelExportRequestEventArgs : EventArgs
    {
        public CancelExportRequestEventArgs()
        {

        }
    }
}
