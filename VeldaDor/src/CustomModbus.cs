/*
 * Models a Modbus device reached over TCP or serial RTU, with a list of channels that each read
 * one register and scale the result. Channels get the device's ModbusID and DataOrder through a
 * parent reference. Every path that builds or copies channels therefore has to finish by linking
 * them to their device: the config constructor, AddChannel, Clone and DeserializeFromJson. Copies
 * are made by a Newtonsoft JSON round trip through the extension class at the end. Static helpers
 * search an array of devices by name or for a slot whose name is empty.
 */
using System;
using System.Collections.Generic;
using VeldaDor.Interfaces;
using Newtonsoft.Json;
using WSMBS;
using WSMBT;

namespace VeldaDor
{
    public class CustomModbus : IDisposable, ISerializableConfig, IComLine
    {
        public string Name { get; set; }

        /// <summary>
        /// Each new instance gets a fresh value, but a JSON round trip overwrites it with the
        /// source's value, so a Clone keeps the same Guid.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();

        public string Fermenter { get; set; }

        public Sensortype SensorType { get; set; }

        public Fremdsensor.State Sensorstate { get; set; }

        public int RetryCounter { get; set; }

        public bool UpdateAllChannels { get; set; }

        public int UpdateDeactivationCounter { get; set; }

        public string ComPort { get; set; } //z.B. "COM1"

        public int ComLineNumber { get; set; }

        public ushort ModbusPort { get; set; }

        public string TcpAddress { get; set; } //z.B. 192.168.0.1

        public byte ModbusID { get; set; } //1

        public WSMBT.Result ModbusTCPState { get; set; }
        public WSMBS.Result ModbusRTUState { get; set; }

        public Fremdsensor.ForeignType InterfaceType { get; set; }

        public WSMBTControl TcpConnector { get; set; }

        public WSMBSControl RtuConnector { get; set; }

        public DataOrder DataOrder { get; set; }

        public List<CustomModbusChannel> Channel { get; set; }

        public CustomModbus()
        {
            Initialize();
        }

        public CustomModbus(CustomModbusConfig config)
        {
            ObjectExtensionMethods.CopyPropertiesFrom(this, config);
            // Channel is set to a new list here, replacing whatever the property copy left. It is
            // then filled with one runtime channel per channel config.
            this.Channel = new List<CustomModbusChannel>();
            foreach (CustomModbusChannelConfig channelConfig in config.Channel)
            {
                this.Channel.Add(new CustomModbusChannel(channelConfig));
            }
            // This must follow the loop, because channels built from config still point at their
            // own placeholder parent until they are linked here.
            SetChannelParent();
        }

       
        public void AddChannel(CustomModbusChannel channel)
        {
            // The channel that is passed in is added. Without one, a fresh channel named by
            // position is added, for example the third one gets "ChannelNo3".
            CustomModbusChannel newChannel = channel ?? new CustomModbusChannel()
            {
                Name = string.Format("ChannelNo{0}", (this.Channel.Count + 1))
            };
            // Linking before adding makes the channel's ModbusID and DataOrder read and write this
            // device's values, not those of the placeholder the channel was created with.
            newChannel.SetParent(this);

            this.Channel.Add(newChannel);
        }

        private void SetChannelParent()
        {
            foreach (CustomModbusChannel channel in this.Channel)
            {
                channel.SetParent(this);
            }
        }
        private void Initialize()
        {
            this.TcpConnector = null;
            this.RtuConnector = null;
            this.ModbusTCPState = WSMBT.Result.M301;
            this.ModbusRTUState = WSMBS.Result.M301;

            Name = string.Empty;
            SensorType = Sensortype.undefined;
            InterfaceType = Fremdsensor.ForeignType.None;
            DataOrder = DataOrder.none;
            this.Channel = new List<CustomModbusChannel>();
        }

