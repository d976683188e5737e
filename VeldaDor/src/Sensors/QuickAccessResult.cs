/*
 * Pairs a quick-access provider with its kind and a boolean state.
 */
using VeldaDor.Enumerations;
using VeldaDor.Interfaces;

namespace VeldaDor.Sensors
{
    public struct QuickAccessResult
    {
        public IQuickAccess QuickAccess;
        public QuickAccessType Type;
        public bool State;
    }
}
