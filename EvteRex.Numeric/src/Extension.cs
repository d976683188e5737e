/*
 * Classifies a Type as numeric by its TypeCode: the eleven integral and floating-point codes
 * return true, while Char, Boolean, String, DateTime and all others return false.
 */
using System;

namespace EvteRex.Numeric
{
    public static class Extension
    {
        /// <summary>
        /// Type.GetTypeCode reports an enum's underlying code, so an Int32-backed enum also counts
        /// as numeric.
        /// </summary>
        public static bool IsNumericType(this Type o)
        {
            switch (Type.GetTypeCode(o))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
