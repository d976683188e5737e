/*
 * Event data pairing an optional status message with an optional percent; either one can be null
 * when only progress or only text is reported.
 */
using System;

namespace BlueVisExport
{
    public class ExportProgressChangedEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public int?   Progress   { get; private set; }

        public ExportProgressChangedEventArgs()
        {
            
        }

        public ExportProgressChangedEventArgs(string message, int? progress = null)
        {
            Message   = message;
            Progress  = progress;
        }
    }
}
