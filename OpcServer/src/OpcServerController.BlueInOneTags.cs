/*
 * Creates and removes the OPC tags through which one BlueInOne gas sensor is shown to OPC clients.
 * AddBioSensorToOPC builds every path from the prefix BlueInOne, the sensor's stName and a fixed
 * leaf, registers the path in slikTags with an access mask and then sets its data type.
 * RemoveBioSensorFromOPC rebuilds the same paths from a name string and removes them. Both methods
 * end by updating the opcServer control once. They share only slikTags and the path scheme, so a
 * leaf name must be spelled the same in the Add call, the type line after it and the Remove call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NDI.SLIKDA.Interop;
using VeldaDor;

namespace OpcServer
{
    public partial class OpcServerController : System.Windows.Forms.Form
    {
        /// <summary>
        /// Publishes one sensor as 45 tags under "BlueInOne.&lt;name&gt;.": 7 under Values, 14
        /// under Sensordata, and 12 each under Sensordata.CO2 and Sensordata.O2. Every tag starts
        /// with value 0, quality code 192 and the current time. Any tag added here must also be
        /// removed in RemoveBioSensorFromOPC, or it stays published after the sensor is gone.
        /// </summary>
        private void AddBioSensorToOPC(BlueInOne Sensordata)
        {
            //Properties----
            AccessPermissionsEnum readWriteAccess = AccessPermissionsEnum.sdaReadAccess | AccessPermissionsEnum.sdaWriteAccess; // für Integer oder Float
            // Read-only mask. Most tags use it, so clients can watch these values but not change
            // them.
            AccessPermissionsEnum readOnlyAccess = AccessPermissionsEnum.sdaReadAccess;
            // Write-only mask. It is used only for the command tags
            // Reset, Do1PtCal and Do2PtCal, so clients can write them but not read them back.
            AccessPermissionsEnum writeOnlyAccess = AccessPermissionsEnum.sdaWriteAccess;

            // This name is the only part of the tag path that changes between sensors.
            // RemoveBioSensorFromOPC must be called with the same string, or its paths will not
            // match. Two sensors with equal stName produce identical tag names. A name containing
            // '.' adds extra levels to the path.
            string stSensorName = Sensordata.Preferences.stName;

                //Cyclic Values
                slikTags.Add("BlueInOne."+stSensorName+".Values.CO2", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Add is given an int 0, so the tag's type is set right after it is created,
                // before the server is updated. Clients see the float type from the start instead
                // of an integer. The same pattern is repeated for every tag below.
                slikTags["BlueInOne."+stSensorName+".Values.CO2"].DataType = (short)VarEnum.VT_R4;
                // The access mask enum is passed to Add as an int. Each Add takes its own
                // DateTime.Now, so the start timestamps of one sensor's tags can differ by the
                // time the calls take.
                slikTags.Add("BlueInOne."+stSensorName+".Values.O2", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // VT_R4 is a 4-byte float, the type of every measured value except State.
                slikTags["BlueInOne."+stSensorName+".Values.O2"].DataType = (short)VarEnum.VT_R4;
                // State is the only integer tag among the cyclic values. All the others are
                // floats.
                slikTags.Add("BlueInOne."+stSensorName+".Values.State", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // VT_I4 is a 4-byte signed integer.
                slikTags["BlueInOne."+stSensorName+".Values.State"].DataType = (short)VarEnum.VT_I4;
                // Humidity is published twice, as an absolute and a relative value, both floats.
                slikTags.Add("BlueInOne."+stSensorName+".Values.AbsHumidity", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Values.AbsHumidity"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Values.RelHumidity", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Values.RelHumidity"].DataType = (short)VarEnum.VT_R4;
                // This is the measured pressure. PressureOffset under Sensordata is a separate,
                // read-only tag.
                slikTags.Add("BlueInOne."+stSensorName+".Values.Pressure", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Values.Pressure"].DataType = (short)VarEnum.VT_R4;
                // Temperature closes the Values group, which holds six float tags and the integer
                // State.
                slikTags.Add("BlueInOne."+stSensorName+".Values.Temperature", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Values.Temperature"].DataType = (short)VarEnum.VT_R4;

                //Sensordata
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.StartTime", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // StartTime is published as text (VT_BSTR), not as a date type.
                slikTags["BlueInOne."+stSensorName+".Sensordata.StartTime"].DataType = (short)VarEnum.VT_BSTR;
                // Each path string is built twice, once for Add and once for the indexer that sets
                // the type. A typo in only one of them makes the indexer look up a different name
                // from the one that was added.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.Baudrate232", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.Baudrate232"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.BaudrateModbus", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.BaudrateModbus"].DataType = (short)VarEnum.VT_I4;
                // Baudrate232, BaudrateModbus, ParityModbus and ModbusAddress are read-only
                // integers, so clients can see these port settings but cannot change them through
                // OPC.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.ParityModbus", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.ParityModbus"].DataType = (short)VarEnum.VT_I4;
                // BufferSize is the only read-write tag directly under Sensordata. All the other
                // configuration values here are read-only.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.BufferSize", (int)readWriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Typed as an integer like the port settings around it. Its read-write mask is
                // what sets it apart.
                slikTags["BlueInOne."+stSensorName+".Sensordata.BufferSize"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.ModbusAddress", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.ModbusAddress"].DataType = (short)VarEnum.VT_I4;
                // Reset is a write-only command flag, typed VT_BOOL.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.Reset", (int)writeOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.Reset"].DataType = (short)VarEnum.VT_BOOL;
                // ModbusExtended is an integer tag, not a boolean.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.ModbusExtended", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.ModbusExtended"].DataType = (short)VarEnum.VT_I4;
                // SensorID and OperationHours are read-only integers.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.SensorID", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.SensorID"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.OperationHours", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.OperationHours"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.LastFactoryVisit", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // LastFactoryVisit is typed as a 32-bit integer, not as a date or string.
                slikTags["BlueInOne."+stSensorName+".Sensordata.LastFactoryVisit"].DataType = (short)VarEnum.VT_I4;
                // A text tag with its own value, which starts at 0 like every tag here. It is
                // separate from stSensorName, which only forms the path.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.SensorName", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.SensorName"].DataType = (short)VarEnum.VT_BSTR;
                // PressureOffset is a read-only float, so clients cannot change the offset through
                // this tag.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.PressureOffset", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.PressureOffset"].DataType = (short)VarEnum.VT_R4;
                // Do1PtCal is a write-only command flag. It has no value tag next to it, unlike
                // the two-point calibration under CO2 and O2.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.Do1PtCal", (int)writeOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // With Reset, this is one of the two write-only flags directly under Sensordata.
                slikTags["BlueInOne."+stSensorName+".Sensordata.Do1PtCal"].DataType = (short)VarEnum.VT_BOOL;

                //Sensordata.CO2
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.2PtCalValue", (int)readWriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // One of three read-write tags of the sensor, with BufferSize and the O2 twin.
                // Clients can both set and read back this calibration value.
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.2PtCalValue"].DataType = (short)VarEnum.VT_R4;
                // Command flag that goes with 2PtCalValue above. It is write-only, so clients
                // cannot read back whether it was set.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.Do2PtCal", (int)writeOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.Do2PtCal"].DataType = (short)VarEnum.VT_BOOL;
                // AnLowLimit, AnUpLimit, AnSlope and AnOffset are read-only floats. The same four
                // follow under O2.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.AnLowLimit", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.AnLowLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.AnUpLimit", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.AnUpLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.AnSlope", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.AnSlope"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.AnOffset", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.AnOffset"].DataType = (short)VarEnum.VT_R4;
                // Each leaf below CO2 takes the path BlueInOne.<name>.Sensordata.CO2.<leaf>. For
                // example, sensor Bio01 gives BlueInOne.Bio01.Sensordata.CO2.Last1Pt.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.Last1Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Last1Pt, No1Pt, Last2Pt and No2Pt are all 32-bit integers and read-only.
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.Last1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.No1Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.No1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.Last2Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.Last2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.No2Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.No2Pt"].DataType = (short)VarEnum.VT_I4;
                // Gas is the first of the two text tags that close the CO2 group.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.Gas", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Gas and Worker are read-only text tags.
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.Gas"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.CO2.Worker", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.CO2.Worker"].DataType = (short)VarEnum.VT_BSTR;

                //Sensordata.O2
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.2PtCalValue", (int)readWriteAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // The O2 block repeats the CO2 block leaf for leaf, with the same access masks and
                // types. A leaf added to one block is not added to the other automatically.
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.2PtCalValue"].DataType = (short)VarEnum.VT_R4;
                // Write-only like its CO2 twin. The sensor's four command flags are therefore
                // Reset, Do1PtCal and the two Do2PtCal tags.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.Do2PtCal", (int)writeOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.Do2PtCal"].DataType = (short)VarEnum.VT_BOOL;
                // The same four read-only float limits and coefficients as under CO2.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.AnLowLimit", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.AnLowLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.AnUpLimit", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.AnUpLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.AnSlope", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.AnSlope"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.AnOffset", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.AnOffset"].DataType = (short)VarEnum.VT_R4;
                // Last1Pt, No1Pt, Last2Pt and No2Pt under O2 mirror CO2 as read-only 32-bit
                // integers.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.Last1Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.Last1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.No1Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.No1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.Last2Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.Last2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.No2Pt", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.No2Pt"].DataType = (short)VarEnum.VT_I4;
                // Gas and Worker under O2 are read-only text, as under CO2.
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.Gas", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.Gas"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+stSensorName+".Sensordata.O2.Worker", (int)readOnlyAccess, 0, OPCQualitySamples.OPC_QUALITY_GOOD, DateTime.Now, DefaultValues.Add_AccessPaths);
                // This is the 45th tag. The sensor has 17 floats, 18 integers, 6 strings and 4
                // booleans; 38 tags are read-only, 3 read-write and 4 write-only.
                slikTags["BlueInOne."+stSensorName+".Sensordata.O2.Worker"].DataType = (short)VarEnum.VT_BSTR;
            
            ((Control)opcServer).Update();
        }

        /// <summary>
        /// Withdraws the 45 tags created by AddBioSensorToOPC for this sensor name. The order
        /// differs from the add order, but every path is listed once. A tag added there but missing
        /// here would stay visible to clients.
        /// </summary>
        private void RemoveBioSensorFromOPC(string stSensorName)
        {
            //Cyclic Data
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.CO2");
            // Removal needs only the path, so the order within a group has no effect. Only the set
            // of paths must match AddBioSensorToOPC.
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.O2");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.AbsHumidity");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.RelHumidity");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.Pressure");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.Temperature");
            // Removed last here although it was added third. It is still one of the seven Values
            // tags.
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.State");

            //Sensordata
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.StartTime");
            // The same 14 Sensordata leaves as in AddBioSensorToOPC, in the same order.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Baudrate232");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.BaudrateModbus");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ParityModbus");
            // The read-write BufferSize is removed like any other tag; access masks play no part
            // in removal.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.BufferSize");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ModbusAddress");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Reset");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ModbusExtended");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.SensorID");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.OperationHours");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.LastFactoryVisit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.SensorName");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.PressureOffset");
            // Do1PtCal ends the Sensordata group here, as it does when the tags are added.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Do1PtCal");
            
            //Sensordata.CO2
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Do2PtCal");
            // Here 2PtCalValue is removed after Do2PtCal, the reverse of the add order.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.2PtCalValue");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnLowLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnUpLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnSlope");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnOffset");
            // Last1Pt, No1Pt, Last2Pt and No2Pt leave in the same order they were added.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Last1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.No1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Last2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.No2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Gas");
            // Worker closes the 12 CO2 leaves; the O2 group below must list the same 12.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Worker");

            //Sensordata.O2
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Do2PtCal");
            // The O2 group is removed in exactly the order of the CO2 group above.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.2PtCalValue");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.AnLowLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.AnUpLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.AnSlope");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.AnOffset");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Last1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.No1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Last2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.No2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Gas");
            // The last of the 45 paths. The control update after it runs once for the whole
            // removal.
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Worker");

            ((Control)opcServer).Update();
        }
    }
}
