/*
 * Kinds of quick-access target; None, being zero, is the default value.
 */
namespace VeldaDor.Enumerations
{    
    public enum QuickAccessType
    {
        None,
        BlueVary,
        ForeignSensor,
        Softsensor
    }
}
