/*
 * Declares the data contract behind custom Modbus sensor editing: finding a CustomModbus by sensor
 * name, listing ports, lines, sensors and fermenters, saving, live reads, single writes and status
 * reports through StatusUpdated.
 */
namespace ModbusServiceConfig.CustomModbusSensor
{
    using System;
    using System.Collections.Generic;

    using VeldaDor;

    /// <summary>
    /// Members take the implicit values 0, 1 and 2.
    /// </summary>
    public enum StatusLevel
    {
        Normal, Info, Error
    }

    public interface ICustomModbusData
    {
        CustomModbus GetCustomModbusFromName(string sensorName);

        IEnumerable<string> GetAvailableComPorts();

        IEnumerable<ComLine> GetAvailableComLines();

        IEnumerable<string> GetSensorsList();

        IEnumerable<string> GetFermenterList();

        IEnumerable<string> GetElementsOfSelectedSensor(string selectedSensor);

        bool SensorNameAlreadyExists(string sensorName);

        void SaveData(CustomModbus customModbus);

        void GetLiveData(CustomModbus customModbus);

        bool SingleWriteCustom(string name, string channelName, string value);

        bool IsEditing { get; set; }

        int AddNewComLine();

        event EventHandler<StatusUpdateEventArgs> StatusUpdated;
    }
}
