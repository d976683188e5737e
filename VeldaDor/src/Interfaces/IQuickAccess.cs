/*
 * Hands out a named sensor's quick-access window; the shared globals are passed by reference.
 */
using System.Windows;
using VeldaDor.Enumerations;

namespace VeldaDor.Interfaces
{
    public interface IQuickAccess
    {
        IQuickAccessWindow GetQuickAccessWindow(ref Globalvars gv, string sensorName);
        IQuickAccessWindow QuickAccessWindow { get; }
    }
}
