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
            AccessPermissionsEnum sAccessInt32 = AccessPermissionsEnum.sdaReadAccess | AccessPermissionsEnum.sdaWriteAccess; // für Integer oder Float
            // Read-only mask. Most tags use it, so clients can watch these values but not change
            // them.
            AccessPermissionsEnum cAccess = AccessPermissionsEnum.sdaReadAccess;
            // Despite the name, this mask is write-only. It is used only for the command tags
            // Reset, Do1PtCal and Do2PtCal, so clients can write them but not read them back.
            AccessPermissionsEnum sAccessText = AccessPermissionsEnum.sdaWriteAccess;

            // This name is the only part of the tag path that changes between sensors.
            // RemoveBioSensorFromOPC must be called with the same string, or its paths will not
            // match. Two sensors with equal stName produce identical tag names. A name containing
            // '.' adds extra levels to the path.
            string BioSens = Sensordata.Preferences.stName;

                //Cyclic Values
                slikTags.Add("BlueInOne."+BioSens+".Values.CO2", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Add is given an int 0, so the tag's type is set right after it is created,
                // before the server is updated. Clients see the float type from the start instead
                // of an integer. The same pattern is repeated for every tag below.
                slikTags["BlueInOne."+BioSens+".Values.CO2"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Values.O2", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.O2"].DataType = (short)VarEnum.VT_R4;
                // State is the only integer tag among the cyclic values. All the others are
                // floats.
                slikTags.Add("BlueInOne."+BioSens+".Values.State", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.State"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Values.AbsHumidity", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.AbsHumidity"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Values.RelHumidity", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.RelHumidity"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Values.Pressure", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.Pressure"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Values.Temperature", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Values.Temperature"].DataType = (short)VarEnum.VT_R4;

                //Sensordata
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.StartTime", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                // StartTime is published as text (VT_BSTR), not as a date type.
                slikTags["BlueInOne."+BioSens+".Sensordata.StartTime"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.Baudrate232", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.Baudrate232"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.BaudrateModbus", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.BaudrateModbus"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.ParityModbus", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.ParityModbus"].DataType = (short)VarEnum.VT_I4;
                // BufferSize is the only read-write tag directly under Sensordata. All the other
                // configuration values here are read-only.
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.BufferSize", (int)sAccessInt32, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.BufferSize"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.ModbusAddress", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.ModbusAddress"].DataType = (short)VarEnum.VT_I4;
                // Reset is a write-only command flag, typed VT_BOOL.
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.Reset", (int)sAccessText, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.Reset"].DataType = (short)VarEnum.VT_BOOL;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.ModbusExtended", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.ModbusExtended"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.SensorID", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.SensorID"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.OperationHours", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.OperationHours"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.LastFactoryVisit", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                // LastFactoryVisit is typed as a 32-bit integer, not as a date or string.
                slikTags["BlueInOne."+BioSens+".Sensordata.LastFactoryVisit"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.SensorName", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.SensorName"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.PressureOffset", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.PressureOffset"].DataType = (short)VarEnum.VT_R4;
                // Do1PtCal is a write-only command flag. It has no value tag next to it, unlike
                // the two-point calibration under CO2 and O2.
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.Do1PtCal", (int)sAccessText, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.Do1PtCal"].DataType = (short)VarEnum.VT_BOOL;

                //Sensordata.CO2
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.2PtCalValue", (int)sAccessInt32, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.2PtCalValue"].DataType = (short)VarEnum.VT_R4;
                // Command flag that goes with 2PtCalValue above. It is write-only, so clients
                // cannot read back whether it was set.
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.Do2PtCal", (int)sAccessText, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.Do2PtCal"].DataType = (short)VarEnum.VT_BOOL;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.AnLowLimit", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.AnLowLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.AnUpLimit", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.AnUpLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.AnSlope", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.AnSlope"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.AnOffset", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.AnOffset"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.Last1Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Last1Pt, No1Pt, Last2Pt and No2Pt are all 32-bit integers and read-only.
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.Last1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.No1Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.No1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.Last2Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.Last2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.No2Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.No2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.Gas", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                // Gas and Worker are read-only text tags.
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.Gas"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.CO2.Worker", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.CO2.Worker"].DataType = (short)VarEnum.VT_BSTR;

                //Sensordata.O2
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.2PtCalValue", (int)sAccessInt32, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.2PtCalValue"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.Do2PtCal", (int)sAccessText, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.Do2PtCal"].DataType = (short)VarEnum.VT_BOOL;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.AnLowLimit", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.AnLowLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.AnUpLimit", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.AnUpLimit"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.AnSlope", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.AnSlope"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.AnOffset", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.AnOffset"].DataType = (short)VarEnum.VT_R4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.Last1Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.Last1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.No1Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.No1Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.Last2Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.Last2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.No2Pt", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.No2Pt"].DataType = (short)VarEnum.VT_I4;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.Gas", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.Gas"].DataType = (short)VarEnum.VT_BSTR;
                slikTags.Add("BlueInOne."+BioSens+".Sensordata.O2.Worker", (int)cAccess, (int)0, (short)192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags["BlueInOne."+BioSens+".Sensordata.O2.Worker"].DataType = (short)VarEnum.VT_BSTR;
            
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
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.O2");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.AbsHumidity");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.RelHumidity");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.Pressure");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.Temperature");
            slikTags.Remove("BlueInOne." + stSensorName + ".Values.State");

            //Sensordata
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.StartTime");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Baudrate232");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.BaudrateModbus");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ParityModbus");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.BufferSize");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ModbusAddress");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Reset");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.ModbusExtended");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.SensorID");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.OperationHours");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.LastFactoryVisit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.SensorName");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.PressureOffset");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.Do1PtCal");
            
            //Sensordata.CO2
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Do2PtCal");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.2PtCalValue");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnLowLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnUpLimit");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnSlope");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.AnOffset");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Last1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.No1Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Last2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.No2Pt");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Gas");
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.CO2.Worker");

            //Sensordata.O2
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Do2PtCal");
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
            slikTags.Remove("BlueInOne." + stSensorName + ".Sensordata.O2.Worker");

            ((Control)opcServer).Update();
        }
    }
}
