/*
 * Declares an empty abstract base class marked as serializable.
 */
using System;

namespace VeldaDor
{
    [Serializable]
    public abstract class SerializedConfig
    {
    }
}
