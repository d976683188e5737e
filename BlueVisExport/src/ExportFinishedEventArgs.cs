/*
 * Event data with an optional message fixed at construction; the parameterless form leaves it
 * null.
 */
using System;

namespace BlueVisExport
{
    public class ExportFinishedEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ExportFinishedEventArgs()
        {
            
        }

        public ExportFinishedEventArgs(string message)
        {
            Message = message;
        }
    }
}
