/*
 * Publishes one BlueVary sensor as a fixed set of OPC tags in the form's shared slikTags
 * collection, and withdraws that set again. AddBlueVarySensorToOPC takes the sensor name from
 * Sensordata.Controller.stName and creates each tag under the prefix "BlueVary.<name>.". It sets
 * each tag's data type straight after creating it. RemoveBlueVarySensorFromOPC rebuilds the full
 * names from a plain string and removes them one call at a time. Tags are addressed only by their
 * full name string, so removal finds a sensor's tags only when given the same name that was used
 * when adding them. Both methods end by calling Update on opcServer cast to Control.
 */
using System;
using System.Windows.Forms;
using NDI.SLIKDA.Interop;
using VeldaDor;
using EvteRexLogger;

namespace OpcServer
{
    public partial class OpcServerController : Form
    {
        /// <summary>
        /// Registers 64 tags for one sensor: nine live readings under ".Values", nine device
        /// fields, two write-only flags, four writable two-point calibration values, and ten
        /// read-only fields for each of the channels CH0 to CH3. Besides the controller name,
        /// nothing from Sensordata is read here. Every tag is created with the same 0 and 0xC0
        /// arguments, the current local time and DefaultValues.Add_AccessPaths, so this method puts
        /// no readings into the tags. For a sensor named "Room1" the first tag is
        /// "BlueVary.Room1.Values.CH0".
        /// </summary>
        private void AddBlueVarySensorToOPC(BlueVary Sensordata)
        {
            // The three permissions are kept as locals and cast to int at each Add call, because
            // Add receives the permission as an int rather than as the enum. The access granted to
            // each tag depends only on which of the three is passed.
            AccessPermissionsEnum READ_WRITE = AccessPermissionsEnum.OPCAccessPermissionReadAndWrite;
            // READ_ONLY is used for most tags: every ".Values" reading, the device fields and the
            // ten fields in each channel block.
            AccessPermissionsEnum READ_ONLY = AccessPermissionsEnum.OPCAccessPermissionRead;
            AccessPermissionsEnum WRITE_ONLY = AccessPermissionsEnum.OPCAccessPermissionWrite;

            // Every tag name is built by concatenating "BlueVary.", this name and a fixed suffix.
            // The name becomes part of each tag path, so two sensors with the same stName map to
            // the same set of tag names.
            string stSensorName = Sensordata.Controller.stName;

            // read only values
            slikTags.Add("BlueVary." + stSensorName + ".Values.CH0", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            // The data type is set through the indexer using exactly the string just passed to
            // Add, so this lookup only finds the tag after the Add has run. If the suffix is
            // edited in one of the pair but not the other, the two lines refer to different tags.
            slikTags["BlueVary." + stSensorName + ".Values.CH0"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.CH1", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.CH1"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.CH2", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.CH2"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.CH3", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.CH3"].DataType = 4; //single
            // State is the only one of the nine ".Values" tags typed as long. The four channel
            // readings and the four climate readings around it (absolute and relative humidity,
            // pressure, temperature) are singles.
            slikTags.Add("BlueVary." + stSensorName + ".Values.State", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.State"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Values.AbsHumidity", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.AbsHumidity"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.RelHumidity", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.RelHumidity"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.Pressure", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.Pressure"].DataType = 4; //single
            slikTags.Add("BlueVary." + stSensorName + ".Values.Temperature", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Values.Temperature"].DataType = 4; //single

            // Device information starts here under ".Sensordata". This State is a separate tag
            // from ".Values.State" because the full names differ, although both are read-only
            // longs.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.State", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.State"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.SensorID", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.SensorID"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.OperationHours", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.OperationHours"].DataType = 3; //long
            // LastFactoryVisit is typed as long rather than as a date, so clients receive whatever
            // integer is stored in the tag.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.LastFactoryVisit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.LastFactoryVisit"].DataType = 3; //long
            // SensorName is its own string tag and is separate from the stName used in the tag
            // paths. The paths are built once here and are not changed if a different value is
            // later stored in this tag.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.SensorName", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.SensorName"].DataType = 8; //string
            // The RS-232 baud rate, the Modbus baud rate, the Modbus parity and the Modbus address
            // are all READ_ONLY. OPC clients can see these serial settings but cannot change them
            // through these tags.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.Baudrate232", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.Baudrate232"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.BaudrateModbus", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.BaudrateModbus"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.ParityModbus", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.ParityModbus"].DataType = 3; //long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.ModbusAddress", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.ModbusAddress"].DataType = 3; //long

            // Reset and Do1PtCal are the only two WRITE_ONLY tags, and both are typed bool.
            // Clients can write them but cannot read their value back.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.Reset", (int)WRITE_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.Reset"].DataType = 11; // bool
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.Do1PtCal", (int)WRITE_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.Do1PtCal"].DataType = 11; // bool

            // read/write channel data
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.2PtCalValue", (int)READ_WRITE, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            // The four 2PtCalValue tags are the only READ_WRITE tags, all singles. There is one
            // per channel, placed inside that channel's path segment, for example
            // ".Sensordata.CH2.2PtCalValue".
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.2PtCalValue"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.2PtCalValue", (int)READ_WRITE, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.2PtCalValue"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.2PtCalValue", (int)READ_WRITE, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.2PtCalValue"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.2PtCalValue", (int)READ_WRITE, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.2PtCalValue"].DataType = 4; // single

            // read only channel data
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.AnLowLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            // Each channel gets the same ten read-only tags in the same order: four singles
            // (AnLowLimit, AnUpLimit, AnSlope, AnOffset), four longs (Last1Pt, No1Pt, Last2Pt,
            // No2Pt) and two strings (Gas, Worker). Adding a field to one channel needs the same
            // edit in the other three blocks and a matching Remove in RemoveBlueVarySensorFromOPC.
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.AnLowLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.AnUpLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.AnUpLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.AnSlope", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.AnSlope"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.AnOffset", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.AnOffset"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.Last1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.Last1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.No1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.No1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.Last2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.Last2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.No2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.No2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.Gas", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.Gas"].DataType = 8; // string
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH0.Worker", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH0.Worker"].DataType = 8; // string

            // CH1 repeats the CH0 block with only the channel segment of each name changed, so
            // every channel exposes the same names and types.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.AnLowLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.AnLowLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.AnUpLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.AnUpLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.AnSlope", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.AnSlope"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.AnOffset", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.AnOffset"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.Last1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.Last1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.No1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.No1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.Last2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.Last2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.No2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.No2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.Gas", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.Gas"].DataType = 8; // string
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH1.Worker", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH1.Worker"].DataType = 8; // string

