#region Project using
using VeldaDor.Interfaces;
using VeldaDor.Sensors.ForeignSensor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using WSMBS;
using WSMBT;
#endregion

namespace VeldaDor
{
    /// <summary>
    /// Settings and last raw readings of one third-party sensor; instances live in fixed-size
    /// arrays where an empty stName marks a free slot.
    /// </summary>
    public class Fremdsensor : IDisposable, ISerializableConfig, IQuickAccess, IComLine
    {
        [DllImport("Kernel32", EntryPoint = "CloseHandle")]
        private static extern Boolean CloseHandle(IntPtr handle);

        #region TYPES
        
        public enum ForeignType
        {
            None = 0,
            Modbus,
            ModbusTCP,
            OPC,
            MFCS_DA
        }

        public enum Datatype
        {
            None = 0,
            Byte,
            Short,
            Float,
            Single,
            Hamilton,
            Double,
            Long
        }

        public enum Outtype
        {
            Fixed = 0,
            Sensor,
            SingleWrite,
            undefined,
            ChangeModbusId,
            channel,
            digital,
            pwm,
            Current
        }

        public enum Dataorder
        {
            none = 0,
            ABCD = 1,
            BADC = 2,
            CDAB = 3,
            DCBA = 4,
        }

        public enum MFCS_Type
        {
            BatchAge,
            Value,
            Setpoint
        }

        public enum State
        {
            OK,
            Timeout,
            License_Error,
            ConfigurationError,
            OperationalButNotActive,
            Unset
        }

        #region OPC types used for OPC 2.0

        /// <summary>
        /// Maps OPC canonical data type codes to display names; each array code is its scalar code
        /// with 0x2000 added, e.g. 0x2004 is a Float Array.
        /// </summary>
        public static Dictionary<int, string> CanonicalDatatypes { get; } = new Dictionary<int, string>
            {
                { (int)0x0B, "Boolean"         },
                { (int)0x200B, "Boolean Array" },
                { (int)0x11, "Byte"            },
                { (int)0x2011, "Byte Array"    },
                { (int)0x02, "Short"           },
                { (int)0x2002, "Short Array"   },
                { (int)0x12, "Word"            },
                { (int)0x2012, "Word Array"    },
                { (int)0x03, "Long"            },
                { (int)0x2003, "Long Array"    },
                { (int)0x13, "DWord"           },
                { (int)0x2013, "DWord Array"   },
                { (int)0x04, "Float"           },
                { (int)0x2004, "Float Array"   },
                { (int)0x05, "Double"          },
                { (int)0x2005, "Double Array"  },
                { (int)0x14, "LLong"           },
                { (int)0x2014, "LLong Array"   },
                { (int)0x15, "QWord"           },
                { (int)0x2015, "QWord Array"   },
                { (int)0x10, "Char"            },
                { (int)0x08, "String"          }
            };
        #endregion

        #endregion

        #region OPC HANDLE 

        /// <summary>
        /// Passed to CloseHandle on every dispose; this class never assigns it, so it stays
        /// IntPtr.Zero unless set elsewhere.
        /// </summary>
        private IntPtr handle;
        #endregion

        #region CLASSFUNCTIONS

        #region CTOR Destructor

        public Fremdsensor()
        {
            Initialize();
        }

