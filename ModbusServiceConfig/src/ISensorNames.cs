/*
 * Declares four sensor-name queries; ICustomModbusData declares the same four signatures without
 * inheriting this interface.
 */
using System.Collections;
using System.Collections.Generic;

namespace ModbusServiceConfig
{
    public interface ISensorNames
    {
        IEnumerable<string> GetSensorsList();
        IEnumerable<string> GetFermenterList();
        IEnumerable<string> GetElementsOfSelectedSensor(string selectedSensor);
        bool SensorNameAlreadyExists(string sensorName);
    }

}