            // CH2 follows the same ten-tag pattern as CH0 and CH1.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.AnLowLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.AnLowLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.AnUpLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.AnUpLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.AnSlope", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.AnSlope"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.AnOffset", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.AnOffset"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.Last1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.Last1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.No1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.No1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.Last2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.Last2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.No2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.No2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.Gas", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.Gas"].DataType = 8; // string
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH2.Worker", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH2.Worker"].DataType = 8; // string

            // CH3 is the last channel block. No channel beyond CH3 is created, so the tag set is
            // sized for exactly four channels.
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.AnLowLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.AnLowLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.AnUpLimit", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.AnUpLimit"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.AnSlope", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.AnSlope"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.AnOffset", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.AnOffset"].DataType = 4; // single
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.Last1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.Last1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.No1Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.No1Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.Last2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.Last2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.No2Pt", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.No2Pt"].DataType = 3; // long
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.Gas", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.Gas"].DataType = 8; // string
            slikTags.Add("BlueVary." + stSensorName + ".Sensordata.CH3.Worker", (int)READ_ONLY, 0, 0xC0, System.DateTime.Now,
                DefaultValues.Add_AccessPaths);
            // CH3.Worker is the last tag created. The Update call that follows runs once, after
            // all 64 tags exist. Control.Update makes opcServer paint any invalidated area
            // immediately instead of waiting for the next paint message.
            slikTags["BlueVary." + stSensorName + ".Sensordata.CH3.Worker"].DataType = 8; // string

            ((Control)opcServer).Update();
        }

        /// <summary>
        /// Removes a sensor's tags by rebuilding each full name from stSensorName. It must receive
        /// the same string that AddBlueVarySensorToOPC read from Sensordata.Controller.stName; tags
        /// created under any other name stay in slikTags. Nothing here depends on a BlueVary
        /// object, so it can be called with just the name. After all removals it calls Update on
        /// opcServer cast to Control, the same closing step as the add method, so the control
        /// repaints once per sensor.
        /// </summary>
        private void RemoveBlueVarySensorFromOPC(string stSensorName)
        {
            // Removal follows the add method's grouping: the nine ".Values" tags first, then the
            // device fields and flags, then the four channel blocks.
            slikTags.Remove("BlueVary." + stSensorName + ".Values.CH0");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.CH1");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.CH2");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.CH3");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.State");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.AbsHumidity");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.RelHumidity");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.Pressure");
            slikTags.Remove("BlueVary." + stSensorName + ".Values.Temperature");

            // Within ".Sensordata" the order differs from the add method, with Baudrate232 first.
            // Each Remove names its tag directly, so these lines do not have to match the add
            // order.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.Baudrate232");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.State");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.SensorID");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.OperationHours");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.LastFactoryVisit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.SensorName");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.BaudrateModbus");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.ParityModbus");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.ModbusAddress");
            // The two WRITE_ONLY flags are removed together with the device fields, before any
            // per-channel tag.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.Reset");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.Do1PtCal");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.Do2PtCal");
            // Each channel's removals cover its READ_WRITE 2PtCalValue tag and the ten read-only
            // channel fields, listed in the same order as in AddBlueVarySensorToOPC.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.2PtCalValue");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.AnLowLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.AnUpLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.AnSlope");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.AnOffset");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.Last1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.No1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.Last2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.No2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.Gas");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH0.Worker");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.Do2PtCal");
            // Same per-channel removal for CH1.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.2PtCalValue");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.AnLowLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.AnUpLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.AnSlope");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.AnOffset");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.Last1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.No1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.Last2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.No2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.Gas");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH1.Worker");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.Do2PtCal");
            // Same per-channel removal for CH2.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.2PtCalValue");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.AnLowLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.AnUpLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.AnSlope");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.AnOffset");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.Last1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.No1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.Last2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.No2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.Gas");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH2.Worker");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.Do2PtCal");
            // Same per-channel removal for CH3.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.2PtCalValue");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.AnLowLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.AnUpLimit");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.AnSlope");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.AnOffset");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.Last1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.No1Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.Last2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.No2Pt");
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.Gas");
            // CH3.Worker is the last name removed. The Update call after it runs once the whole
            // list has been processed, not after each tag.
            slikTags.Remove("BlueVary." + stSensorName + ".Sensordata.CH3.Worker");

            ((Control)opcServer).Update();
        }
    }
}