        /// <summary>
        /// Copies every persisted setting from the config after Initialize; runtime fields such as
        /// results, retry counter and states keep their defaults.
        /// </summary>
        public Fremdsensor(ForeignSensorConfig foreignSensorConfig)
        {
            Initialize();

            //Basic
            this.Sensortyp = foreignSensorConfig.ForeignType;
            this.Datentyp = foreignSensorConfig.Datatype;
            this.DatentypID = foreignSensorConfig.DatatypeId;

            //OPC
            this.stServer = foreignSensorConfig.Server;
            this.stMachine = foreignSensorConfig.Machine;
            
            //MODBUS+MODBUSTCP
            this.iModbusAddress = foreignSensorConfig.ModbusAddress;
            this.iModbusRegister = foreignSensorConfig.ModbusRegister;
            this.iModbusRegisterID = foreignSensorConfig.ModbusRegisterId;
            
            //RAW 
            this.iPort = foreignSensorConfig.Port;
            
            //COMMON
            this.DataOrder = foreignSensorConfig.DataOrder;
            this.stTag = foreignSensorConfig.Tag;
            this.stID = foreignSensorConfig.Id;
            this.stTagID = foreignSensorConfig.TagId;
            this.stPort = foreignSensorConfig.ComPort;
            this.ComLineNumber = foreignSensorConfig.ComLineNumber;
            this.stName = foreignSensorConfig.Name;
            this.stFermenter = foreignSensorConfig.Fermenter;
            this.bWriteable = foreignSensorConfig.IsWritable;
            this.iIntervall = foreignSensorConfig.Interval;
            this.OutputType = foreignSensorConfig.OutputType;
            this.dfOutValue = foreignSensorConfig.OutValue;
            this.stOutSource = foreignSensorConfig.OutSource;
            this.bInputregister = foreignSensorConfig.UseInputRegister;
            this.Sensortype = foreignSensorConfig.Sensortype;
            this.stUnit = foreignSensorConfig.Unit;
            this.flMinimum = foreignSensorConfig.MinValue;
            this.flMaximum = foreignSensorConfig.MaxValue;
            this.stColValue = foreignSensorConfig.ColorValue;
        }

