/*
 * Declares one logging call per severity, from Verbose to Error. A class obtains the logger for
 * its own type T and calls it with a message and an optional exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace EvteRexLogger
{
    /// <summary>
    /// The suite's logger for one category T (the class that logs).
    /// </summary>
    public interface ILog<T>
    {
        /// <summary>
        /// The compiler fills member with the calling method's name through CallerMemberName, so
        /// callers pass it only to override that.
        /// </summary>
        void Verbose(string message, Exception exception = null, [CallerMemberName] string member = "");
        void Debug(string message, Exception exception = null, [CallerMemberName] string member = "");
        void Information(string message, Exception exception = null, [CallerMemberName] string member = "");
        void Warning(string message, Exception exception = null, [CallerMemberName] string member = "");
        void Error(string message, Exception exception = null, [CallerMemberName] string member = "");
    }
}
