/*
 * Wraps one serial interface: a settings record, a SerialPort and a WSMBSControl connector, all
 * created together by Initialize. GetInitializedUart pushes the stored baud rate, parity, stop
 * bits and port name onto the SerialPort. GetConfig and the InterfaceConfig constructors translate
 * those settings to and from a serializable form. Dispose releases the connector and port once,
 * and Clone copies the settings while sharing the other objects by reference.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO.Ports;
using System.Threading;
using WSMBS;
using Parity = System.IO.Ports.Parity;

namespace VeldaDor
{
    public class CommInterface : IDisposable, ISerializableConfig
    {
        private bool disposed = false;
        private static ILog<CommInterface> Log { get; } = LogProvider.GetLogger().GetService<ILog<CommInterface>>();
        public Thread t1;
        public WSMBSControl Connector;
        public SerialPort Uart;
        public InterfaceProperty Config;
        public object LockObject { get; } = new object();

        public CommInterface()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initialize must run first because it creates the Config object that the following
        /// assignments write into.
        /// </summary>
        public CommInterface(InterfaceConfig interfaceConfiguration)
        {
            this.Initialize();
            this.Config.stComPortName = interfaceConfiguration.ComPort;
            this.Config.iBaudrate = interfaceConfiguration.BaudRate;
            this.Config.iParity = interfaceConfiguration.Parity;
            this.Config.iStoppbits = interfaceConfiguration.Stopbits;
            this.Config.iIntType = interfaceConfiguration.InterfaceType;
        }

        private void Initialize()
        {
            this.Connector = new WSMBSControl();
            this.Uart = new SerialPort();
            this.Config = new InterfaceProperty();
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls harmless; managed members are released only on an
        /// explicit Dispose, since the finalizer passes false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    Connector?.Dispose();
                    Uart?.Dispose();
                }

                disposed = true;
            }
        }

        ~CommInterface()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Output must already hold an instance, because its Config field is passed by ref.
        /// Afterwards both objects refer to the same SerialPort, connector and thread, so disposing
        /// either one disposes the port and connector the other still uses.
        /// </summary>
        public static void Clone(CommInterface Input, ref CommInterface Output)
        {
            InterfaceProperty.Clone(Input.Config, ref Output.Config);
            Output.Uart = Input.Uart;
            Output.Connector = Input.Connector;
            Output.t1 = Input.t1;
        }

        /// <summary>
        /// Recreates the port if it was cleared, then applies the settings in order; exceptions are
        /// logged rather than thrown, so the caller gets the port with only the settings applied
        /// before the failure.
        /// </summary>
        public SerialPort GetInitializedUart()
        {
            if (this.Uart == null)
            {
                this.Uart = new SerialPort();
            }
            try
            {
                this.Uart.BaudRate = this.Config.iBaudrate;
                // Parity code 1 selects even parity and 2 odd, each with 7 data bits; any other
                // value means no parity with 8 data bits.
                switch (this.Config.iParity)
                {
                    case 1:
                        this.Uart.Parity = Parity.Even;
                        this.Uart.DataBits = 7;
                        break;
                    case 2:
                        this.Uart.Parity = Parity.Odd;
                        this.Uart.DataBits = 7;
                        break;
                    default:
                        this.Uart.Parity = Parity.None;
                        this.Uart.DataBits = 8;
                        break;
                }
                // The integer is cast straight to StopBits, so 1 means One, 2 Two and 3
                // OnePointFive; 0 maps to None, which SerialPort rejects with an exception that
                // the general catch below logs.
                this.Uart.StopBits = (StopBits)this.Config.iStoppbits;
                this.Uart.PortName = this.Config.stComPortName;
            }
            catch (System.IO.IOException)
            {
                Log.Debug("Awaited Exception in GetInitializedUart");
            }
            catch (Exception ex)
            {
                Log.Error("Unknown Exception in GetInitializedUart", ex);
            }
            return this.Uart;
        }

        public SerializedConfig GetConfig()
        {
            return new InterfaceConfig(this);
        }
    }

    public class InterfaceConfig : SerializedConfig
    {
        public InterfaceType InterfaceType { get; set; }
        public string ComPort {
            get; set; } = string.Empty;
        public int BaudRate { get; set; }
        public int Parity { get; set; }
        public int Stopbits { get; set; }

        public InterfaceConfig()
        {

        }

        /// <summary>
        /// Mirrors the assignments of the CommInterface constructor that takes an InterfaceConfig,
        /// so a GetConfig round trip restores the same five settings.
        /// </summary>
        public InterfaceConfig(CommInterface commInterface)
        {
            this.ComPort = commInterface.Config.stComPortName;
            this.BaudRate = commInterface.Config.iBaudrate;
            this.Parity = commInterface.Config.iParity;
            this.Stopbits = commInterface.Config.iStoppbits;
            this.InterfaceType = commInterface.Config.iIntType;
        }
    }
}