        /// <summary>
        /// Sets every field to its empty default; both constructors run this first so a config only
        /// overwrites the persisted fields.
        /// </summary>
        private void Initialize()
        {
            // Free                             CSGD            ModbusTCP           Modbus              RAW                    OPC                    
            
            // BASIC 
                // Pointer to the communication-threadt
                this.Connector = null;
                // At the beginning sensorguard did not find the sensor, it has not even tried to connect to it.
                this.iRetrycounter = 0;
                // ModbusRTUState that is not implemented yet.
                this.ModbusRTUState = (WSMBS.Result)301;
            
                // ModbusTCPState that is not implemented yet.
                this.ModbusTCPState = (WSMBT.Result)301;
                
                // Local name that can be different to the opc item ID or the machine tag.
                this.stName = string.Empty;
                
                // 0 - There is no sensor linked to this data structure.
                // 1 - Sensor is a modbus sensor.
                // 2 - Sensor is a modbus TCP sensor.
                // 3 - Sensor is an OPC sensor.
                // 4 - Sensor is a MFCS sensor.
                this.Sensortyp = Fremdsensor.ForeignType.None;
                
                // 0 - No data type linked to this sensor.
                // 1 - Byte
                // 2 - Short  16Bit
                // 3 - Float
                // 4 - Single
                // 5 - Hamilton
                // 6 - Double
                // 7 - Long 32Bit raw modbus
                this.Datentyp = Fremdsensor.Datatype.None;
                // DatentypID is kept separate from Datentyp so the ID register can be read with a
                // different type than the value.
                this.DatentypID = Fremdsensor.Datatype.None;

                this.Sensortype = VeldaDor.Sensortype.Ingas;
                // Unique ID of the sensor, that is defined in the machine tag. With that ID the sensor can be controlled in the controlapp.
                this.stID = string.Empty;

                //RAW-Modbus
                // Ouput from a lrf sensor. 
                this.byErg = 0;
                
                // Output from a short or long modbus sensor.
                this.iErg = 0;

                // Output from a float or double modbus sensor.
                this.dfErg = 0;

                //Raw modbus sensor 
                // A sensor is defined via an IP adress and port. Modbus (502).
                this.iPort = 0;
                this.iModbusAddress = 0;
                this.iModbusRegister = 0;
                this.iModbusRegisterID = 0;

                //Modbus-TCP sensor
                // There might be some problems since the modbus RTU connection is a master slave concept. 
                // ID also has to be the COM Port.  Channel number is the Modbus address, MachineTag is the modbus register (fixed to taste)
                
                //OPC sensor.
                // To connect to a OPC sensor the server name the machine has to be specified. Usually the "Kepware.KepserverEx.V6" is the selected server.
                this.stServer = string.Empty;
                
                // In the field of the machine name, the authorization group has to be specified for the KepServer. 
                this.stMachine = string.Empty;
                
                // The tag is used to select the "item" in the KepServer. The channel number is the group / channel that is selected in the KepServer.
                this.stTag = string.Empty;
                
                // In BioSTAGE 2 the ID "doubles" which means one tag (like TIC299) is assigned to two sensors TIC298 and TIC299.
                this.stTagID = string.Empty;
                
                // The machine tag includes the machine adress or COM port in case of an modbus sensor. RAW modbus is the only one not implemented yet.
                this.stPort = string.Empty;
                // OPC state starts at zero before any connection attempt.
                this.iOPCState = 0;

                // DateTime to verify is the sensor value is up to dateor not. (In OPC sensors items disapear sometimes when communication breaks down.
                this.Timestamp = DateTime.Now;

                // This is the size of the group or OPC-Item that is created.
                this.iSize = 0;            

                // States if the sensor is still alive or not (-101).
                this.Sensorstate = State.OK;
                // Sensors are read-only unless the configuration enables writing.
                this.bWriteable = false;
                
                // In OPC and RAW Modbus the byte order can be transformed so the data order might be different  CDAB.
                this.DataOrder = Fremdsensor.Dataorder.CDAB;
                
                // With the output ID and intervalls a sensor can be written as soon as data is available.
                this.OutputType = Fremdsensor.Outtype.Fixed;
                
                // Zero interval until the configuration supplies one.
                this.iIntervall = 0;

                // The raw output value is casted to float / short or long. That is the further output value.
                this.dfOutValue = 0;
                // Output stays inactive until something sets it; it is not persisted in the
                // config.
                this.bOutActive = false;

                // In the case a sensor does not answer a restart timer is set to 60 seconds so after that period the sensor can try to restart.
                this.iRestarttimer = 0;
                this.stOutSource = string.Empty;
                this.stFermenter = string.Empty;
                this.bInputregister = false;

                // For online display in the gasview bar.
                this.flMaximum = 0;
                this.flMinimum = 0;
                this.stUnit = string.Empty;
                // Default display colour as a hex string; the Hamilton class uses the same string
                // format.
                this.stColValue = "0xff00ff";
                this.MFCSType = MFCS_Type.Value;
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly Component component = new Component();

        /* used to track whether dispose has been called */
        private bool disposed;

        // The bulk of the clean-up code is implemented in Dispose(bool)
        private void Dispose(bool disposing)
        {
            // Guard so a second Dispose or the finalizer after Dispose does nothing and the handle
            // is not closed twice.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    component.Dispose();

                    // Dropping the strings leaves stName null, so name lookups and the free-slot
                    // check (== "") no longer match this instance.
                    stFermenter = null;
                    stID = null;
                    stMachine = null;
                    stName = null;   
                    stOutSource = null;
                    stPort = null;   
                    stServer = null;
                    stTag = null;
                    stTagID = null;
                    stUnit = null;
                    stColValue = null;
                }

                // Call the appropriate methods to clean up 
                // unmanaged resources here.
                // If disposing is false, 
                // only the following code is executed.
                CloseHandle(this.handle);
                // Cleared after closing so a later call cannot reuse a stale handle value.
                this.handle = IntPtr.Zero;

                // Note disposing has been done.
                disposed = true;
            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        // It is a good idea to have a destructor only for cleaning up unmanaged resources. 
        // See the following link for guidelines on implementing a destructor:
        // http://msdn.microsoft.com/en-us/library/66x4df8a.aspx        

        // Do not provide destructors in types derived from this class.
        ~Fremdsensor()
        {
            // The connector is disposed only on finalization, not in Dispose; after Clone it may
            // be shared by two instances.
            if(Connector != null)
                Connector.Dispose();

            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }


        #endregion CTOR Destructor

        /// <summary>
        /// Shallow copy into an existing Output; Connector is shared by reference, so disposing
        /// either copy's connector affects both. Output must not be null.
        /// </summary>
        public static void Clone(Fremdsensor Input, ref Fremdsensor Output)
        {
            // BASIC 
            // Pointer to the communication-thread
            Output.Connector = Input.Connector;
            // At the beginning sensorguard did not find the sensor, it has not even tried to connect to it.
            Output.iRetrycounter = Input.iRetrycounter;

            // ModbusTCPState that is not implemented yet.
            Output.ModbusTCPState = Input.ModbusTCPState;

            // ModbusRTUState that is not implemented yet.
            Output.ModbusRTUState = Input.ModbusRTUState;
            
            // Local name that can be different to the opc item ID or the machine tag.
            Output.stName = Input.stName;
            
            // 0 - There is no sensor linked to this data structure.
            // 1 - Sensor is a modbus sensor.
            // 2 - Sensor is a modbus TCP sensor.
            // 3 - Sensor is an OPC sensor.
            // 4 - Sensor is a MFCS sensor.
            Output.Sensortyp = Input.Sensortyp;
            
            // 0 - No data type linked to this sensor.
            // 1 - Byte
            // 2 - Short  16Bit
            // 3 - Float
            // 4 - Single
            // 5 - Hamilton
            // 6 - Double
            // 7 - Long 32Bit raw modbus
            Output.Datentyp = Input.Datentyp;
            Output.DatentypID = Input.DatentypID;
            
            // Unique ID of the sensor, that is defined in the machine tag. With that ID the sensor can be controlled in the controlapp.
            Output.stID = Input.stID;

            //RAW-Modbus
            // Ouput from a lrf sensor. 
            Output.byErg = Input.byErg;
            
            // Output from a short or long modbus sensor.
            Output.iErg = Input.iErg;

            // Output from a float or double modbus sensor.
            Output.dfErg = Input.dfErg;

            //Raw modbus sensor 
            // A sensor is defined via an IP adress and port. Modbus (502).
            Output.iModbusAddress = Input.iModbusAddress;
            Output.iModbusRegister = Input.iModbusRegister;
            Output.iModbusRegisterID = Input.iModbusRegisterID;

            //Modbus-TCP sensor
            // In the Modbus-TCp the address is not needed for communication.
            
            //OPC sensor.
            // To connect to a OPC sensor the server name the machine has to be specified. Usually the "Kepware.KepserverEx.V6" is the selected server.
            Output.stServer = Input.stServer;

            // In the field of the machine name, the authorization group has to be specified for the KepServer. 
            Output.stMachine = Input.stMachine;

            // The tag is used to select the "item" in the KepServer. The channel number is the group / channel that is selected in the KepServer.
            Output.stTag = Input.stTag;

            // In BioSTAGE 2 the ID "doubles" which means one tag (like TIC299) is assigned to two sensors TIC298 and TIC299.
            Output.stTagID = Input.stTagID;

            // The machine tag includes the machine adress or COM port in case of an modbus sensor.
            Output.stPort = Input.stPort;
            // ComLineNumber is not in the numbered comments above but must be copied so the copy
            // stays on the same line.
            Output.ComLineNumber = Input.ComLineNumber;

            Output.iOPCState = Input.iOPCState;

            // DateTime to verify is the sensor value is up to dateor not. (In OPC sensors items disapear sometimes when communication breaks down.
            Output.Timestamp = Input.Timestamp;

            // This is the size of the group or OPC-Item that is created.
            Output.iSize = Input.iSize;
            // Port is copied here even though the comment above talks about the Modbus-TCP
            // address.
            Output.iPort = Input.iPort;

            // States if the sensor is still alive or not (-101).
            Output.Sensorstate = Input.Sensorstate;
            
            // In OPC and RAW Modbus the byte order can be transformed so the data order might be different  CDAB.
            Output.DataOrder = Input.DataOrder;
            
            // With the output ID and intervalls a sensor can be written as soon as data is available.
            Output.bWriteable = Input.bWriteable;
            Output.OutputType = Input.OutputType;
            Output.iIntervall = Input.iIntervall;

            // The raw output value is casted to float / short or long. Which is further on output value.
            Output.dfOutValue = Input.dfOutValue;
            Output.bOutActive = Input.bOutActive;

            // In the case a sensor does not answer a restart timer is set to 60 seconds so after that period the sensor can try to restart.
            Output.iRestarttimer = Input.iRestarttimer;
            Output.stOutSource = Input.stOutSource;
            Output.stFermenter = Input.stFermenter;
            Output.bInputregister = Input.bInputregister;
            Output.Sensortype = Input.Sensortype;

            // For online display in the gasview bar.
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.stColValue = Input.stColValue;
            Output.MFCSType = Input.MFCSType;
        }

        /// <summary>
        /// Returns "unknown" for codes not in CanonicalDatatypes instead of throwing.
        /// </summary>
        public static string OPC_Datatypes(int iType)
        {

            try
            {
                return CanonicalDatatypes[iType];
            }
            catch (KeyNotFoundException)
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Picks the result field that matches Datentyp; None and any unhandled type give NaN and a
        /// log entry.
        /// </summary>
        public static double GetData(Fremdsensor Input)
        {
            double value;

            switch (Input.Datentyp)
            {
                case Datatype.Byte:
                {
                    value = Convert.ToDouble(Input.byErg);
                    break;
                }
                    
                case Datatype.Short:
                case Datatype.Long:
                    {
                        // Short and Long both read iErg, which SortData has already combined from
                        // registers.
                        value = Convert.ToDouble(Input.iErg);
                        break;
                    }

                case Datatype.Float:
                case Datatype.Single:
                case Datatype.Hamilton:
                case Datatype.Double:
                    {
                        // All floating types, including Hamilton, read dfErg, which SortData
                        // fills.
                        value = Input.dfErg;
                        break;
                    }

                default:
                {
                    Log.Information(@"ForeignSensor.GetData(): The data type """ + Input.Datentyp + @""" is not implemented");
                    value = double.NaN;
                    break;
                }
            }

            return (value);
        }
        
        /// <summary>
        /// Scans only the first iNoOfSensors entries and returns the last match, or -1; exact,
        /// case-sensitive name compare.
        /// </summary>
        public static int SearchSensor(Fremdsensor[] Sensordata, int iNoOfSensors, string stName)
        {
            int iRueck = -1;
            for (int iCounter = 0; iCounter < iNoOfSensors; iCounter++)
                if (Sensordata[iCounter].stName == stName)         // Nach Sensornamen suchen
                    iRueck = iCounter;

            return iRueck;
        }

        /// <summary>
        /// Case-insensitive; any unknown text, including an empty string, gives None. A null input
        /// throws on ToUpper.
        /// </summary>
        public static Datatype StringToDataType(string stIn)
        {
            stIn = stIn.ToUpper();
            {
                if (stIn == "BYTE") return Datatype.Byte;
                if (stIn == "SHORT") return Datatype.Short;
                if (stIn == "LONG") return Datatype.Long;
                if (stIn == "FLOAT") return Datatype.Float;
                if (stIn == "DOUBLE") return Datatype.Double;
                if (stIn == "SINGLE") return Datatype.Single;
                if (stIn == "HAMILTON") return Datatype.Hamilton;
            }
            return Datatype.None;
        }

        /// <summary>
        /// Unknown text falls back to Value rather than a "none" entry, since the enum has none.
        /// </summary>
        public static MFCS_Type StringToMFCS_Type(string stIn)
        {
            stIn = stIn.ToUpper();
            {
                if (stIn == "VALUE") return MFCS_Type.Value;
                if (stIn == "SETPOINT") return MFCS_Type.Setpoint;
                if (stIn == "BATCHAGE") return MFCS_Type.BatchAge;
            }
            return MFCS_Type.Value;
        }

        /// <summary>
        /// Unknown text gives Timeout, so a missing state reads as a failed sensor.
        /// </summary>
        public static State StringToState(string stIn)
        {
            State myState = State.Timeout;

            stIn = stIn.ToUpper();
            {
                if (stIn == "OK") myState = State.OK;
                if (stIn == "LICENSE_ERROR") myState = State.License_Error;
                if (stIn == "TIMEOUT") myState = State.Timeout;
            }
            return myState;
        }

        /// <summary>
        /// Number of 16-bit Modbus registers to read per type, e.g. Float is 2 registers (32 bits),
        /// Double 4, Hamilton 10; None and anything unlisted give 0.
        /// </summary>
        public static UInt16 DatatypeToModbusregisters(Datatype Type)
        {
            UInt16 Length = 0;
            switch (Type)
            {
                case Datatype.None:
                    Length = 0;
                    break;
                case Datatype.Byte:
                    Length = 1;
                    break;
                case Datatype.Short:
                    Length = 1;
                    break;
                case Datatype.Float:
                    Length = 2;
                    break;
                case Datatype.Single:
                    Length = 2;
                    break;
                case Datatype.Long:
                    Length = 2;
                    break;
                case Datatype.Double:
                    Length = 4;
                    break;
                case Datatype.Hamilton:
                    Length = 10;
                    break;
            }
            return Length;
        }

        /// <summary>
        /// Resultspace must hold at least DatatypeToModbusregisters(Datentyp) registers; None leaves
        /// the results unchanged.
        /// </summary>
        public static void SortData(ref Fremdsensor Sensor, Int16[] Resultspace)
        {
            switch (Sensor.Datentyp)
            {
                case Datatype.Byte:
                    // Convert.ToByte throws OverflowException when the register is negative or
                    // above 255.
                    Sensor.byErg = Convert.ToByte(Resultspace[0]);
                    Sensor.dfErg = Sensor.byErg;
                    break;

                case Datatype.Short:
                    Sensor.iErg = Resultspace[0];
                    Sensor.dfErg = Sensor.iErg;
                    break;

                case Datatype.Long:
                    Sensor.iErg = (UInt16)Resultspace[0];
                    // The low word is taken unsigned; e.g. low 0xFFFF and high 1 give 131071, and
                    // low 1 and high 1 give 65537. A high word above 0x7FFF overflows int unchecked.
                    Sensor.iErg += (Resultspace[1] * 65536);    //(0 * 65536) oder zum Test (1 * 65536)
                    Sensor.dfErg = Sensor.iErg;
                    break;

                case Datatype.Float:
                    Sensor.dfErg = ReadSensor.CnvBin2Float(Resultspace, (VeldaDor.DataOrder)Sensor.DataOrder);
                    break;
                    
                case Datatype.Single:
                    Sensor.dfErg = ReadSensor.CnvBin2Float(Resultspace, (VeldaDor.DataOrder)Sensor.DataOrder);
                    break;

                // Only registers 2 and 3 of the 10 read for a Hamilton carry the value, always
                // decoded as CDAB whatever DataOrder says.
                case Datatype.Hamilton:
                    Int16[] tmp = { Resultspace[2], Resultspace[3] };
                    Sensor.dfErg = ReadSensor.CnvBin2Float(tmp, VeldaDor.DataOrder.CDAB);
                    break;

                // All four registers, as a 64-bit float in the sensor's DataOrder.
                case Datatype.Double:
                    Sensor.dfErg = ReadSensor.CnvBin2Double(Resultspace, (VeldaDor.DataOrder)Sensor.DataOrder);
                    break;
            }
        }

        /// <summary>
        /// Case-insensitive; unknown text gives None.
        /// </summary>
        public static ForeignType StringToForeignType(string stIn)
        {
            stIn = stIn.ToUpper();
            {
                if (stIn == "MODBUS") return ForeignType.Modbus;
                if (stIn == "MODBUSTCP") return ForeignType.ModbusTCP;
                if (stIn == "OPC") return ForeignType.OPC;
                if (stIn == "MFCS_DA") return ForeignType.MFCS_DA;
            }
            return ForeignType.None;
        }

        /// <summary>
        /// Unknown text gives none, unlike Initialize which defaults to CDAB.
        /// </summary>
        public static Dataorder StringToDataorder(string stIn)
        {
            var rueck = Dataorder.none;
            stIn = stIn.ToUpper();
            {
                if (stIn == "ABCD") rueck = Dataorder.ABCD;
                if (stIn == "BADC") rueck = Dataorder.BADC;
                if (stIn == "CDAB") rueck = Dataorder.CDAB;
                if (stIn == "DCBA") rueck = Dataorder.DCBA;
            }
            return rueck;
        }

        /// <summary>
        /// Only three of the five Outtype values can be parsed; anything else gives Fixed.
        /// </summary>
        public static Outtype StringToOuttype(string stIn)
        {
            Outtype rueck = Outtype.Fixed;
            stIn = stIn.ToUpper();
            {
                if (stIn == "FIXED") rueck = Outtype.Fixed;
                if (stIn == "SENSOR") rueck = Outtype.Sensor;
                if (stIn == "SINGLEWRITE") rueck = Outtype.SingleWrite;
            }
            return rueck;
        }

        /// <summary>
        /// Walks down to index 0 and keeps the last hit, so it returns the lowest empty slot. -1
        /// means no free slot.
        /// </summary>
        public static int GetFreeFremdSensor(Fremdsensor[] Sensordata, int iNoOfSensors)
        {
            int iCounter,
                iRueck = -1;

            for (iCounter = iNoOfSensors - 1; iCounter >= 0; iCounter--)
            {
                if (Sensordata[iCounter].stName == "")
                    iRueck = iCounter;
            }
            return iRueck;
        }

        /// <summary>
        /// Same search as SearchSensor: last exact match among the first iNoOfSensors, or -1.
        /// </summary>
        public static int SearchFremdSensor(Fremdsensor[] Sensordata, int iNoOfSensors, string stName)
        {
            int iCounter,
                iRueck = -1;

            for (iCounter = 0; iCounter < iNoOfSensors; iCounter++)
            {
                if (Sensordata[iCounter].stName == stName)          // Nach Sensornamen suchen
                    iRueck = iCounter;
            }
            return iRueck;
        }

        #region Properties

        private static EvteRexLogger.ILog<Fremdsensor> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<Fremdsensor>>();

        #endregion Properties

        #endregion  CLASSFUNCTIONS
        #region INSTANCEVARIABLES
        public WSMBT.WSMBTControl Connector;
        public WSMBS.Result ModbusRTUState;
        public WSMBT.Result ModbusTCPState;
                
        public string stName;
        public Fremdsensor.ForeignType Sensortyp;
        public Datatype Datentyp;
        public Datatype DatentypID;
        public byte byErg;
        public int iErg;
        public int iRetrycounter;
        public double dfErg;
        public byte iModbusAddress;
        public ushort iModbusRegister;
        public ushort iModbusRegisterID;
        public string stServer;
        public string stMachine;
        public string stTag;
        public string stTagID;
        public int iPort;
        public System.Threading.Thread tComThread;
        public int iOPCState;
        public System.DateTime Timestamp;
        public ushort iSize;
        public string stID;
        public int iType;
        public bool bWriteable;
        public Dataorder DataOrder;
        public Outtype OutputType;
        public int iIntervall;
        public float dfOutValue;
        public string stOutSource;
        public bool bOutActive;
        public State Sensorstate;
        public int iRestarttimer;
        public string stFermenter;
        public bool bInputregister;
        public Sensortype Sensortype;
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        public string stColValue;
        public MFCS_Type MFCSType;

        #endregion  INSTANCEVARIABLES

        public SerializedConfig GetConfig()
        {
            return new ForeignSensorConfig(this);
        }

        #region IQuickAccess

        /// <summary>
        /// Always scans exactly 160 entries, so gv.gFremdsensor must hold at least 160 elements;
        /// last match wins.
        /// </summary>
        public static int SearchForeign(Globalvars gv, string stName)
        {
            int iRueck = -1;
            for (int iCounter = 0; iCounter < Globalvars.cNO_OF_FREMDSENSOREN; iCounter++)
            {
                if (gv.gFremdsensor[iCounter].stName == stName)         // Nach Sensornamen suchen
                {
                    iRueck = iCounter;
                }
            }

            return iRueck;
        }

        /// <summary>
        /// An unknown name gives -1, and then no window is created and null is returned.
        /// </summary>
        public IQuickAccessWindow GetQuickAccessWindow(ref Globalvars gv, string sensorName)
        {
            int sensorNumber = SearchForeign(gv, sensorName);
            if (sensorNumber < 0)
            {
                return (QuickAccessWindow = null);
            }
            // Sensor is the instance from the global array, not this one, so edits in the window
            // act on the stored sensor.
            QuickAccessWindow = new ForeignQuickAccess() { GV = gv, SensorNumber = sensorNumber, Sensor = gv.gFremdsensor[sensorNumber], SensorName = sensorName };
            
            return QuickAccessWindow;
        }

        #endregion IQuickAccess

        #region IComLine
        #region Properties

        public Interfaces.IQuickAccessWindow QuickAccessWindow { get; private set; }
        public string stPort { get; set; }

        public string ComPort
        {
            get { return stPort; }
        }

        public int ComLineNumber { get; set; }

        #endregion
        #endregion
    }
}