        /// <summary>Gibt einen noch nicht initialisierten Platz im Array von Fremdsensoren aus.</summary>
        /// <param name="Sensordata">Array der Fremdsensoren</param>
        /// <param name="iNoOfSensors">Anzahl der Fremdsensoren</param>
        /// <returns></returns>
        public static int GetFreeCustomModbus(CustomModbus[] Sensordata, int iNoOfSensors)
        {
            int result = -1;
            for (int i = 0; i < iNoOfSensors; i++)
            {
                // A slot counts as free only when Name is exactly empty, so a null Name does not
                // match. The first free index is returned, or -1 if there is none among the first
                // iNoOfSensors entries.
                if (Sensordata[i].Name == "")
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>Sucht einen Fremdsensor anhand des Geräte-Name.</summary>
        /// <param name="Sensordata">Array der Fremdsensoren</param>
        /// <param name="iNoOfSensors">Anzahl der Fremdsensoren</param>
        /// <param name="name">Name des Geräts</param>
        /// <returns></returns>
        public static int SearchCustomModbus(CustomModbus[] Sensordata, int iNoOfSensors, string name)
        {
            int result = -1;
            for (int i = 0; i < iNoOfSensors; i++)
            {
                // Uses ordinal, case-sensitive string equality, and the first match wins.
                if (Sensordata[i].Name == name)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// Funktion zum Kopieren eines Objekts in ein anderes
        /// </summary>
        public static void Clone(CustomModbus Input, ref CustomModbus Output)
        {
            // Output is replaced by a new object from a JSON round trip. The caller's variable now
            // points at the copy, and the object Output held before is not changed.
            Output = Input.CloneViaJson();

            // The connectors are put back as the same instances, so Input and Output share them.
            // Dispose on either one disposes the connectors of both.
            Output.TcpConnector = Input.TcpConnector;
            Output.RtuConnector = Input.RtuConnector;
            // The private parent field is not serialized, so the copied channels hold placeholder
            // parents, and the channel-level ModbusID and DataOrder from the JSON went to those
            // placeholders. Relinking makes the channels follow Output's own values.
            Output.SetChannelParent();
        }

        /// <summary>
        /// Erstellt ein Objekt des Typs CustomModbus aus einem Json-String
        /// </summary>
        /// <param name="jsonSource">Quelle des Json-String</param>
        /// <returns></returns>
        public static CustomModbus DeserializeFromJson(string jsonSource)
        {
            CustomModbus customModbus = JsonConvert.DeserializeObject<CustomModbus>(jsonSource);
            // Deserialized channels also start with placeholder parents, so they are linked here
            // before the object is returned.
            customModbus.SetChannelParent();

            return customModbus;
        }

        #region EvteRex
        public SerializedConfig GetConfig()
        {
            return new CustomModbusConfig(this);
        }
        #endregion

        /// <summary>
        /// Scans all cNO_OF_CUSTOMSENSOREN entries without stopping. If names repeat, the last
        /// matching index is returned, whereas SearchCustomModbus returns the first.
        /// </summary>
        public static int SearchCustom(Globalvars gv, string name)
		{
			int result = -1;
			for (int i = 0; i < Globalvars.cNO_OF_CUSTOMSENSOREN; i++)
			{
				if (gv.gCustomModbus[i].Name == name)
				{
					result = i;
				}
			}
			return result;
		}

        #region IDisposeable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                // Connectors are disposed only on the explicit Dispose path. The null-conditional
                // calls skip a connector that was never set.
                if (disposing)
                {
                    TcpConnector?.Dispose();
                    RtuConnector?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion

    }

    public class CustomModbusChannel: IModbusSensor
    {
        public string Name { get; set; }

        /// <summary>
        /// Starts as a separate CustomModbus of its own, so ModbusID and DataOrder never meet a
        /// null parent before SetParent links the real device.
        /// </summary>
        private CustomModbus parent = new CustomModbus();

        public ushort ModbusRegister { get; set; }

        /// <summary>
        /// Not stored on the channel: reads and writes go straight to the parent. Setting it on one
        /// channel therefore changes it for every channel of that device.
        /// </summary>
        public byte ModbusID
        {
            get => this.parent.ModbusID;
            set => this.parent.ModbusID = value;
        }

        public DataOrder DataOrder
        {
            get => this.parent.DataOrder;
            set => this.parent.DataOrder = value;
        }

        public ModbusFunction ModbusFunction { get; set; }

        public Fremdsensor.Datatype DataType { get; set; }

        public Fremdsensor.Outtype OutputType { get; set; }

        public Fremdsensor.State Sensorstate { get; set; }

        public int Retrycounter { get; set; }

        public WSMBS.Result ModbusRTUState { get; set; }

        /// <summary>
        /// Share color of channel in user interface
        /// </summary>
        public string ColorValue { get; set; }

        /// <summary>
        /// Showed in the parameter table (1..8)
        /// </summary>
        public int DisplayCounter { get; set; }

        //Outputs and sources

        public string OutSource { get; set; }

        public float OutValue { get; set; }

        public string OutString { get; set; }


        public float ModbusResultValue { get; set; }

        public double ResultFactor { get; set; } = 1;

        public double ResultOffset { get; set; }
        /// <summary>
        /// Computed on every read from the raw register value; for example, 12.5 with factor 2 and
        /// offset 1 gives 12.5 * 2 + 1 = 26. A channel made with the empty constructor has factor 1
        /// and offset 0, so it passes the raw value through.
        /// </summary>
        public float ResultValue => (float)(this.ModbusResultValue * this.ResultFactor + this.ResultOffset);

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public string Unit { get; set; }


        public ItemFunction ItemFunction { get; set; }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public CustomModbusChannel()
        {
            this.Initialize();
        }

        /// <summary>
        /// Constructor. Creates object by configuration
        /// </summary>
        /// <param name="config">Original object</param>
        public CustomModbusChannel(CustomModbusChannelConfig config)
        {
            // Initialize is not called here, so anything CopyPropertiesFrom leaves unset keeps its
            // initializer or its type default.
            ObjectExtensionMethods.CopyPropertiesFrom(this, config);
        }

        private void Initialize()
        {
            Name = string.Empty;
            Retrycounter = 0;
            ModbusRegister = 0;
            ModbusFunction = ModbusFunction.ReadHolding;
            MinValue = 0;
            MaxValue = 0;
            Unit = string.Empty;
            DataType = Fremdsensor.Datatype.None;
            OutputType = Fremdsensor.Outtype.undefined;
            OutValue = 0;
            OutSource = string.Empty;
            ItemFunction = ItemFunction.Value;
            ColorValue = "#FF0000FF";
        }


        /// <summary>
        /// Funktion zum Kopieren eines Objekts in ein anderes
        /// </summary>
        public static void Clone(CustomModbusChannel Input, ref CustomModbusChannel Output)
        {
            // A channel copied this way keeps a placeholder parent until SetParent is called,
            // because the parent field is not part of the JSON.
            Output = Input.CloneViaJson();
        }

        /// <summary>
        /// Necessary to get the parent object of this channel
        /// </summary>
        internal void SetParent(CustomModbus customModbus)
        {
            this.parent = customModbus;
        }

        /// <summary>
        /// Get the name of the parent object that holds this channel
        /// </summary>
        public string GetParentName()
        {
            // Before SetParent runs, this returns the placeholder's Name, which its Initialize set
            // to empty.
            return parent.Name;
        }
    }

    public static class SystemExtension
    {
        /// <summary>
        /// Makes a deep copy through Newtonsoft JSON. Only what the serializer writes survives,
        /// which by default is public members. Private fields come from the type's constructor and
        /// initializers.
        /// </summary>
        public static T CloneViaJson<T>(this T source)
        {
            var serialized = JsonConvert.SerializeObject(source);

            return JsonConvert.DeserializeObject<T>(serialized);
        }

        public static string SerializeToJson<T>(this T source)
        {
            return JsonConvert.SerializeObject(source);
        }

        /// <summary>
        /// The receiver is used only to infer T. It is not modified; a new object is returned.
        /// </summary>
        public static T DeserializeJson<T>(this T type,string jsonSource)
        {
            return JsonConvert.DeserializeObject<T>(jsonSource);
        }
    }
}
