/*
 * Holds the settings of one Hamilton device in serialisable form. The constructor copies them out
 * of a live Hamilton, and the Hamilton(HamiltonConfig) constructor copies them back in.
 */
using System;
using WSMBT;

namespace VeldaDor
{
    public class HamiltonConfig : SerializedConfig
    {
        #region Properties

        public int ComLineNumber { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public string ComPort { get; set; } = string.Empty;
        public UInt32 ModbusAddress { get; set; }
        /// <summary>
        /// Only the colours of the first three channels are kept, so the colours of the other 13
        /// return to their Initialize defaults after a round trip.
        /// </summary>
        public string ColorValue1 { get; set; } = string.Empty;
        public string ColorValue2 { get; set; } = string.Empty;
        public string ColorValue3 { get; set; } = string.Empty;
        public HamType DeviceType { get; set; } = HamType.undefined;
        public ulong LrfAddress { get; set; }

        /// <summary>
        /// The copying constructor does not fill channelMask, so it stays 0 in snapshots made from
        /// a Hamilton.
        /// </summary>
        public UInt32 channelMask { get; set; }

        public Sensortype Sensortype { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Leaves every property at its initializer value, with DeviceType undefined, until the
        /// properties are set.
        /// </summary>
        public HamiltonConfig()
        {

        }
     
        /// <summary>
        /// Initializes a HamiltonConfig
        /// </summary>
        /// <param name="hamilton"></param>
        public HamiltonConfig(Hamilton hamilton)
        {
            ComPort = hamilton.stComPort;
            ComLineNumber = hamilton.ComLineNumber;
            Name = hamilton.stName;
            Fermenter = hamilton.stFermenter;
            ColorValue1 = hamilton.Values[0].stColValue;
            ColorValue2 = hamilton.Values[1].stColValue;
            ColorValue3 = hamilton.Values[2].stColValue;
            ModbusAddress = hamilton.iModbusAddress;
            LrfAddress = hamilton.lrfAddress;
            Sensortype = hamilton.Sensortype;
            DeviceType = hamilton.Type;
        }

        #endregion

    }
}
