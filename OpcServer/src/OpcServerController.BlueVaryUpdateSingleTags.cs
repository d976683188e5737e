/*
 * Publishes sensor device data to an OPC server through the SLIKDA interop library.
 * UpdateOPCBlueVary writes one snapshot of a four-channel device into 61 tags that already exist.
 * AddSingleSensorToOPC and RemoveSingleSensorFromOPC create and delete the 25-tag tree for one
 * single sensor. Tag names are dotted paths built from a fixed root, the device name and a fixed
 * suffix, and these strings are the only link between the methods here and any code that later
 * writes to or reads these tags. The single-sensor pair works on the form's shared slikTags
 * collection and opcServer object, and each ends with one opcServer.Update call. A sensor must be
 * added before anything writes to its tags, and removed under the same name it was added with.
 */
using System;
using System.Windows.Forms;
using NDI.SLIKDA.Interop;
using System.Net.NetworkInformation;
using System.IO.Compression;
using System.Runtime.Remoting.Channels;
using VeldaDor;

namespace OpcServer
{
    public partial class OpcServerController : System.Windows.Forms.Form
    {
        #region OPC Methods             
        /// <summary>
        /// Writes one snapshot of a four-channel device to its OPC tags. Every tag name starts with
        /// "BlueVary." plus the controller name, so a controller named "K1" writes to
        /// "BlueVary.K1.Values.CH0" and so on. The tags must already exist under exactly these
        /// names; this method only writes values and creates none.
        /// </summary>
        private void UpdateOPCBlueVary(VeldaDor.BlueVary Sensordata)
        {
            // The controller name is the only part of the tag path that changes between devices.
            // Two controllers with the same name would write to the same tags and overwrite each
            // other's values.
            string stController = Sensordata.Controller.stName;

            // The licence flag selects between real data with good quality and placeholders with
            // bad quality. Both branches write the same set of tag names, so a client sees every
            // tag change quality together. Any tag added to one branch must also be added to the
            // other, or that tag keeps its last value when the flag changes.
            if (globalVariables.gKeyState.bOPC)
            {
                // Float readings and calibration values go through CheckValidValue before
                // publishing. Integer and string fields further down are written as they are. Each
                // call reads DateTime.Now again, so the timestamps within one update can differ
                // slightly. All are local time.
                OPC_Helper("BlueVary." + stController + ".Values.CH0", CheckValidValue(Sensordata.Sensors[0].flSignalResult), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Sensors is indexed directly from 0 to 3 with no length check, so it must hold at
                // least four entries. A shorter collection throws at the first missing index.
                // Every tag after the failing call then keeps the value it had before this update,
                // while the tags written before it already show the new snapshot.
                OPC_Helper("BlueVary." + stController + ".Values.CH1", CheckValidValue(Sensordata.Sensors[1].flSignalResult), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // OR-ing the two quality flags follows the OPC DA layout, where the lowest bits
                // carry the limit status. OPC_LIMIT_NOT marks the value as not clamped, so the
                // combined flag is the plain good quality code. It is cast to short before it is
                // passed on, the same way as in every other call here.
                OPC_Helper("BlueVary." + stController + ".Values.CH2", CheckValidValue(Sensordata.Sensors[2].flSignalResult), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Exactly four reading channels are published, one call per index. Nothing loops
                // over Sensors, so any entry beyond index 3 is never written to a tag, and a fifth
                // channel would need its own line here and its own placeholder line in the else
                // branch.
                OPC_Helper("BlueVary." + stController + ".Values.CH3", CheckValidValue(Sensordata.Sensors[3].flSignalResult), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // The environmental values come from the controller, not from a channel, so each
                // appears once per device rather than once per channel.
                OPC_Helper("BlueVary." + stController + ".Values.AbsHumidity", CheckValidValue(Sensordata.Controller.flHumidityAbs), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Each of these reads a field of Sensordata.Controller. That object was already
                // dereferenced for stName at the top of the method, so a null Controller throws
                // there, before any tag is written.
                OPC_Helper("BlueVary." + stController + ".Values.RelHumidity", CheckValidValue(Sensordata.Controller.flHumidityRel), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Pressure and Temperature share the Values folder with the channel readings. A
                // client browsing BlueVary.<name>.Values therefore sees eight items: four channel
                // readings and four controller readings.
                OPC_Helper("BlueVary." + stController + ".Values.Pressure", CheckValidValue(Sensordata.Controller.flPressure), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Temperature is the last float of the Values folder. Like the three before it, it
                // goes through CheckValidValue, so whatever that method does with a suspect float
                // applies to the controller readings as it does to the channel readings.
                OPC_Helper("BlueVary." + stController + ".Values.Temperature", CheckValidValue(Sensordata.Controller.flTemperature), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);

                // Communication and identity settings are written as raw controller fields with no
                // validity check, unlike the float values above.
                OPC_Helper("BlueVary." + stController + ".Sensordata.Baudrate232", Sensordata.Controller.iBaudrate232, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // The tag is named BaudrateModbus but takes iBaudrate485. Tag names and field
                // names differ throughout this block, so trace a value by its tag name first, then
                // follow the field passed in the same call.
                OPC_Helper("BlueVary." + stController + ".Sensordata.BaudrateModbus", Sensordata.Controller.iBaudrate485, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // ParityModbus takes iParity485 as an integer code. The number is passed through
                // without any mapping to a text form, so clients receive the same value the
                // controller object holds.
                OPC_Helper("BlueVary." + stController + ".Sensordata.ParityModbus", Sensordata.Controller.iParity485, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // ModbusAddress takes iModbusID, again with a different name on each side of the
                // mapping.
                OPC_Helper("BlueVary." + stController + ".Sensordata.ModbusAddress", Sensordata.Controller.iModbusID, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);            
                // State is passed as the controller's own field type. The OPC tag type must accept
                // it, or the write fails inside OPC_Helper.
                OPC_Helper("BlueVary." + stController + ".Sensordata.State", Sensordata.Controller.State, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // SensorID carries Controller.iID, a separate value from the stName used in the
                // tag path. A change of iID only changes this tag's value, while a change of
                // stName sends every write of this method to a different set of tag names.
                OPC_Helper("BlueVary." + stController + ".Sensordata.SensorID", Sensordata.Controller.iID, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // OperationHours is an integer field and is published as it stands, with no
                // conversion to a time type.
                OPC_Helper("BlueVary." + stController + ".Sensordata.OperationHours", Sensordata.Controller.iOperationHours, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // LastFactoryVisit also stays an integer; this method does no conversion of it to
                // a date.
                OPC_Helper("BlueVary." + stController + ".Sensordata.LastFactoryVisit", Sensordata.Controller.iLastFactoryVisit, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // SensorName is fed from stSensorName, a different field from the stName that
                // builds the tag path, so the two can hold different text on the same device.
                OPC_Helper("BlueVary." + stController + ".Sensordata.SensorName", Sensordata.Controller.stSensorName, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);

                // The same eleven tags repeat for CH0 to CH3, differing only in the channel number
                // in the name and the Sensors index. Keep the tag suffix and the index in step
                // when editing one block.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.2PtCalValue", CheckValidValue(Sensordata.Sensors[0].fl2PointCalibValue), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);            
                // AnLowLimit and AnUpLimit are published independently. Nothing here compares
                // them, so the pair reaches clients exactly as the two fields hold it, after
                // CheckValidValue.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnLowLimit", CheckValidValue(Sensordata.Sensors[0].flAnalogLowerLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // AnUpLimit reads flAnalogUpperLimit of the same channel. An edit to one of the
                // pair has to be repeated for its partner and in all four channel blocks, and in
                // the matching placeholder lines of the else branch.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnUpLimit", CheckValidValue(Sensordata.Sensors[0].flAnalogUpperLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // AnSlope and AnOffset are passed on unchanged apart from CheckValidValue; no
                // scaling is applied to them here.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnSlope", CheckValidValue(Sensordata.Sensors[0].flAnalogSlope), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // AnOffset closes the float part of the block; the remaining six tags of this
                // channel carry integers and strings.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnOffset", CheckValidValue(Sensordata.Sensors[0].flAnalogOffset), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Calibration dates and counters are integers and skip CheckValidValue. Only the
                // float fields are filtered.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Last1Pt", Sensordata.Sensors[0].iLast1PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // No1Pt is fed from i1PtCalibCounter and Last1Pt from iLast1PtCalib. The tag
                // suffixes and the field names use different word orders, so match them by their
                // 1Pt and 2Pt parts.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.No1Pt", Sensordata.Sensors[0].i1PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Last2Pt and No2Pt repeat the 1Pt pair for the two-point fields, with the same
                // mapping from tag suffix to field.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Last2Pt", Sensordata.Sensors[0].iLast2PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.No2Pt", Sensordata.Sensors[0].i2PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Gas and Worker are strings, so their tags carry text in this branch.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Gas", Sensordata.Sensors[0].stGas, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // Worker is the last of the eleven tags for CH0, and the CH1 block below starts
                // again with 2PtCalValue.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Worker", Sensordata.Sensors[0].stWorker, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);

                // CH1 repeats the CH0 block with Sensors[1]. All four channel blocks are written
                // in full on every update, even when only one reading has changed, so each
                // licensed call makes 44 channel-block writes.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.2PtCalValue", CheckValidValue(Sensordata.Sensors[1].fl2PointCalibValue), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnLowLimit", CheckValidValue(Sensordata.Sensors[1].flAnalogLowerLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnUpLimit", CheckValidValue(Sensordata.Sensors[1].flAnalogUpperLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnSlope", CheckValidValue(Sensordata.Sensors[1].flAnalogSlope), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnOffset", CheckValidValue(Sensordata.Sensors[1].flAnalogOffset), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // The integer and string tags of CH1 take their fields from Sensors[1] exactly as
                // CH0 does from Sensors[0].
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Last1Pt", Sensordata.Sensors[1].iLast1PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.No1Pt", Sensordata.Sensors[1].i1PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Last2Pt", Sensordata.Sensors[1].iLast2PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.No2Pt", Sensordata.Sensors[1].i2PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Gas", Sensordata.Sensors[1].stGas, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Worker", Sensordata.Sensors[1].stWorker, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);

                // CH2 uses Sensors[2]. With the blocks above, the licensed branch makes 61
                // OPC_Helper calls per update: 4 channel readings, 4 controller readings, 9
                // settings and 4 × 11 channel tags.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.2PtCalValue", CheckValidValue(Sensordata.Sensors[2].fl2PointCalibValue), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnLowLimit", CheckValidValue(Sensordata.Sensors[2].flAnalogLowerLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnUpLimit", CheckValidValue(Sensordata.Sensors[2].flAnalogUpperLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnSlope", CheckValidValue(Sensordata.Sensors[2].flAnalogSlope), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnOffset", CheckValidValue(Sensordata.Sensors[2].flAnalogOffset), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // As in the other blocks, the calibration dates and counters of CH2 go out as
                // integers straight from Sensors[2].
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Last1Pt", Sensordata.Sensors[2].iLast1PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.No1Pt", Sensordata.Sensors[2].i1PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Last2Pt", Sensordata.Sensors[2].iLast2PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.No2Pt", Sensordata.Sensors[2].i2PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Gas", Sensordata.Sensors[2].stGas, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Worker", Sensordata.Sensors[2].stWorker, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);

                // CH3 uses Sensors[3]. The Values.CH3 write near the top already read this index,
                // so a short Sensors collection fails before this block is reached.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.2PtCalValue", CheckValidValue(Sensordata.Sensors[3].fl2PointCalibValue), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnLowLimit", CheckValidValue(Sensordata.Sensors[3].flAnalogLowerLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnUpLimit", CheckValidValue(Sensordata.Sensors[3].flAnalogUpperLimit), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnSlope", CheckValidValue(Sensordata.Sensors[3].flAnalogSlope), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnOffset", CheckValidValue(Sensordata.Sensors[3].flAnalogOffset), (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // The integer tags of CH3 take their fields from Sensors[3], the same as in the
                // other three blocks.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Last1Pt", Sensordata.Sensors[3].iLast1PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.No1Pt", Sensordata.Sensors[3].i1PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Last2Pt", Sensordata.Sensors[3].iLast2PtCalib, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.No2Pt", Sensordata.Sensors[3].i2PtCalibCounter, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Gas", Sensordata.Sensors[3].stGas, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
                // This is the last write of the licensed branch. Unlike the two single-sensor
                // methods below, this method never calls opcServer.Update after its writes.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Worker", Sensordata.Sensors[3].stWorker, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now);
            }
            else
            {
                // Without a licence every tag gets -1 with plain bad quality and no limit bits.
                // Clients should act on the quality, not on the value, because -1 could also be a
                // real reading.
                OPC_Helper("BlueVary." + stController + ".Values.CH0", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The unlicensed branch reads nothing from Sensordata apart from the controller
                // name fetched above. It therefore runs even when Sensors holds fewer than four
                // entries, or when its entries are null.
                OPC_Helper("BlueVary." + stController + ".Values.CH1", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // Each channel reading gets the same int -1, so the four values carry no
                // difference between channels.
                OPC_Helper("BlueVary." + stController + ".Values.CH2", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Values.CH3", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // The string tags such as Gas, Worker and SensorName also receive the number -1
                // here, so the value type of those tags differs between the two branches.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.2PtCalValue", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The -1 is an int literal for every tag. Float tags such as 2PtCalValue therefore
                // receive an integer in this branch, while the licensed branch passes the result
                // of CheckValidValue.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnLowLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnUpLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnSlope", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.AnOffset", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The calibration dates and counters get the same placeholder, which has the
                // integer type that their licensed values also have.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Last1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.No1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Last2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.No2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Gas", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH0.Worker", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // The CH1 to CH3 placeholder blocks keep CH0's eleven suffixes in the same order,
                // so they can be checked block by block against the licensed branch.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.2PtCalValue", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnLowLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnUpLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnSlope", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.AnOffset", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The integer placeholders of CH1 follow the same order as in the licensed CH1
                // block.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Last1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.No1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Last2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.No2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Gas", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH1.Worker", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // CH2 placeholders: the same eleven names with the channel digit changed, and
                // still no read from Sensors.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.2PtCalValue", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnLowLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnUpLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnSlope", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.AnOffset", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // As in the other channels, the date and counter tags of CH2 get the placeholder
                // -1.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Last1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.No1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Last2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.No2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Gas", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH2.Worker", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // CH3 placeholders complete the 44 channel-block tags, matching the 44 written in
                // the licensed branch.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.2PtCalValue", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnLowLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnUpLimit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnSlope", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.AnOffset", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The integer placeholders of CH3 mirror the licensed CH3 block line for line.
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Last1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.No1Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Last2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.No2Pt", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Gas", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.CH3.Worker", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // The order of writes here differs from the licensed branch. Order does not matter
                // because every call names its tag explicitly.
                OPC_Helper("BlueVary." + stController + ".Values.AbsHumidity", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // The quality here is OPC_QUALITY_BAD on its own, with no limit flag OR-ed in as
                // the licensed branch does, but it is cast to short the same way.
                OPC_Helper("BlueVary." + stController + ".Values.RelHumidity", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // Pressure and Temperature get the same -1 as the humidity tags, whatever their
                // licensed values would have been.
                OPC_Helper("BlueVary." + stController + ".Values.Pressure", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Values.Temperature", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

                // These placeholders cover the same settings tags as the licensed branch, so none
                // keeps a stale good value after the licence state changes.
                OPC_Helper("BlueVary." + stController + ".Sensordata.Baudrate232", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // BaudrateModbus and the settings tags after it take -1 as well, with the same tag
                // names as in the licensed branch.
                OPC_Helper("BlueVary." + stController + ".Sensordata.BaudrateModbus", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.ParityModbus", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.ModbusAddress", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // State receives the int -1 here, while the licensed branch passes
                // Controller.State in that field's own type, so the value type of this tag can
                // change with the licence flag.
                OPC_Helper("BlueVary." + stController + ".Sensordata.State", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.SensorID", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.OperationHours", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                OPC_Helper("BlueVary." + stController + ".Sensordata.LastFactoryVisit", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);
                // SensorName is the last placeholder. The unlicensed branch also makes 61 calls,
                // one for each name the licensed branch writes.
                OPC_Helper("BlueVary." + stController + ".Sensordata.SensorName", -1, (short)NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_BAD, DateTime.Now);

            }
        }

        /// <summary>
        /// Creates the full tag set for one single sensor under "Singlesensor." plus its name. For
        /// example, a sensor named "S1" gets "Singlesensor.S1.Value". RemoveSingleSensorFromOPC
        /// deletes the same 25 names, so the two lists must stay identical.
        /// </summary>
        private void AddSingleSensorToOPC(VeldaDor.SingleSensor Sensordata)
        {
            // The first permission set lets clients read and write. It is used for settings a
            // client may change: BufferSize, PressureOffset and 2PtCalValue.
            NDI.SLIKDA.Interop.AccessPermissionsEnum readWrite = NDI.SLIKDA.Interop.AccessPermissionsEnum.OPC_READABLE|NDI.SLIKDA.Interop.AccessPermissionsEnum.OPC_WRITEABLE;
            // The second set lets clients only read. It is used for measured values and device
            // information.
            NDI.SLIKDA.Interop.AccessPermissionsEnum readOnly = NDI.SLIKDA.Interop.AccessPermissionsEnum.OPC_READABLE;
            // The third set lets clients only write. It is used for command tags: Reset, Do1PtCal
            // and Do2PtCal.
            NDI.SLIKDA.Interop.AccessPermissionsEnum writeonly  = NDI.SLIKDA.Interop.AccessPermissionsEnum.OPC_WRITEABLE;

            // Only stName is read from Sensordata; filling these tags with real values is left to
            // other code. Nothing here checks whether tags with this name already exist, so each
            // sensor name must be added only once before it is removed.
            string stSensorName = Sensordata.stName; 
            // Each tag starts with the value 0 and good quality. Its data type is set only after
            // it is added, through the indexer, so the name in Add and in the indexer must match
            // exactly.
            slikTags.Add("Singlesensor." + stSensorName + ".Value", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // Float measurements are declared as VT_R4, which is a 4-byte float.
            slikTags["Singlesensor." + stSensorName + ".Value"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // Add takes the tag name, the permission set cast to int, the start value, the quality
            // as short, a timestamp and the library's default access-path value. The same pattern
            // repeats for all 25 tags, and only the name, the permission and the later DataType
            // change.
            slikTags.Add("Singlesensor." + stSensorName + ".Pressure", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // Pressure is VT_R4 as well, a single-precision float like Value.
            slikTags["Singlesensor." + stSensorName + ".Pressure"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // State is a top-level tag like Value and Pressure, not part of the Sensordata folder,
            // while on the four-channel devices State sits under Sensordata.
            slikTags.Add("Singlesensor." + stSensorName + ".State", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // VT_I4 is a 4-byte signed integer, so this tag holds a numeric state code.
            slikTags["Singlesensor." + stSensorName + ".State"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // StartTime is declared as a string, not as a date type.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.StartTime", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.StartTime"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BSTR;

            // Baudrate232 is the only baud-rate tag a single sensor gets; the Modbus baud rate,
            // parity and address tags of the four-channel devices have no counterpart here.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Baudrate232", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Baudrate232"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // BufferSize is the only integer tag that clients may also write.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.BufferSize", (int)readWrite, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // Declared VT_I4, so a client write to BufferSize arrives as a 4-byte integer.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.BufferSize"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;


            // Reset is a write-only boolean, so it acts as a command trigger. Clients cannot read
            // it back.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Reset", (int)writeonly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Reset"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BOOL;

            // SensorID, OperationHours and LastFactoryVisit are all read-only VT_I4 tags, the same
            // kind of values the four-channel devices publish under their Sensordata folder.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.SensorID", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.SensorID"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.OperationHours", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.OperationHours"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // LastFactoryVisit is an integer tag here too, not a date type.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.LastFactoryVisit", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.LastFactoryVisit"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // This SensorName tag is a VT_BSTR value and is separate from the stSensorName path
            // segment used in every name of this method.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.SensorName", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.SensorName"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BSTR;

            // PressureOffset can be both read and written, so a client can check the offset it has
            // set.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.PressureOffset", (int)readWrite, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // VT_R4 makes PressureOffset a 4-byte float, the same type as Pressure.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.PressureOffset"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // Do1PtCal has no matching value tag, while Do2PtCal is paired with the writable
            // 2PtCalValue.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Do1PtCal", (int)writeonly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // VT_BOOL is the COM boolean variant type, used for all three write-only command tags.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Do1PtCal"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BOOL;



            // This value is writable so it can be set before the 2-point calibration is triggered
            // through Do2PtCal.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.2PtCalValue", (int)readWrite, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // As for every tag here, the start value 0 is given before the type is set to VT_R4.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.2PtCalValue"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // Do2PtCal is added after 2PtCalValue, but both are published together by the single
            // Update call at the end.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Do2PtCal", (int)writeonly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Do2PtCal"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BOOL;


            // Analog limits, slope and offset are read-only here, although clients can change
            // other settings.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.AnLowLimit", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // These four are VT_R4 floats; the four-channel update passes the same kind of values
            // through CheckValidValue before writing them.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.AnLowLimit"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.AnUpLimit", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.AnUpLimit"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // AnSlope and AnOffset are read-only VT_R4 tags like the two limits.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.AnSlope", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.AnSlope"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.AnOffset", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.AnOffset"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_R4;

            // Calibration dates and counters are integers (VT_I4), the same as on the four-channel
            // devices.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Last1Pt", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            // Last1Pt is the first of four integer calibration tags for this sensor.
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Last1Pt"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // No1Pt is VT_I4 like Last1Pt.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.No1Pt", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.No1Pt"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Last2Pt", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Last2Pt"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // No2Pt completes the four integer calibration tags.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.No2Pt", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.No2Pt"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_I4;

            // Gas and Worker are VT_BSTR string tags, even though they start with the number 0
            // like every other tag here.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Gas", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Gas"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BSTR;

            // Worker is the 25th and last tag, the count RemoveSingleSensorFromOPC must match.
            slikTags.Add("Singlesensor." + stSensorName + ".Sensordata.Worker", (int)readOnly, 0, (short)(NDI.SLIKDA.Interop.QualityEnum.OPC_QUALITY_GOOD | NDI.SLIKDA.Interop.QualityEnum.OPC_LIMIT_NOT), DateTime.Now, NDI.SLIKDA.Interop.DefaultValues.Add_AccessPaths);
            slikTags["Singlesensor." + stSensorName + ".Sensordata.Worker"].DataType = (short)System.Runtime.InteropServices.VarEnum.VT_BSTR;


            // Publishes the new tags to connected clients in one step after all 25 have been added
            // and typed.
            opcServer.Update();
        }

        /// <summary>
        /// Removes the 25 tags that AddSingleSensorToOPC created for this name. The name must match
        /// the one used when adding, because tags are found by their full name.
        /// </summary>
        private void RemoveSingleSensorFromOPC(string stSensorName)
        {
            // Each Remove takes one full tag name. A name built from a different stSensorName, for
            // example after the sensor was renamed, leaves the old 25 tags in place.
            slikTags.Remove("Singlesensor." + stSensorName + ".Value");
            slikTags.Remove("Singlesensor." + stSensorName + ".Pressure");
            slikTags.Remove("Singlesensor." + stSensorName + ".State");
            // StartTime, Baudrate232 and BufferSize follow. A tag added in AddSingleSensorToOPC
            // but missing from this list would stay visible to clients after the sensor is gone.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.StartTime");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Baudrate232");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.BufferSize");
            // Reset is removed along with the value tags, so clients can no longer write to this
            // command.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Reset");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.SensorID");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.OperationHours");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.LastFactoryVisit");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.SensorName");
            // The list order differs from the add order. Removal is by name, so the order does not
            // matter.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.PressureOffset");                                   
            // Do1PtCal and Do2PtCal go with their value tags, so no command tag is left behind
            // without its sensor.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Do1PtCal");                                   
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Do2PtCal");                                   
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.2PtCalValue");                                   
            // The analog, calibration and text tags follow in the same order as in
            // AddSingleSensorToOPC, so the tails of the two lists compare line by line.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.AnLowLimit");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.AnUpLimit");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.AnSlope");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.AnOffset");
            // The four integer calibration tags, the same four names AddSingleSensorToOPC declared
            // as VT_I4.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Last1Pt");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.No1Pt");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Last2Pt");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.No2Pt");
            // Gas and Worker are the last two of the 25 names, matching the end of the add list.
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Gas");
            slikTags.Remove("Singlesensor." + stSensorName + ".Sensordata.Worker");

            // Publishes the removal so clients stop seeing the sensor's tags.
            opcServer.Update();
        }             

        #endregion
    }
}
