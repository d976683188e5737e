/*
 * Holds one channel's measurement with its limits, name, unit word and state word, plus tables
 * that name unit and state codes and an enum whose members index a device's array of these values.
 * A new instance starts with zero numbers and an empty name, and Clone copies every field into an
 * existing instance.
 */
using System.Collections.Generic;

namespace VeldaDor
{
    public class HamValue
    {
        public float dfErg;
        public float dfmin;
        public float dfmax;
        public string stName;
        public string stColValue;
        public uint wUnit;
        public uint wState;

        /// <summary>
        /// PMC1 to PMC6 take 0 to 5 and SMC1 to SMC9 take 6 to 14, so an array indexed by
        /// (int)channel needs at least 15 elements to reach SMC9.
        /// </summary>
        public enum HamChannels
        {
            PMC1 = 0,
            PMC2,
            PMC3,
            PMC4,
            PMC5,
            PMC6,
            SMC1,
            SMC2,
            SMC3,
            SMC4,
            SMC5,
            SMC6,
            SMC7,
            SMC8,
            SMC9
        }

        /// <summary>
        /// Keys are 0 and every power of two from 1 to 2147483648; 0 and 1 both give "none", and a
        /// value with more than one bit set has no entry.
        /// </summary>
        public static Dictionary<uint, string> HamUnits { get; } = new Dictionary<uint, string>
        {
            { 0, "none" }, { 1, "none" }, { 2, "K" }, { 4, "°C" }, { 8, "°F" }, { 16, "%-vol" }, { 32, "%-sat" },
            { 64, "ug/l ppb" }, { 128, " mg/l ppm" }, { 256, "g/l" }, { 512, "uS/cm" }, { 1024, "mS/cm" },
            { 2048, "1/cm" }, { 4096, "pH" }, { 8192, "mV/pH" }, { 16384, "kOhm" }, { 32768, "MOhm" },
            { 65536, "pA" }, { 131072, "nA" }, { 262144, "µA" }, { 524288, "mA" }, { 1048576, "µV" },
            { 2097152, "mV" }, { 4194304, "V" }, { 8388608, "mbar" }, { 16777216, "Pa" }, { 33554432, "Ohm" },
            { 67108864, "%/°C" }, { 134217728, "°" }, { 268435456, "ppm gas" }, { 536870912, "pF/cm" },
            { 1073741824, "n/a" }, { 2147483648, "SPECIAL" }
        };

        public static Dictionary<uint, string> HamStates { get; } = new Dictionary<uint, string>
        {
            { 0, "none" }, { 1, "Temperature out of measurement range (see chapter 2.8.1)" },
            { 2, "Temperature out of operating range (see chapter 2.8.1)" },
            { 4, "Calibration status not zero (see chapter 2.7.4)" }, { 8, "Warning not zero (see chapter 2.8.3)" },
            { 16, "Error not zero (see chapter 2.8.4)" }
        };

        /// <summary>
        /// stColValue is not set here and stays null; wUnit and wState stay 0.
        /// </summary>
        public HamValue()
        {
            this.dfErg = 0;
            this.dfmax = 0;
            this.dfmin = 0;
            this.stName = "";
        }

        /// <summary>
        /// Out must already be an instance, since it is filled in place field by field; strings are
        /// shared by reference.
        /// </summary>
        public void Clone(HamValue In, ref HamValue Out)
        {
            Out.dfErg = In.dfErg;
            Out.dfmin = In.dfmin;
            Out.dfmax = In.dfmax;
            Out.stName = In.stName;
            Out.stColValue = In.stColValue;
            Out.wUnit = In.wUnit;
            Out.wState = In.wState;
        }
    }
}
