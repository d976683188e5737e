/*
 * Event data carrying a start message fixed at construction; the parameterless form leaves it
 * null.
 */
using System;

namespace BlueVisExport
{
    public class ExportStartedEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ExportStartedEventArgs()
        {
            
        }

        public ExportStartedEventArgs(string message)
        {
            Message = message;
        }
    }
}
