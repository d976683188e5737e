/*
 * Saves and loads the device configuration held in a Globalvars instance as an XML file. Saving
 * builds a ConfigFile snapshot from the Globalvars arrays, keeping only the entries that have a
 * name, and writes it with XmlSerializer. Loading reads the XML into a ConfigFile and then
 * rebuilds the objects in Globalvars from its lists, doing com lines first so that devices can be
 * tied to them. Any failure while opening or parsing the file is raised as
 * XmlDeserializationException, which Config.ReadExternalConfigFile turns into false. If loading
 * assigns a com line number to a device that had none, the file is written again at the same path.
 * SerialKey carries one dongle key entry through the XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VeldaDor.Extensions;

namespace VeldaDor
{
    /// <summary>
    /// Static entry points for callers that hold a Globalvars. Both take it by ref, but they only
    /// read it or fill its members and never replace the instance itself.
    /// </summary>
    public class Config
    {
        public Config()
        {
        }

        /// <summary>
        /// Builds a fresh snapshot from the current globals and overwrites the file at exePath. The
        /// XML text that Serialize also returns is dropped here, and I/O errors from opening or
        /// writing the file reach the caller.
        /// </summary>
        public static void saveConfig(string exePath, ref Globalvars v)
        {
            var configuration = new ConfigFile(v);
            configuration.Serialize(exePath);
        }

        /// <summary>
        /// Returns true when the file was read and Globalvars was filled. A missing, unreadable or
        /// malformed file gives false, because Deserialize wraps every failure of that step in
        /// XmlDeserializationException. Errors raised later while filling Globalvars, such as an
        /// index past the end of a device array, are not caught here.
        /// </summary>
        public static bool ReadExternalConfigFile(string exePathConfig, ref Globalvars v)
        {
            var configuration = new ConfigFile();
            try
            {
                return configuration.Deserialize(exePathConfig, v);
            }
            catch (XmlDeserializationException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// XmlSerializer only knows the declared base types of the lists. Each concrete config class
    /// that may sit in them, or in their members, is therefore registered here. Serializing an
    /// instance of a derived type missing from this list throws.
    /// </summary>
    [XmlInclude(typeof(InterfaceConfig))]
    [XmlInclude(typeof(ComLineConfig))]
    [XmlInclude(typeof(BlueInOneConfig))]
    [XmlInclude(typeof(SingleSensorConfig))]
    [XmlInclude(typeof(ForeignSensorConfig))]
    [XmlInclude(typeof(CustomModbusConfig))]
    [XmlInclude(typeof(SoftsensorConfig))]
    [XmlInclude(typeof(SoftsensorParameterConfig))]
    [XmlInclude(typeof(CounterConfig))]
    [XmlInclude(typeof(CounterboxConfig))]
    [XmlInclude(typeof(KryostatConfig))]
    [XmlInclude(typeof(TraceConfig))]
    [XmlInclude(typeof(TracefeedConfig))]
    [XmlInclude(typeof(TracesensorConfig))]
    [XmlInclude(typeof(StirrerConfig))]
    [XmlInclude(typeof(HamiltonConfig))]
    [XmlInclude(typeof(Reglo_iccConfig))]
    [XmlInclude(typeof(RegloheadConfig))]
    [XmlInclude(typeof(BlueVaryConfig))]
    [XmlInclude(typeof(ScaleConfig))]
    [XmlInclude(typeof(BlueVCountConfig))]
    [XmlInclude(typeof(SierraConfig))]
    public class ConfigFile
    {
        /// <summary>
        /// Set by InitializeComLine when it assigns a line number during loading, and checked at
        /// the end of Deserialize to decide whether to write the file back. Because it is private,
        /// it is not part of the XML.
        /// </summary>
        private bool configSaveNeeded;
        /// <summary>
        /// Serializer for the whole ConfigFile type, used for both writing and reading. As a
        /// private field it is not itself written to the XML.
        /// </summary>
        readonly XmlSerializer XmlSerializer = new XmlSerializer(typeof(ConfigFile));

        /// <summary>
        ///     COUNTERS
        /// </summary>
        public int NumberOfInterfaces { get; set; }
        /// <summary>
        /// Each counter equals the number of entries added to the matching list when the snapshot
        /// is built from Globalvars. Loading reads the counters back through CopyProperties, but it
        /// places devices by walking the lists, so the counters do not limit or size anything
        /// during load.
        /// </summary>
        public int NumberOfBlueInOnes { get; set; }
        public int NumberOfSingleSensors { get; set; }
        public int NumberOfForeignSensors { get; set; }
        public int NumberOfCustomModbus { get; set; }
        public int NumberOfSoftsensors { get; set; }
        public int NumberOfCounterboxes { get; set; }
        public int NumberOfKryos { get; set; }
        public int NumberOfTraces { get; set; }
        public int NumberOfStirrer { get; set; }
        public int NumberOfHamiltons { get; set; }
        public int NumberOfReglos { get; set; }
        public int NumberOfBlueVaries { get; set; }
        public int NumberOfScales { get; set; }
        public int NumberOfBlueVCounts { get; set; }
        public int NumberOfSierras { get; set; }

        /// <summary>
        ///     KEYS
        /// </summary>
        public List<SerialKey> SerialKeySet { get; set; } = new List<SerialKey>();

        /// <summary>
        ///     INTERFACES
        /// </summary>
        public List<SerializedConfig> InterfaceConfigurationList { get; set; }
            = new List<SerializedConfig>();
        /// <summary>
        /// Com lines are stored whole and sorted by line number, with no name filter, unlike the
        /// device lists.
        /// </summary>
        public List<SerializedConfig> ComLineConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> BlueInOneConfigurationList { get; set; }
            = new List<SerializedConfig>();
        public List<SerializedConfig> SingleSensorConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> ForeignSensorConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> CustomModbusConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> SoftsensorConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> CounterBoxConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> KryostatConfigList { get; set; }
          = new List<SerializedConfig>();
        public List<SerializedConfig> TraceConfigList { get; set; }
            = new List<SerializedConfig>();
        public List<SerializedConfig> StirrerConfigList { get; set; }
            = new List<SerializedConfig>();
        public List<SerializedConfig> HamiltonConfigList { get; set; }
          = new List<SerializedConfig>();

        public List<SerializedConfig> RegloConfigList { get; set; }
          = new List<SerializedConfig>();

        public List<SerializedConfig> BlueVaryConfigList { get; set; }
          = new List<SerializedConfig>();

        public List<SerializedConfig> ScaleConfigList { get; set; }
          = new List<SerializedConfig>();

        public List<SerializedConfig> BlueVCountConfigList { get; set; }
          = new List<SerializedConfig>();

        public List<SerializedConfig> SierraConfigList { get; set; }
          = new List<SerializedConfig>();

        /// <summary>
        /// Needed by XmlSerializer, which creates instances through it, and by the load path, which
        /// starts from empty lists.
        /// </summary>
        public ConfigFile()
        {
        }

        /// <summary>
        /// Takes a snapshot of Globalvars. Each Get method appends the named entries of one array
        /// to its list, so slots with an empty name are left out. For example, gSinglesensor
        /// holding the names "A", "" and "B" gives two entries and NumberOfSingleSensors = 2, and
        /// on the next load they land in slots 0 and 1.
        /// </summary>
        public ConfigFile(Globalvars v)
        {
            GetSerialKeySet(v.gKey);
            GetInterfaces(v.gComInterface);
            GetComLines(v.ComLines);
            GetBlueInONes(v.gBlueInOne);
            GetSingleSensors(v.gSinglesensor);
            GetForeignSensors(v.gFremdsensor);
            GetCustomModbus(v.gCustomModbus);
            GetSoftsensors(v.gSoftsensor);
            GetCounterboxes(v.gCounterbox);
            GetKryos(v.gKryo);
            GetTraces(v.gTrace);
            GetStirrer(v.gStirrer);
            GetHamiltons(v.gHamilton);
            GetReglos(v.gReglo);
            GetBlueVaries(v.gBlueVary);
            GetScales(v.gScale);
            GetBlueVCounts(v.gVCount);
            GetSierras(v.gSierra);
        }

        /// <summary>
        /// Returns the XML text of this instance without touching any file.
        /// </summary>
        public string Serialize()
        {
            using (TextWriter writer = new StringWriter())
            {
                XmlSerializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes the XML to filePath, replacing any existing file. It then returns the text of a
        /// second, separate serialization into memory rather than reading the file back.
        /// </summary>
        public string Serialize(string filePath)
        {
            using (var writer = new StreamWriter(filePath))
            {
                XmlSerializer.Serialize(writer, this);
                writer.Close();
                return Serialize();
            }
        }

        /// <summary>
        /// XmlSerializer always produces a new object, so CopyProperties copies the result into
        /// this instance. The lists are shared by reference with the parsed object rather than
        /// duplicated. Returns this.
        /// </summary>
        public ConfigFile Deserialize(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                var configFile = (ConfigFile)XmlSerializer.Deserialize(reader);

                reader.Close();

                CopyProperties(configFile, this);
            }

            return this;
        }

        /// <summary>
        /// Loads the file and rebuilds the objects in globalVars from the lists. Entries are placed
        /// by list position starting at slot 0 of each array, so each array in globalVars needs at
        /// least as many slots as the file has entries. Slots past the last entry keep whatever
        /// they held before. A list element of a different config type than the cast expects fails
        /// with InvalidCastException.
        /// </summary>
        public bool Deserialize(string configFilePath, Globalvars globalVars)
        {
            try
            {
                Deserialize(configFilePath);
            }
            catch
            {
                // Any exception from this step, including a missing file reported by the
                // StreamReader, is replaced by XmlDeserializationException. This is what lets
                // ReadExternalConfigFile report a bad file as false.
                throw new XmlDeserializationException();

            }

            //COUNTERS
            int count = 0;

            //KEYS
            foreach (var serialKey in SerialKeySet)
            {
                // Keys go in by list position; the KeyNumber stored in each entry is not used to
                // choose the slot.
                globalVars.gKey.Keys[count] = new Donglekeys(serialKey);
                count++;
            }

            //COMLINES--get this first so we can attach ports to them.
            globalVars.ComLines = new List<ComLine>();
            // Com lines are rebuilt before any device, because AddPortToComLines and
            // InitializeComLine below look up lines by port in globalVars.ComLines.
            foreach (var comLine in ComLineConfigList)
            {

                globalVars.ComLines.Add(new ComLine((ComLineConfig)comLine));
            }

            //INTERFACES
            count = 0;

            // Interfaces land in gComInterface by list position.
            foreach (var serializedInterface in InterfaceConfigurationList)
            {
                var com = new CommInterface((InterfaceConfig)serializedInterface);
                globalVars.gComInterface[count] = com;

                // Only when the file holds no com-line entries are lines derived from the
                // interfaces' ports, giving one line per distinct port.
                if (ComLineConfigList.Count == 0)
                {
                    AddPortToComLines(globalVars, com);
                }

                count++;
            }

            count = 0;

            // A second pass over the same interfaces fills gBACCom in order from slot 0 with the
            // ports of those whose type is BACCom. The index moves only on a match. For example,
            // the sequence other, BACCom, other, BACCom sets the ports of gBACCom[0] and
            // gBACCom[1].
            foreach (var serializedInterface in InterfaceConfigurationList)
            {
                if ((int)((InterfaceConfig)serializedInterface).InterfaceType == (int)InterfaceType.BACCom)
                {
                    globalVars.gBACCom[count++].stComPort = ((InterfaceConfig)serializedInterface).ComPort;
                }
            }


            //BLUEINONE
            count = 0;

            foreach (var serializedBlueInOne in BlueInOneConfigurationList)
            {
                globalVars.gBlueInOne[count] = new BlueInOne((BlueInOneConfig)serializedBlueInOne);
                // BlueInOne carries its port and line number in Preferences, so that object is the
                // one linked to a line.
                InitializeComLine(globalVars, globalVars.gBlueInOne[count].Preferences);
                count++;
            }

            //SINGLESENSORS
            count = 0;
            foreach (var serializedSingleSensor in SingleSensorConfigList)
            {
                globalVars.gSinglesensor[count] = new SingleSensor((SingleSensorConfig)serializedSingleSensor);
                InitializeComLine(globalVars, globalVars.gSinglesensor[count]);
                count++;
            }

            //FOREIGNSENSORS
            count = 0;
            foreach (var serializedForeignSensor in ForeignSensorConfigList)
            {
                var sensor = new Fremdsensor((ForeignSensorConfig)serializedForeignSensor);

                globalVars.gFremdsensor[count] = sensor;
                InitializeComLine(globalVars, sensor);
                count++;
            }

            //CUSTOMMODBUS
            count = 0;
            foreach (var serializedCustomModbus in CustomModbusConfigList)
            {
                globalVars.gCustomModbus[count] = new CustomModbus((CustomModbusConfig)serializedCustomModbus);
                InitializeComLine(globalVars, globalVars.gCustomModbus[count]);
                count++;
            }

            //SOFTSENSORS
            count = 0;
            // Softsensors, like traces below, are not passed to InitializeComLine, so no line
            // number is set for them here.
            foreach (var serializedSoftsensor in SoftsensorConfigList)
            {
                globalVars.gSoftsensor[count] = new Softsensor((SoftsensorConfig)serializedSoftsensor);
                count++;
            }

            //COUNTERBOXES
            count = 0;
            foreach (var serializedCounterBoxes in CounterBoxConfigList)
            {
                globalVars.gCounterbox[count] = new Counterbox((CounterboxConfig)serializedCounterBoxes);
                InitializeComLine(globalVars, globalVars.gCounterbox[count]);
                count++;
            }

            //KRYOSTATE
            count = 0;
            foreach (var serializedKryostatList in KryostatConfigList)
            {
                globalVars.gKryo[count] = new Kryostat((KryostatConfig)serializedKryostatList);
                InitializeComLine(globalVars, globalVars.gKryo[count]);
                count++;
            }

            //TRACE
            count = 0;
            foreach (var serializedTraceList in TraceConfigList)
            {
                globalVars.gTrace[count] = new Trace((TraceConfig)serializedTraceList);
                count++;
            }

            //STIRRER
            count = 0;

            foreach (var serializedStirrerList in StirrerConfigList)
            {
                globalVars.gStirrer[count] = new Stirrer((StirrerConfig)serializedStirrerList);
                InitializeComLine(globalVars, globalVars.gStirrer[count]);
                count++;
            }

            //HAMILTON
            count = 0;
            foreach (var serializedHamiltonList in HamiltonConfigList)
            {
                globalVars.gHamilton[count] = new Hamilton((HamiltonConfig)serializedHamiltonList);
                InitializeComLine(globalVars, globalVars.gHamilton[count]);
                count++;
            }

            //Reglo
            count = 0;
            foreach (var serializedRegloList in RegloConfigList)
            {
                globalVars.gReglo[count] = new Reglo_icc((Reglo_iccConfig)serializedRegloList);
                InitializeComLine(globalVars, globalVars.gReglo[count]);
                count++;
            }

            //BlueVary
            count = 0;
            foreach (var serializedBlueVaryList in BlueVaryConfigList)
            {
                globalVars.gBlueVary[count] = new BlueVary((BlueVaryConfig)serializedBlueVaryList);
                // For BlueVary the line is tied to the Controller object.
                InitializeComLine(globalVars, globalVars.gBlueVary[count].Controller);
                count++;
            }

            //Scale
            count = 0;
            foreach (var serializedScaleList in ScaleConfigList)
            {
                globalVars.gScale[count] = new Scale((ScaleConfig)serializedScaleList);
                InitializeComLine(globalVars, globalVars.gScale[count]);
                count++;
            }

            //BlueVCount
            count = 0;
            foreach (var serializedBlueVCountList in BlueVCountConfigList)
            {
                globalVars.gVCount[count] = new BlueVCount((BlueVCountConfig)serializedBlueVCountList);
                InitializeComLine(globalVars, globalVars.gVCount[count]);
                count++;
            }

            //Sierra
            count = 0;
            foreach (var serializedSierraList in SierraConfigList)
            {
                globalVars.gSierra[count] = new Sierra((SierraConfig)serializedSierraList);
                InitializeComLine(globalVars, globalVars.gSierra[count]);
                count++;
            }

            // True when at least one device above received a line number. The file is then written
            // again at the same path from this instance's lists.
            if (configSaveNeeded)
            {
                Serialize(configFilePath);
            }

            return true;
        }

        /// <summary>
        /// Makes sure a com line exists for the interface's port. A port already owned by a line is
        /// left alone, so interfaces sharing a port yield one line. Otherwise a new line from
        /// ComLine.GetNewComLine takes the port and interface type and is named from its number;
        /// for example, LineNumber 3 gives "Line3".
        /// </summary>
        private static void AddPortToComLines(Globalvars globalVars, CommInterface com)
        {

            string comPort = com.Config.stComPortName;
            if (!globalVars.ComLines.Any(p => p.ComPort == comPort))
            {
                var newComLine = ComLine.GetNewComLine(globalVars.ComLines);

                newComLine.ComPort = comPort;
                newComLine.InterfaceType = com.Config.iIntType;
                newComLine.Name = string.Format("Line{0}", newComLine.LineNumber);

                globalVars.ComLines.Add(newComLine);
                // Rebuilds the list sorted by LineNumber after the append, which replaces the list
                // object held in globalVars.ComLines.
                globalVars.ComLines = globalVars.ComLines.OrderBy(x => x.LineNumber).ToList();
            }
        }

        /// <summary>
        /// Ties a device to a com line only when it has none yet (ComLineNumber 0) and its port
        /// passes IsSerialPortName. The first line with the same port supplies the number, and if
        /// no line has that port the device keeps 0. Each assignment marks the file for rewriting
        /// at the end of Deserialize.
        /// </summary>
        private void InitializeComLine(Globalvars globalVars, IComLine deviceWithLine)
        {
            if (deviceWithLine.ComLineNumber == 0 && deviceWithLine.ComPort.IsSerialPortName())
            {
                if (globalVars.ComLines.Any(l => l.ComPort == deviceWithLine.ComPort))
                {
                    var comLine = globalVars.ComLines.FirstOrDefault(p => p.ComPort == deviceWithLine.ComPort);

                    if (comLine != null)
                    {
                        deviceWithLine.ComLineNumber = comLine.LineNumber;
                        this.configSaveNeeded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies every serialized property from the parsed object. A new serialized property must
        /// be added here as well, or it is lost on load.
        /// </summary>
        private static void CopyProperties(ConfigFile source, ConfigFile destination)
        {
            destination.NumberOfInterfaces = source.NumberOfInterfaces;
            destination.NumberOfBlueInOnes = source.NumberOfBlueInOnes;
            destination.NumberOfSingleSensors = source.NumberOfSingleSensors;
            destination.NumberOfForeignSensors = source.NumberOfForeignSensors;
            destination.NumberOfCustomModbus = source.NumberOfCustomModbus;
            destination.NumberOfSoftsensors = source.NumberOfSoftsensors;
            destination.NumberOfCounterboxes = source.NumberOfCounterboxes;
            destination.NumberOfKryos = source.NumberOfKryos;
            destination.NumberOfTraces = source.NumberOfTraces;
            destination.NumberOfStirrer = source.NumberOfStirrer;
            destination.NumberOfHamiltons = source.NumberOfHamiltons;
            destination.NumberOfReglos = source.NumberOfReglos;
            destination.NumberOfBlueVaries = source.NumberOfBlueVaries;
            destination.NumberOfScales = source.NumberOfScales;
            destination.NumberOfBlueVCounts = source.NumberOfBlueVCounts;
            destination.NumberOfSierras = source.NumberOfSierras;

            destination.SerialKeySet = source.SerialKeySet;
            destination.InterfaceConfigurationList = source.InterfaceConfigurationList;
            destination.ComLineConfigList = source.ComLineConfigList;
            destination.BlueInOneConfigurationList = source.BlueInOneConfigurationList;
            destination.SingleSensorConfigList = source.SingleSensorConfigList;
            destination.ForeignSensorConfigList = source.ForeignSensorConfigList;
            destination.CustomModbusConfigList = source.CustomModbusConfigList;
            destination.SoftsensorConfigList = source.SoftsensorConfigList;
            destination.CounterBoxConfigList = source.CounterBoxConfigList;
            destination.KryostatConfigList = source.KryostatConfigList;
            destination.TraceConfigList = source.TraceConfigList;
            destination.StirrerConfigList = source.StirrerConfigList;
            destination.HamiltonConfigList = source.HamiltonConfigList;
            destination.RegloConfigList = source.RegloConfigList;
            destination.BlueVaryConfigList = source.BlueVaryConfigList;
            destination.ScaleConfigList = source.ScaleConfigList;
            destination.BlueVCountConfigList = source.BlueVCountConfigList;
            destination.SierraConfigList = source.SierraConfigList;
        }

        /// <summary>
        /// Saves every key slot with its index as KeyNumber, without the name filter used for
        /// devices.
        /// </summary>
        private void GetSerialKeySet(Keyfield keyField)
        {
            int count = 0;
            foreach (var dongleKey in keyField.Keys)
            {
                SerialKeySet.Add(new SerialKey(count, dongleKey));
                count++;
            }
        }

        /// <summary>
        /// Interfaces are kept only when they have a port name; unlike the devices, no name is
        /// checked.
        /// </summary>
        private void GetInterfaces(CommInterface[] commInterfaceList)
        {
            foreach (CommInterface comInterface in commInterfaceList)
            {
                if (!string.IsNullOrEmpty(comInterface.Config.stComPortName))
                {
                    InterfaceConfigurationList.Add(comInterface.GetConfig());
                    NumberOfInterfaces++;
                }
            }
        }


        /// <summary>
        /// Sorting works on a new local list, so the order of globalVars.ComLines itself is not
        /// changed. The config list is replaced rather than appended to.
        /// </summary>
        private void GetComLines(List<ComLine> comLines)
        {
            comLines = comLines.OrderBy(x => x.LineNumber).ToList();
            ComLineConfigList = comLines.Select(x => x.GetConfig()).ToList();
        }

        /// <summary>
        /// Every device Get method from here on follows the same rule: entries with a null or empty
        /// name are skipped, and the counter counts only those saved. BlueInOne keeps its name in
        /// Preferences.
        /// </summary>
        private void GetBlueInONes(BlueInOne[] blueInOneList)
        {
            foreach (BlueInOne blueInOne in blueInOneList)
            {
                if (!string.IsNullOrEmpty(blueInOne.Preferences.stName))
                {
                    BlueInOneConfigurationList.Add(blueInOne.GetConfig());
                    NumberOfBlueInOnes++;
                }
            }
        }

        private void GetSingleSensors(SingleSensor[] singleSensorList)
        {
            foreach (SingleSensor singleSensor in singleSensorList)
            {
                if (!string.IsNullOrEmpty(singleSensor.stName))
                {
                    SingleSensorConfigList.Add(singleSensor.GetConfig());
                    NumberOfSingleSensors++;
                }
            }
        }

        private void GetForeignSensors(Fremdsensor[] foreignSensorList)
        {
            foreach (Fremdsensor foreignSensor in foreignSensorList)
            {
                if (!string.IsNullOrEmpty(foreignSensor.stName))
                {
                    ForeignSensorConfigList.Add(foreignSensor.GetConfig());
                    NumberOfForeignSensors++;
                }
            }
        }

        /// <summary>
        /// CustomModbus exposes its name as Name rather than stName, but the rule is the same.
        /// </summary>
        private void GetCustomModbus(CustomModbus[] customModbusList)
        {
            foreach (CustomModbus customModbus in customModbusList)
            {
                if (!string.IsNullOrEmpty(customModbus.Name))
                {
                    CustomModbusConfigList.Add(customModbus.GetConfig());
                    NumberOfCustomModbus++;
                }
            }
        }

        private void GetSoftsensors(Softsensor[] softsensorList)
        {
            foreach (Softsensor softsensor in softsensorList)
            {
                if (!string.IsNullOrEmpty(softsensor.stName))
                {
                    SoftsensorConfigList.Add(softsensor.GetConfig());
                    NumberOfSoftsensors++;
                }
            }
        }

        private void GetCounterboxes(Counterbox[] counterBoxList)
        {
            foreach (Counterbox counterbox in counterBoxList)
            {
                if (!string.IsNullOrEmpty(counterbox.stName))
                {
                    CounterBoxConfigList.Add(counterbox.GetConfig());
                    NumberOfCounterboxes++;
                }
            }
        }

        private void GetKryos(Kryostat[] kryoList)
        {
            foreach (Kryostat kryo in kryoList)
            {
                if (!string.IsNullOrEmpty(kryo.stName))
                {
                    KryostatConfigList.Add(kryo.GetConfig());
                    NumberOfKryos++;
                }
            }
        }

        private void GetTraces(Trace[] traceList)
        {
            foreach (Trace trace in traceList)
            {
                if (!string.IsNullOrEmpty(trace.stName))
                {
                    TraceConfigList.Add(trace.GetConfig());
                    NumberOfTraces++;
                }
            }
        }

        private void GetStirrer(Stirrer[] stirrerList)
        {
            foreach (Stirrer stirrer in stirrerList)
            {
                if (!string.IsNullOrEmpty(stirrer.stName))
                {
                    StirrerConfigList.Add(stirrer.GetConfig());
                    NumberOfStirrer++;
                }
            }
        }

        private void GetHamiltons(Hamilton[] hamiltonList)
        {
            foreach (Hamilton hamilton in hamiltonList)
            {
                if (!string.IsNullOrEmpty(hamilton.stName))
                {
                    HamiltonConfigList.Add(hamilton.GetConfig());
                    NumberOfHamiltons++;
                }
            }
        }

        private void GetReglos(Reglo_icc[] regloList)
        {
            foreach (Reglo_icc reglo in regloList)
            {
                if (!string.IsNullOrEmpty(reglo.stName))
                {
                    RegloConfigList.Add(reglo.GetConfig());
                    NumberOfReglos++;
                }
            }
        }

        /// <summary>
        /// The name that decides inclusion belongs to the Controller, the same object that is
        /// linked to a com line on load.
        /// </summary>
        private void GetBlueVaries(BlueVary[] blueVaryList)
        {
            foreach (BlueVary blueVary in blueVaryList)
            {
                if (!string.IsNullOrEmpty(blueVary.Controller.stName))
                {
                    BlueVaryConfigList.Add(blueVary.GetConfig());
                    NumberOfBlueVaries++;
                }
            }
        }

        private void GetScales(Scale[] scaleList)
        {
            foreach (Scale scale in scaleList)
            {
                if (!string.IsNullOrEmpty(scale.stName))
                {
                    ScaleConfigList.Add(scale.GetConfig());
                    NumberOfScales++;
                }
            }
        }

        private void GetBlueVCounts(BlueVCount[] blueVCountList)
        {
            foreach (BlueVCount blueVCount in blueVCountList)
            {
                if (!string.IsNullOrEmpty(blueVCount.stName))
                {
                    BlueVCountConfigList.Add(blueVCount.GetConfig());
                    NumberOfBlueVCounts++;
                }
            }
        }

        private void GetSierras(Sierra[] sierraList)
        {
            foreach (Sierra sierra in sierraList)
            {
                if (!string.IsNullOrEmpty(sierra.Name))
                {
                    SierraConfigList.Add(sierra.GetConfig());
                    NumberOfSierras++;
                }
            }
        }
    }

    /// <summary>
    /// One dongle key entry in the XML: its slot number and four 32-bit segments.
    /// </summary>
    [Serializable]
    public class SerialKey
    {
        public int KeyNumber { get; set; }
        public uint Segment0 { get; set; }
        public uint Segment1 { get; set; }
        public uint Segment2 { get; set; }
        public uint Segment3 { get; set; }

        /// <summary>
        /// Used by XmlSerializer, which then fills the public properties.
        /// </summary>
        public SerialKey()
        {


        }
        /// <summary>
        /// Copies the first four values of the dongle key, so that key's Keys must hold at least
        /// four values.
        /// </summary>
        public SerialKey(int keyNumber, Donglekeys dongleKey)
        {
            KeyNumber = keyNumber;
            Segment0 = dongleKey.Keys[0];
            Segment1 = dongleKey.Keys[1];
            Segment2 = dongleKey.Keys[2];
            Segment3 = dongleKey.Keys[3];
        }
    }
}
