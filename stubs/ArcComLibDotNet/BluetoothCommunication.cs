// Plain stand-in for the sensor maker's Bluetooth library (ArcComLibDotNet), which can't be had here.
// It lets the suite's code run: there is no Bluetooth radio, so a scan finds no sensor and a
// connection attempt fails. Only the members the suite calls.
using System.Collections.Generic;

namespace ArcComLibDotNet
{
    public class SensorProperties
    {
        public uint modbusAddress;
        public byte[] rfAddress = new byte[8];
        public string pmc1Name = "";
    }

    public abstract class AbstractCommunication
    {
        /// <summary>Non-zero: failure.</summary>
        public const int NoSensor = -1;

        public virtual int OpenComPort(int port, int readTimeout, int writeTimeout) => NoSensor;
        public virtual int CloseComPort() => 0;
        public virtual int GetSensorList(List<SensorProperties> sensors) => 0;
        public virtual int ConnectToSensor(SensorProperties sensor) => NoSensor;
        public virtual int ReadFromSensor(SensorProperties sensor, int register, int count, ref byte[] result) => NoSensor;
        public virtual int DisconnectFromSensor(SensorProperties sensor) => 0;
    }

    /// <summary>No radio here: opens nothing, finds no sensor.</summary>
    public class BluetoothCommunication : AbstractCommunication
    {
    }
}
