using VeldaDor;
using EvteRexLogger;
using System;
using System.Windows.Forms;
#pragma warning disable 0618


namespace OpcServer
{
    #region
#pragma warning restore 0618



    public partial class OpcServerController : System.Windows.Forms.Form
    {
        /// <summary>
        /// Caller must pass a non-null Sensordata with non-null Preferences, because the name and
        /// ModState are read before branching. Data and BlueChannel are read only in the live
        /// branch, where BlueChannel needs at least two entries: index 0 feeds the CO2 items and
        /// index 1 feeds the O2 items. Each call passes its own DateTime.Now, so timestamps within
        /// one update may differ slightly.
        /// </summary>
        private void UpdateOPCBio(BlueInOne Sensordata)
        {
            // Global Kontext 
            string stKontext = Sensordata.Preferences.stName;

            // Every item is written in both branches, so an offline sensor or a missing OPC
            // licence never leaves a stale good-quality value behind. Only OK counts as
            // live; every other Modbus state falls to the -1 branch.
            if (Sensordata.Preferences.ModState == BlueInOneModbusStates.OK && globalVariables.gKeyState.bOPC)
            {
                // Item paths join the fixed prefix, the sensor name and a leaf, for example a name
                // of "Hall1" gives "BlueInOne.Hall1.Values.CO2". Float readings pass through
                // CheckValidValue before publishing, while integer and string fields further down
                // are written as they are.
                OPC_Helper("BlueInOne." + stKontext + ".Values.CO2", CheckValidValue(Sensordata.Data.BlueChannel[0].flSignalResult), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.O2", CheckValidValue(Sensordata.Data.BlueChannel[1].flSignalResult), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.AbsHumidity", CheckValidValue(Sensordata.Data.flHumidityAbs), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.RelHumidity", CheckValidValue(Sensordata.Data.flHumidityRel), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.Pressure", CheckValidValue(Sensordata.Data.flPressure), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.Temperature", CheckValidValue(Sensordata.Data.flTemperature), 192, DateTime.Now);
                // The sensor's state code goes out unfiltered, unlike the float readings above it.
                OPC_Helper("BlueInOne." + stKontext + ".Values.State", Sensordata.Data.iState, 192, DateTime.Now);

                // StartTime is published as its ToString() text, so the format follows the
                // process's current culture settings.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.StartTime", Sensordata.Data.StartTime.ToString(), 192, DateTime.Now);
                // The configuration block copies communication settings, identity and counters
                // straight from Data. Note that the BaudrateModbus and ParityModbus items take
                // their values from the 485 fields.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.Baudrate232", Sensordata.Data.iBaudrate232, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.BaudrateModbus", Sensordata.Data.iBaudrate485, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ParityModbus", Sensordata.Data.iParity485, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.BufferSize", Sensordata.Data.iBufferSize, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ModbusAddress", Sensordata.Data.iModbusAddres, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ModbusExtended", Sensordata.Data.iModbusExtended, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.SensorID", Sensordata.Data.iSensorID, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.OperationHours", Sensordata.Data.iOperationHours, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.LastFactoryVisit", Sensordata.Data.iLastFactoryVisit, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.SensorName", Sensordata.Data.stSensorName, 192, DateTime.Now);
                // PressureOffset is the only float in the configuration block, and like the
                // measured values it goes through CheckValidValue.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.PressureOffset", CheckValidValue(Sensordata.Data.flPressureOffset), 192, DateTime.Now);

                // The CO2 calibration and analog-output settings come from BlueChannel[0]. Float
                // settings go through CheckValidValue, while the last-calibration values,
                // counters, gas and worker fields are passed unchanged.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.2PtCalValue", CheckValidValue(Sensordata.Data.BlueChannel[0].fl2PointCalibValue), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnLowLimit", CheckValidValue(Sensordata.Data.BlueChannel[0].flAnalogLowerLimit), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnUpLimit", CheckValidValue(Sensordata.Data.BlueChannel[0].flAnalogUpperLimit), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnSlope", CheckValidValue(Sensordata.Data.BlueChannel[0].flAnalogSlope), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnOffset", CheckValidValue(Sensordata.Data.BlueChannel[0].flAnalogOffset), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Last1Pt", Sensordata.Data.BlueChannel[0].iLast1PtCalib, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.No1Pt", Sensordata.Data.BlueChannel[0].i1PtCalibCounter, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Last2Pt", Sensordata.Data.BlueChannel[0].iLast2PtCalib, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.No2Pt", Sensordata.Data.BlueChannel[0].i2PtCalibCounter, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Gas", Sensordata.Data.BlueChannel[0].stGas, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Worker", Sensordata.Data.BlueChannel[0].stWorker, 192, DateTime.Now);

                // The O2 block repeats the CO2 layout leaf for leaf, reading from BlueChannel[1].
                // A new per-channel item must therefore be added to both blocks and to both
                // fallback blocks below.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.2PtCalValue", CheckValidValue(Sensordata.Data.BlueChannel[1].fl2PointCalibValue), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnLowLimit", CheckValidValue(Sensordata.Data.BlueChannel[1].flAnalogLowerLimit), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnUpLimit", CheckValidValue(Sensordata.Data.BlueChannel[1].flAnalogUpperLimit), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnSlope", CheckValidValue(Sensordata.Data.BlueChannel[1].flAnalogSlope), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnOffset", CheckValidValue(Sensordata.Data.BlueChannel[1].flAnalogOffset), 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Last1Pt", Sensordata.Data.BlueChannel[1].iLast1PtCalib, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.No1Pt", Sensordata.Data.BlueChannel[1].i1PtCalibCounter, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Last2Pt", Sensordata.Data.BlueChannel[1].iLast2PtCalib, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.No2Pt", Sensordata.Data.BlueChannel[1].i2PtCalibCounter, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Gas", Sensordata.Data.BlueChannel[1].stGas, 192, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Worker", Sensordata.Data.BlueChannel[1].stWorker, 192, DateTime.Now);

            }
            else
            {


                // The fallback branch reads nothing from Data, so it still runs when the sensor's
                // data was never filled in. Each item gets the value -1 with quality 0, keeping
                // the item list in step with the live branch.
                OPC_Helper("BlueInOne." + stKontext + ".Values.CO2", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.O2", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.AbsHumidity", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.RelHumidity", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.Pressure", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.Temperature", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Values.State", -1, 0, DateTime.Now);


                // StartTime is the one fallback item that does not get -1. It receives the current
                // time as a DateTime value instead.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.StartTime", DateTime.Now, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.Baudrate232", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.BaudrateModbus", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ParityModbus", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.BufferSize", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ModbusAddress", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.ModbusExtended", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.SensorID", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.OperationHours", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.LastFactoryVisit", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.SensorName", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.PressureOffset", -1, 0, DateTime.Now);

                // The CO2 and O2 fallback blocks mirror the live blocks item for item. An item
                // that is added to the live branch but not here would keep its last quality-192
                // value after the sensor drops out.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.2PtCalValue", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnLowLimit", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnUpLimit", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnSlope", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.AnOffset", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Last1Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.No1Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Last2Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.No2Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Gas", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.CO2.Worker", -1, 0, DateTime.Now);

                // The O2 fallback closes the item list. Both branches write the same number of
                // items, so every path published for this sensor is refreshed on every call.
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.2PtCalValue", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnLowLimit", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnUpLimit", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnSlope", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.AnOffset", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Last1Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.No1Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Last2Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.No2Pt", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Gas", -1, 0, DateTime.Now);
                OPC_Helper("BlueInOne." + stKontext + ".Sensordata.O2.Worker", -1, 0, DateTime.Now);
            }

        }

    }
    #endregion
}
