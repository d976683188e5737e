/*
 * Keeps the settings and runtime state of one Hamilton device on a COM line, with 16 per-channel
 * HamValue slots. Both constructors run Initialize first, so the Values array exists before the
 * config constructor writes the first three channel colours into it. Static helpers search the
 * shared gv.gHamilton table by name or for an empty slot. Clone copies one instance into another
 * that is already initialised, and GetConfig produces the serialisable snapshot that the config
 * constructor reads back.
 */
#region Project using
using System;
using WSMBS;
#endregion



// ReSharper disable once CheckNamespace
namespace VeldaDor
{
    public class Hamilton : ISerializableConfig, IComLine
    {
        #region Instancevariables

        public const int cgiChannels = 16;
        public int iChannels;
        public Result ModbusRTUState;
        public int iRetrycounter;
        public UInt32 iModbusAddress;
        public string stName;
        public HamValue[] Values;
        public string stComPort;
        public HamType Type;
        public string stFermenter;
        public string stPartNumber;
        public string stSensorName;
        public string stSensorID;
        public UInt32 channelMask;
        public Sensortype Sensortype;
        public UInt64 lrfAddress;

        #endregion

        #region Properties

        #region IComLine.Properties

        /// <summary>
        /// Read-only view of stComPort for IComLine, so the port can only be changed through the
        /// field.
        /// </summary>
        public string ComPort
        {
            get { return stComPort; }
        }

        public int ComLineNumber { get; set; }

        #endregion

        #endregion


        #region Hamilton

        // Constructor
        public Hamilton()
        {
            Initialize();
        }

        /// <param name="hamiltonConfig"></param>
        public Hamilton(HamiltonConfig hamiltonConfig)
        {
            Initialize();

            // channelMask is not taken from the config, so it stays 0 here and HasChannel returns
            // false for every channel.
            stComPort = hamiltonConfig.ComPort;
            ComLineNumber = hamiltonConfig.ComLineNumber;
            iModbusAddress = hamiltonConfig.ModbusAddress;
            lrfAddress = hamiltonConfig.LrfAddress;
            stName = hamiltonConfig.Name;
            stFermenter = hamiltonConfig.Fermenter;
            Sensortype = hamiltonConfig.Sensortype;
            Type = hamiltonConfig.DeviceType;
            Values[0].stColValue = hamiltonConfig.ColorValue1;
            Values[1].stColValue = hamiltonConfig.ColorValue2;
            Values[2].stColValue = hamiltonConfig.ColorValue3;
        }

        private void Initialize()
        {
            // iChannels always starts at 16, and Values is sized by the same constant.
            iChannels = cgiChannels;
            this.ModbusRTUState = default(Result);
            iRetrycounter = 0;
            iModbusAddress = 1;
            stName = String.Empty;
            stComPort = String.Empty;
            Type = HamType.Modbus;
            stPartNumber = String.Empty;
            stSensorName = String.Empty;
            stSensorID = String.Empty;
            stFermenter = String.Empty;
            Sensortype = Sensortype.Additional;

            // Init VarNumbers
            Values = new HamValue[cgiChannels];
            for (int i = 0; i < Values.Length; i++)
            {
                // Every channel gets its own HamValue, so Clone and the config constructor can
                // write into Values[i] without null checks.
                Values[i] = new HamValue() { stColValue = "0x000000" };
            }

            // Channel 0 is given a different default colour from the other 15.
            Values[0].stColValue = "0xffffff";
            lrfAddress = 0x00;
        }

        /// <summary>
        /// Out must already have 16 allocated Values; each HamValue is copied field by field, so
        /// Out keeps its own channel objects. iChannels is not copied.
        /// </summary>
        public static void Clone(Hamilton In, ref Hamilton Out)
        {
            Out.ModbusRTUState = In.ModbusRTUState;
            Out.iRetrycounter = In.iRetrycounter;
            Out.iModbusAddress = In.iModbusAddress;
            Out.stName = In.stName;
            Out.stComPort = In.stComPort;
            Out.ComLineNumber = In.ComLineNumber;
            Out.Type = In.Type;
            Out.stPartNumber = In.stPartNumber;
            Out.stSensorName = In.stSensorName;
            Out.stSensorID = In.stSensorID;
            Out.stFermenter = In.stFermenter;
            Out.Sensortype = In.Sensortype;
            Out.channelMask = In.channelMask;
            Out.lrfAddress = In.lrfAddress;
            for (int i = 0; i < cgiChannels; i++)
            {
                // The Clone method of In's channel object writes into Out's existing channel
                // object. A Hamilton made by the parameterless constructor therefore works as Out.
                In.Values[i].Clone(In.Values[i], ref Out.Values[i]);
            }
        }

        public bool HasChannel(HamValue.HamChannels mask)
        {
            // Tests the bit whose position is the channel number. For example, channelMask 0b101
            // reports channels 0 and 2 and no others.
            return (this.channelMask & (1 << (int)mask)) > 0;
        }

        public static int FindSensor(Globalvars gv, string stName)
        {
            int iRueck = -1;
            // Scans every slot without stopping at a match, so a duplicate name returns the
            // highest matching index. No match returns -1.
            for (int iCounter = 0; iCounter < gv.NO_OF_HAMILTON; iCounter++)
            {
                if (gv.gHamilton[iCounter].stName == stName)         // Nach Sensornamen suchen
                {
                    iRueck = iCounter;
                }
            }

            return iRueck;
        }

        public static int FindFreeSensor(Globalvars gv)
        {
            int iCounter,
                iRueck = -1;

            // Counts down from NO_OF_HAMILTON to 1 and reads index iCounter - 1. The last hit is
            // kept, so the lowest empty slot wins. If slots 1 and 3 have empty names, 1 is
            // returned. Only "" counts as empty, not null.
            for (iCounter = gv.NO_OF_HAMILTON; iCounter > 0; iCounter--)
            {
                if (gv.gHamilton[iCounter - 1].stName == "")
                    iRueck = iCounter - 1;
            }
            return iRueck;
        }

        #endregion Hamilton Sensor

        #region Interface methods

        public SerializedConfig GetConfig()
        {
            return new HamiltonConfig(this);
        }

        #endregion Interface methods
    }
}
