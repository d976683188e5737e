using System.Windows;

namespace VeldaDor.Interfaces
{
    // windows that implement this interface will be called when quick access is choosen

    public interface IQuickAccessWindow
    {
        /// <summary>
        /// IsAvailable and IsOpen let callers check the window before showing it with GetWindow.
        /// </summary>
        string SensorName { get; set; }
        Window GetWindow();
        bool IsAvailable { get; }
        bool IsOpen { get; }
    }    
}
