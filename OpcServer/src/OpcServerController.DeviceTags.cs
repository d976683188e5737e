/*
 * Publishes device readings as OPC items and creates and deletes those items for BACCom, Stirrer,
 * Reglo and Hamilton devices; single sensors only have their values updated here. Each Add method
 * registers a fixed set of tags in slikTags, sets each tag's variant type, then calls
 * opcServer.Update once. The matching Remove method deletes the same tag names and calls Update
 * again. Each Update method writes to those names and chooses between live values with good
 * quality and placeholder values with bad quality, based on globalVariables.gKeyState.bOPC. The
 * three methods for a device are linked only by identical name strings, so renaming a field in one
 * place means changing it in the others too.
 */
using EvteRexLogger;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NDI.SLIKDA.Interop;
using VeldaDor;

namespace OpcServer
{
    public partial class OpcServerController : Form
    {
        #region ####################### OPC Server #######################
        /// <summary>
        ///	Update required sensor values in OPC server
        /// </summary>
        /// <param name="Sensordata">new value</param>
        void UpdateOPCSingle(SingleSensor Sensordata)
        {
            // The sensor name is the middle part of every tag path, so a sensor named "S1" writes
            // to "Singlesensor.S1.Value", "Singlesensor.S1.Sensordata.Gas" and so on; these
            // strings must match the names under which the tags were registered.
            string stSensorName = Sensordata.stName;
            // When bOPC is set, every tag gets the sensor's current data with good quality. When
            // it is clear, every tag gets a placeholder with bad quality, so clients can tell the
            // values are not live without the tags being removed.
            if (globalVariables.gKeyState.bOPC)
            {
                // Floating-point readings such as the signal result and pressure pass through
                // CheckValidValue before they are published. Counters, IDs and strings below are
                // passed as they are.
                OPC_Helper("Singlesensor." + stSensorName + ".Value", CheckValidValue(Sensordata.flSignalResult), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Pressure", CheckValidValue(Sensordata.flPressure), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // State is passed without CheckValidValue, like the other integer fields.
                OPC_Helper("Singlesensor." + stSensorName + ".State", Sensordata.State, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // StartTime is published as text through ToString(), so its format follows the
                // current culture of the process rather than an OPC date type.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.StartTime", Sensordata.StartTime.ToString(), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Baudrate232", Sensordata.iBaudrate232, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.BufferSize", Sensordata.iBufferSize, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.SensorID", Sensordata.iSensorID, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.OperationHours", Sensordata.iOperationHours, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.LastFactoryVisit", Sensordata.iLastFactoryVisit, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // The explicit string cast selects the string form of the value for OPC_Helper.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.SensorName", (string)Sensordata.stSensorName, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // The offset and calibration values, and the analog limits, slope and offset
                // below, are floating-point and go through CheckValidValue like the main readings.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.PressureOffset", CheckValidValue(Sensordata.flPressureOffset), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.2PtCalValue", CheckValidValue(Sensordata.fl2PointCalibValue), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnLowLimit", CheckValidValue(Sensordata.flAnalogLowerLimit), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnUpLimit", CheckValidValue(Sensordata.flAnalogUpperLimit), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnSlope", CheckValidValue(Sensordata.flAnalogSlope), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnOffset", CheckValidValue(Sensordata.flAnalogOffset), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // The last-calibration and calibration-counter fields are passed as raw integers.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Last1Pt", Sensordata.iLast1PtCalib, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.No1Pt", Sensordata.i1PtCalibCounter, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Last2Pt", Sensordata.iLast2PtCalib, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.No2Pt", Sensordata.i2PtCalibCounter, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // Gas and Worker are string fields and are forwarded unchanged.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Gas", Sensordata.stGas, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Worker", Sensordata.stWorker, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
            }
            else
            {
                // Placeholder branch: numeric tags get -1 with bad quality. The timestamp is still
                // DateTime.Now, so clients see a fresh bad sample rather than a stale good one.
                OPC_Helper("Singlesensor." + stSensorName + ".Value", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Pressure", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".State", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                // StartTime gets the current time as its placeholder instead of -1, still marked
                // bad.
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.StartTime", DateTime.Now, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Baudrate232", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.BufferSize", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.SensorID", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.OperationHours", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.LastFactoryVisit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.SensorName", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.PressureOffset", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.2PtCalValue", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnLowLimit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnUpLimit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnSlope", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.AnOffset", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Last1Pt", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.No1Pt", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Last2Pt", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.No2Pt", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Gas", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Singlesensor." + stSensorName + ".Sensordata.Worker", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
            }
        }

        #region BACCom

        /// <summary>
        /// BACCom devices are keyed by their COM port string rather than a name, so "COM3" yields
        /// tags "BACCom.COM3.Pressure" and "BACCom.COM3.ID".
        /// </summary>
        void AddBACComSensorToOPC(BACCom Sensordata)
        {
            // Both BACCom tags are read-only for OPC clients; this device exposes no writable
            // items.
            AccessPermissionsEnum ReadAccess = AccessPermissionsEnum.Access_Read;
            string stSensorName = Sensordata.stComPort;

            #region add OPC-Items

            // Each tag is created with initial value 0, good quality, the current time and the
            // default access paths. The value stays 0 until UpdateOPCBACCom writes to it.
            slikTags.Add("BACCom." + stSensorName + ".Pressure", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            // The tag is looked up again by the same string to set its type. VT_R4 marks it as a
            // 32-bit float, and the VarEnum value is cast to Int16 for the assignment.
            slikTags["BACCom." + stSensorName + ".Pressure"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("BACCom." + stSensorName + ".ID", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            // VT_I4 marks the ID as a 32-bit signed integer.
            slikTags["BACCom." + stSensorName + ".ID"].DataType = (Int16)VarEnum.VT_I4;

            // opcServer.Update runs once after both tags are added, so the server applies the
            // whole set together rather than tag by tag.
            this.opcServer.Update();
            #endregion

        }

        /// <summary>
        /// The key passed in must be the same COM port string used in AddBACComSensorToOPC, because
        /// the names to remove are rebuilt from it.
        /// </summary>
        void RemoveBACComSensorFromOPC(string stSensorName)
        {
            #region remove OPC-Items

            // Removal rebuilds exactly the two names created in the Add method. A tag added there
            // but not listed here would remain on the server.
            slikTags.Remove("BACCom." + stSensorName + ".Pressure");
            slikTags.Remove("BACCom." + stSensorName + ".ID");
          
            // The server is refreshed once after both removals, as in the Add method.
            this.opcServer.Update();

            #endregion

        }

        /// <summary>
        /// Writes the current pressure and ID of a BACCom device to the tags created by
        /// AddBACComSensorToOPC, using the same COM port key.
        /// </summary>
        void UpdateOPCBACCom(BACCom Sensordata)
        {
            string stSensorName = Sensordata.stComPort;

            // bOPC chooses live data with good quality or -1 placeholders with bad quality, the
            // same rule used by the other Update methods.
            if (globalVariables.gKeyState.bOPC)
            {
                // Pressure comes from the double field dfPressure and passes through
                // CheckValidValue. The integer ID is written directly.
                OPC_Helper("BACCom." + stSensorName + ".Pressure", CheckValidValue(Sensordata.dfPressure), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("BACCom." + stSensorName + ".ID", Sensordata.iID, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
              
            }
            else
            {
                // Both tags get -1 with bad quality, including ID, whose real values are integers.
                OPC_Helper("BACCom." + stSensorName + ".Pressure", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BACCom." + stSensorName + ".ID", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
              
            }
        }
        #endregion

        #region Stirrer

        /// <summary>
        /// Registers six tags for a stirrer under "Stirrer.&lt;stName&gt;.": one writable setpoint
        /// and five read-only items covering the applied setpoint, measured speed and three
        /// identity strings.
        /// </summary>
        void AddStirrerSensorToOPC(Stirrer Sensordata)
        {
            // Writable tags combine the read and write flags with a bitwise OR, so clients can
            // both read and write them. ReadAccess alone is used for reported values.
            AccessPermissionsEnum WriteAccess = AccessPermissionsEnum.Access_Read | AccessPermissionsEnum.Access_Write;
            AccessPermissionsEnum ReadAccess = AccessPermissionsEnum.Access_Read;
            string stSensorName = Sensordata.stName;

            #region add OPC-Items

            // Setpoint is the only stirrer tag that clients may write. Setpoint_real and
            // Actual_Speed sit next to it as read-only floats.
            slikTags.Add("Stirrer." + stSensorName + ".Setpoint", (int)WriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Stirrer." + stSensorName + ".Setpoint"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Stirrer." + stSensorName + ".Setpoint_real", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Stirrer." + stSensorName + ".Setpoint_real"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Stirrer." + stSensorName + ".Actual_Speed", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Stirrer." + stSensorName + ".Actual_Speed"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Stirrer." + stSensorName + ".SerialNumber", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            // The serial number and the hardware and software versions are VT_BSTR string tags,
            // which is why the placeholder branch of UpdateOPCStirrer writes "-" to them.
            slikTags["Stirrer." + stSensorName + ".SerialNumber"].DataType = (Int16)VarEnum.VT_BSTR;

            slikTags.Add("Stirrer." + stSensorName + ".HWVersion", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Stirrer." + stSensorName + ".HWVersion"].DataType = (Int16)VarEnum.VT_BSTR;

            slikTags.Add("Stirrer." + stSensorName + ".SWVersion", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Stirrer." + stSensorName + ".SWVersion"].DataType = (Int16)VarEnum.VT_BSTR;

            // A single opcServer.Update makes all six new tags visible after they are added.
            this.opcServer.Update();

            #endregion
        }

        /// <summary>
        /// Deletes the six tags created by AddStirrerSensorToOPC. The name passed in must equal the
        /// stName used when adding.
        /// </summary>
        void RemoveStirrerSensorFromOPC(string stSensorName)
        {
            #region remove OPC-Items

            slikTags.Remove("Stirrer." + stSensorName + ".Setpoint");
            slikTags.Remove("Stirrer." + stSensorName + ".Setpoint_real");
            slikTags.Remove("Stirrer." + stSensorName + ".Actual_Speed");
            slikTags.Remove("Stirrer." + stSensorName + ".SerialNumber");
            slikTags.Remove("Stirrer." + stSensorName + ".HWVersion");
            slikTags.Remove("Stirrer." + stSensorName + ".SWVersion");

            // The server is refreshed once after all removals.
            this.opcServer.Update();

            #endregion
        }

        /// <summary>
        /// Publishes stirrer state to the six stirrer tags. Each call also overwrites the writable
        /// Setpoint tag with flSetpointOut.
        /// </summary>
        void UpdateOPCStirrer(Stirrer Sensordata)
        {
            string stSensorName = Sensordata.stName;

            if (globalVariables.gKeyState.bOPC)
            {
                // Setpoint takes flSetpointOut, while Setpoint_real and Actual_Speed take integer
                // fields. All three pass through CheckValidValue even though the tags are typed
                // VT_R4.
                OPC_Helper("Stirrer." + stSensorName + ".Setpoint", CheckValidValue(Sensordata.flSetpointOut), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".Setpoint_real", CheckValidValue(Sensordata.iSetpoint_real), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".Actual_Speed", CheckValidValue(Sensordata.iActualSpeed), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                // The identity strings are cast to string and written unchanged.
                OPC_Helper("Stirrer." + stSensorName + ".SerialNumber", (string)Sensordata.stSerial, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".HWVersion", (string)Sensordata.stHwVersion, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".SWVersion", (string)Sensordata.stSwVersion, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
            }
            else
            {
                // Numeric tags get -1 with bad quality.
                OPC_Helper("Stirrer." + stSensorName + ".Setpoint", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".Setpoint_real", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".Actual_Speed", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                // String tags get "-" rather than -1 as their bad-quality placeholder, matching
                // their VT_BSTR type.
                OPC_Helper("Stirrer." + stSensorName + ".HWVersion", "-", OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".SWVersion", "-", OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Stirrer." + stSensorName + ".SerialNumber", "-", OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
            }
        }
        #endregion

        #region Reglo
        /// <summary>
        /// Registers four channel pairs for a Reglo pump under "Reglo.&lt;stName&gt;.": SetpointN
        /// is writable and SetpointN_real is read-only, for N from 1 to 4, all typed as 32-bit
        /// floats.
        /// </summary>
        void AddRegloSensorToOPC(Reglo_icc Sensordata)
        {
            AccessPermissionsEnum WriteAccess = AccessPermissionsEnum.Access_Read | AccessPermissionsEnum.Access_Write;
            AccessPermissionsEnum ReadAccess = AccessPermissionsEnum.Access_Read;
            string stSensorName = Sensordata.stName;

            #region add OPC-Items

            // With stName "P1", the first pair is "Reglo.P1.Setpoint1" (read/write) and
            // "Reglo.P1.Setpoint1_real" (read-only).
            slikTags.Add("Reglo." + stSensorName + ".Setpoint1", (int)WriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint1"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint1_real", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint1_real"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint2", (int)WriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint2"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint2_real", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint2_real"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint3", (int)WriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint3"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint3_real", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint3_real"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint4", (int)WriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint4"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Reglo." + stSensorName + ".Setpoint4_real", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Reglo." + stSensorName + ".Setpoint4_real"].DataType = (Int16)VarEnum.VT_R4;

            // One server update after all eight tags are added.
            this.opcServer.Update();
            #endregion
        }

        /// <summary>
        /// Rebuilds and removes the same eight names as AddRegloSensorToOPC, then refreshes the
        /// server once.
        /// </summary>
        void RemoveRegloSensorFromOPC(string stSensorName)
        {
            #region remove OPC-Items

            slikTags.Remove("Reglo." + stSensorName + ".Setpoint1");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint1_real");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint2");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint2_real");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint3");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint3_real");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint4");
            slikTags.Remove("Reglo." + stSensorName + ".Setpoint4_real");
         
            this.opcServer.Update();

            #endregion
        }

        /// <summary>
        /// Publishes setpoint values to the eight Reglo tags, or -1 with bad quality when bOPC is
        /// clear.
        /// </summary>
        void UpdateOPCReglo(Reglo_icc Sensordata)
        {
            string stSensorName = Sensordata.stName;

            if (globalVariables.gKeyState.bOPC)
            {
                // MultiFeed must hold at least one entry, because index 0 is read here. Setpoint
                // and Setpoint_real both pass through CheckValidValue.
                OPC_Helper("Reglo." + stSensorName + ".Setpoint1", CheckValidValue(Sensordata.MultiFeed[0].Setpoint), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint1_real", CheckValidValue(Sensordata.MultiFeed[0].Setpoint_real), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint2", CheckValidValue(Sensordata.MultiFeed[0].Setpoint), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint2_real", CheckValidValue(Sensordata.MultiFeed[0].Setpoint_real), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint3", CheckValidValue(Sensordata.MultiFeed[0].Setpoint), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint3_real", CheckValidValue(Sensordata.MultiFeed[0].Setpoint_real), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint4", CheckValidValue(Sensordata.MultiFeed[0].Setpoint), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint4_real", CheckValidValue(Sensordata.MultiFeed[0].Setpoint_real), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
            }
            else
            {
                // Placeholder branch: each of the eight tags gets -1 with bad quality.
                OPC_Helper("Reglo." + stSensorName + ".Setpoint1", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint1_real", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint2", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint2_real", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint3", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint3_real", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint4", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Reglo." + stSensorName + ".Setpoint4_real", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
            }

        }

        #endregion

        #region Hamilton

        /// <summary>
        /// Registers a Hamilton sensor's three measurement channels, each with Value, min, max,
        /// Unit and State tags under "Hamilton.&lt;stName&gt;.ValueN.", plus Name and ID string
        /// tags. All of them are read-only.
        /// </summary>
        void AddHamiltonSensorToOPC(Hamilton Sensordata)
        {
            AccessPermissionsEnum ReadAccess = AccessPermissionsEnum.Access_Read;
            string stSensorName = Sensordata.stName;

            #region add OPC-Items first Channel

            // Value, min and max are VT_R4 floats. Unit and State further down are VT_I4 integers,
            // matching the wUnit and wState fields published in UpdateOPCHamilton.
            slikTags.Add("Hamilton." + stSensorName + ".Value1.Value", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value1.Value"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value1.min", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value1.min"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value1.max", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value1.max"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value1.Unit", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value1.Unit"].DataType = (Int16)VarEnum.VT_I4;

            slikTags.Add("Hamilton." + stSensorName + ".Value1.State", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value1.State"].DataType = (Int16)VarEnum.VT_I4;

            #endregion

            #region add OPC-Items second Channel

            // The second channel repeats the first channel's layout under "Value2", so a
            // maintainer adding a field must add it to all three channels and to the Remove and
            // Update methods.
            slikTags.Add("Hamilton." + stSensorName + ".Value2.Value", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value2.Value"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value2.min", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value2.min"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value2.max", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value2.max"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value2.Unit", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value2.Unit"].DataType = (Int16)VarEnum.VT_I4;

            slikTags.Add("Hamilton." + stSensorName + ".Value2.State", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value2.State"].DataType = (Int16)VarEnum.VT_I4;

            #endregion

            #region add OPC-Items third Channel

            slikTags.Add("Hamilton." + stSensorName + ".Value3.Value", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value3.Value"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value3.min", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value3.min"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value3.max", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value3.max"].DataType = (Int16)VarEnum.VT_R4;

            slikTags.Add("Hamilton." + stSensorName + ".Value3.Unit", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value3.Unit"].DataType = (Int16)VarEnum.VT_I4;

            slikTags.Add("Hamilton." + stSensorName + ".Value3.State", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Value3.State"].DataType = (Int16)VarEnum.VT_I4;

            #endregion

            // Name and ID are VT_BSTR string tags. The placeholder branch writes "-" to them.
            slikTags.Add("Hamilton." + stSensorName + ".Name", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".Name"].DataType = (Int16)VarEnum.VT_BSTR;

            slikTags.Add("Hamilton." + stSensorName + ".ID", (int)ReadAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags["Hamilton." + stSensorName + ".ID"].DataType = (Int16)VarEnum.VT_BSTR;

            // Seventeen tags are added in total before this single server update.
            this.opcServer.Update();

        }

        /// <summary>
        /// Removes the seventeen names created by AddHamiltonSensorToOPC. The name passed in must
        /// match the stName used when adding.
        /// </summary>
        void RemoveHamiltonSensorFromOPC(string stSensorName)
        {
            #region remove OPC-Items first Channel

            slikTags.Remove("Hamilton." + stSensorName + ".Value1.Value");
            slikTags.Remove("Hamilton." + stSensorName + ".Value1.min");
            slikTags.Remove("Hamilton." + stSensorName + ".Value1.max");
            slikTags.Remove("Hamilton." + stSensorName + ".Value1.Unit");
            slikTags.Remove("Hamilton." + stSensorName + ".Value1.State");

            #endregion

            #region remove OPC-Items second Channel

            slikTags.Remove("Hamilton." + stSensorName + ".Value2.Value");
            slikTags.Remove("Hamilton." + stSensorName + ".Value2.min");
            slikTags.Remove("Hamilton." + stSensorName + ".Value2.max");
            slikTags.Remove("Hamilton." + stSensorName + ".Value2.Unit");
            slikTags.Remove("Hamilton." + stSensorName + ".Value2.State");

            #endregion

            #region remove OPC-Items third Channel

            slikTags.Remove("Hamilton." + stSensorName + ".Value3.Value");
            slikTags.Remove("Hamilton." + stSensorName + ".Value3.min");
            slikTags.Remove("Hamilton." + stSensorName + ".Value3.max");
            slikTags.Remove("Hamilton." + stSensorName + ".Value3.Unit");
            slikTags.Remove("Hamilton." + stSensorName + ".Value3.State");

            #endregion

            // Name and ID are removed after the channel tags, and the server is updated once at
            // the end.
            slikTags.Remove("Hamilton." + stSensorName + ".Name");
            slikTags.Remove("Hamilton." + stSensorName + ".ID");

            this.opcServer.Update();

        }

        /// <summary>
        /// Publishes all three Hamilton channels plus the two identity strings, or placeholders
        /// with bad quality when bOPC is clear.
        /// </summary>
        void UpdateOPCHamilton(Hamilton Sensordata)
        {
            string stSensorName = Sensordata.stName;

            if (globalVariables.gKeyState.bOPC)
            {
                // Channel N of the tags maps to Values[N-1], so Values must hold at least three
                // entries or this indexing fails. Doubles pass through CheckValidValue, while the
                // integer unit and state are written directly.
                OPC_Helper("Hamilton." + stSensorName + ".Value1.Value", CheckValidValue(Sensordata.Values[0].dfErg), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.min", CheckValidValue(Sensordata.Values[0].dfmin), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.max", CheckValidValue(Sensordata.Values[0].dfmax), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.Unit", Sensordata.Values[0].wUnit, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.State", Sensordata.Values[0].wState, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);

                // The second channel reads Values[1] with the same field mapping as the first.
                OPC_Helper("Hamilton." + stSensorName + ".Value2.Value", CheckValidValue(Sensordata.Values[1].dfErg), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.min", CheckValidValue(Sensordata.Values[1].dfmin), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.max", CheckValidValue(Sensordata.Values[1].dfmax), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.Unit", Sensordata.Values[1].wUnit, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.State", Sensordata.Values[1].wState, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);

                // The third channel reads Values[2] with the same field mapping.
                OPC_Helper("Hamilton." + stSensorName + ".Value3.Value", CheckValidValue(Sensordata.Values[2].dfErg), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.min", CheckValidValue(Sensordata.Values[2].dfmin), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.max", CheckValidValue(Sensordata.Values[2].dfmax), OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.Unit", Sensordata.Values[2].wUnit, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.State", Sensordata.Values[2].wState, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Name", Sensordata.stSensorID, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".ID", Sensordata.stName, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now);

            }
            else
            {
                // Numeric tags of all three channels get -1 with bad quality, including the
                // integer Unit and State tags.
                OPC_Helper("Hamilton." + stSensorName + ".Value1.Value", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.min", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.max", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.Unit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value1.State", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);

                OPC_Helper("Hamilton." + stSensorName + ".Value2.Value", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.min", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.max", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.Unit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value2.State", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);

                OPC_Helper("Hamilton." + stSensorName + ".Value3.Value", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.min", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.max", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.Unit", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".Value3.State", -1, OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);

                // The two string tags get "-" as their placeholder, like the stirrer's identity
                // strings.
                OPC_Helper("Hamilton." + stSensorName + ".Name", "-", OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("Hamilton." + stSensorName + ".ID", "-", OPCQualitySamples.OPC_QUALITY_BAD, DateTime.Now);

            }

        }
        #endregion

        #endregion
    }
}
