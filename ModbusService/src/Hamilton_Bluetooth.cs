/*
 * Reads the named gHamilton entries of type Bluetooth whose stComPort matches gstPort; gstPort
 * must be set before Hamilton_Bluetooth_Thread is called. The method makes a single pass with no
 * loop. For each matching entry it opens a new ArcComLibDotNet Bluetooth link, requests the sensor
 * list, and then lets HamiltonModbusBluetooth.ReadHamilton fill the entry by ref.
 */
using System;
using System.Collections.Generic;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    public class Hamilton_Bluetooth
    {
        public string gstPort;
        static ILog<Hamilton_Bluetooth> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<Hamilton_Bluetooth>>();


        public void Hamilton_Bluetooth_Thread()
        {
            for (var i = 0; i < VeldaDor.Globalvars.cNO_OF_HAMILTON; i++)
            {
                if (BlueService.globalVariables.gHamilton[i].stName != ""
                && BlueService.globalVariables.gHamilton[i].Type == VeldaDor.HamType.Bluetooth
                && BlueService.globalVariables.gHamilton[i].stComPort == gstPort)
                {
                    try
                    {
                        var _BTCommunication = (ArcComLibDotNet.AbstractCommunication)new ArcComLibDotNet.BluetoothCommunication(); 
                        // Drops the first three characters of gstPort and parses the rest as the
                        // port number. If the rest is not numeric, Int32.Parse throws, the port is
                        // never opened, and the outer catch logs the failure.
                        _BTCommunication.OpenComPort(Int32.Parse(gstPort.Remove(0, 3)),1200,1200);     // BT2 -> 2;
                        try
                        {
                            List<ArcComLibDotNet.SensorProperties> sensors = new List<ArcComLibDotNet.SensorProperties>();
                            _BTCommunication.GetSensorList(sensors);
                            VeldaDor.HamiltonModbusBluetooth.ReadHamilton(ref BlueService.globalVariables.gHamilton[i], _BTCommunication);
                        }
                        finally
                        {
                            // The port is closed even when a read throws.
                            _BTCommunication.CloseComPort();
                        }
                    }
                    catch(Exception e)
                    {
                        // The failure is logged, and the loop continues with the next gHamilton
                        // entry.
                        Log.Warning("Exception", e);
                    }
                }
            }
        }
    }
}
