/*
 * Runs one named-pipe session per connected client. PipeHandlerFunction takes the server stream
 * and sends a greeting. It then loops, reading one text command at a time. AnalyzeStream splits
 * each command at spaces, parses the first word into the Commands enum and calls a static handler.
 * The handlers read or change the shared configuration in BlueService.globalVariables, set
 * BlueService.GbSave after changes that should be stored, and usually reply with one string. A
 * 30-second idle timer, a limit on empty reads, the CLOSE command and the static CloseAll all end
 * a session by setting CloseServerStream, which closes the stream and stops the timer.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using VeldaDor;
using Microsoft.Extensions.DependencyInjection;
using WSMBS;
using EvteRexLogger;
using static VeldaDor.PipeAgreement;
using Timer = System.Timers.Timer;

namespace ModbusService
{
    /// <summary>
    /// Each instance serves one pipe connection and owns its stream, timer and close flag. All
    /// command handlers are static and act only on BlueService.globalVariables, so every connected
    /// client reads and changes the same configuration objects.
    /// </summary>
    public class PipeHandler : IDisposable
    {
        /// <summary>
        /// Numbers from clients are parsed with the invariant culture, so a decimal such as "12.5"
        /// reads the same on any machine locale. Parse calls that omit this culture use the
        /// process's current culture instead.
        /// </summary>
        private static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Disposed only on the explicit Dispose path, together with the handler.
        /// </summary>
        private readonly Component component = new Component();
        /// <summary>
        /// A 30000 ms interval means 30 seconds. The loop restarts the timer before every read, so
        /// it fires only when a single read, or the greeting write, blocks longer than 30 seconds.
        /// When it fires, its Elapsed handler closes the stream.
        /// </summary>
        private readonly Timer timerStreamTimeout = new Timer {Interval = 30000};
        /// <summary>
        /// Guards Dispose(bool), so repeated Dispose calls, or a later finalizer run, release
        /// nothing twice.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Backing field for CloseServerStream. The read loop checks it after every read to decide
        /// whether to continue.
        /// </summary>
        private bool closeServerStream;
        /// <summary>
        /// Released through CloseHandle in Dispose(bool), then reset to IntPtr.Zero.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Assigned at the start of PipeHandlerFunction, before the timer starts and before this
        /// instance joins Connected. The timer and CloseAll can reach the CloseServerStream setter
        /// only after that, so the setter always finds a stream to close.
        /// </summary>
        private NamedPipeServerStream serverStream;

        /// <summary>
        /// This flag is set from three threads: the read loop, the timer's Elapsed handler and
        /// CloseAll at service stop. Setting it to true closes the stream, so a blocked ReadString
        /// on the handler thread returns or throws, and the loop ends at its while check.
        /// </summary>
        private bool CloseServerStream {
            get {
                return closeServerStream;
            }
            set {
                closeServerStream = value;
                // Only a true value acts. Setting false just clears the flag and leaves the stream
                // and timer as they are.
                if (value) {
                    // The stream is closed first, so no further read or write can start. The timer
                    // is then stopped so it does not fire again for this session.
                    serverStream.Close();
                    timerStreamTimeout.Stop();
                }
            }
        }
        
        /// <summary>
        /// Resolved once from the log provider's service container and shared by all instances,
        /// since it is static.
        /// </summary>
        private static ILog<PipeHandler> Log { get; } = LogProvider.GetLogger().GetService<ILog<PipeHandler>>();

        /// <summary>Handlers with a connected client; OnStop closes their streams, so that no thread
        /// stays blocked in a read (Mono does not end a process while one does).</summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<PipeHandler, bool> Connected =
            new System.Collections.Concurrent.ConcurrentDictionary<PipeHandler, bool>();

        /// <summary>
        /// Called at service stop. ConcurrentDictionary.Keys returns a snapshot, so sessions that
        /// end and remove themselves during the loop do not disturb the iteration.
        /// </summary>
        public static void CloseAll()
        {
            foreach (var handler in Connected.Keys) {
                // Closing the stream ends the blocked read on that handler's thread. That thread
                // then leaves its loop and removes itself from Connected.
                handler.CloseServerStream = true;
            }
        }

        /// <summary>
        /// The constructor only logs. The instance does nothing for a client until
        /// PipeHandlerFunction hands it a stream.
        /// </summary>
        public PipeHandler()
        {
                Log.Debug("NewInstance of PipeHandler");
        }

        /// <summary>
        /// Win32 CloseHandle from Kernel32, used in Dispose(bool) to release the unmanaged handle
        /// field.
        /// </summary>
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// The finalizer runs Dispose(false), so only the unmanaged handle is released. Managed
        /// members such as component are skipped, because during finalization they may already have
        /// been collected.
        /// </summary>
        ~PipeHandler()
        {
            Dispose(false);
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit disposal frees both managed and unmanaged parts.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup is complete at this point, so the finalizer is suppressed and does not
            // repeat it.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern. disposing is true from Dispose() and false from the finalizer.
        /// The disposed flag makes every call after the first a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Managed objects are disposed only on the explicit path, because during
                    // finalization they may already be finalized.
                    component.Dispose();
                }
                // The unmanaged handle is released on both paths. Afterwards the field is cleared
                // so the value is not reused.
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Thread entry point for one client. The object parameter fits a parameterized thread
        /// start and must be a NamedPipeServerStream. The cast happens before the try, so a wrong
        /// argument throws straight to the caller. The session then runs until the stream is closed
        /// or BlueService.Enabled turns false, and the instance always leaves Connected at the end.
        /// </summary>
        public void PipeHandlerFunction(object o)
        {
            // Holds the last command read. It is replaced on every pass of the loop.
            var incomingStreamString = string.Empty;
            // Counts consecutive reads that were empty or whitespace only. Any real command resets
            // it to zero.
            int emptyStreamCounter = 0;
            // Must be assigned before the instance joins Connected or starts the timer, because
            // both paths call the CloseServerStream setter, which closes this field.
            serverStream = (NamedPipeServerStream) o;
            // Registered before the first blocking read, so CloseAll can close this session even
            // while it waits for its first command.
            Connected[this] = true;

            Log.Verbose("Entering PipeHandlerFunction");
            try {
                // Asking for the client's user name can throw if the pipe is not in a usable
                // state. It sits inside the try, so such a failure is logged by the outer catch
                // and ends the session.
                Log.Debug("Entering the PipeHandlerFunction >" + serverStream.GetImpersonationUserName());
                // Each call adds another subscription to the same timer, so an instance is meant
                // to run PipeHandlerFunction once.
                timerStreamTimeout.Elapsed += TimerStreamTimeoutElapsed;
                // Started before the greeting, so a client that never reads the greeting still
                // hits the 30-second limit.
                timerStreamTimeout.Start();
                // The wrapper sends and receives whole strings on the pipe. The greeting goes out
                // first, so a client must read one string before it sends its first command.
                var streamStringServer = new StreamStringServer(serverStream);
                streamStringServer.WriteString("EvteRex Modbus Server");

                // One pass per command: restart the idle timer, read, skip empties, then dispatch.
                // The loop ends only through the while condition or an exception.
                do {
                    // Stop followed by Start resets the elapsed time to zero. The 30 seconds are
                    // therefore measured per read, not over the whole session.
                    timerStreamTimeout.Stop();
                    timerStreamTimeout.Start();
                    // Blocks until the client sends a string. If the stream is closed by the
                    // timer, by CloseAll or after a CLOSE command, this call ends with an
                    // exception that the outer catches log.
                    incomingStreamString = streamStringServer.ReadString();

                    // Whitespace-only input counts as empty, so a client that sends only spaces
                    // also moves toward the limit.
                    if (string.IsNullOrEmpty(incomingStreamString.Trim())) {
                        emptyStreamCounter++;

                        // The 30 ms pause slows down a client that keeps sending empty strings.
                        // With the limit below, the 101st consecutive empty read closes the stream
                        // after at least 101 × 30 ms, about 3 seconds, of pauses.
                        Task.Delay(30).Wait();
                        // The counter must exceed 100. For example, 100 empty reads in a row keep
                        // the session open, and the 101st closes it.
                        if (emptyStreamCounter > 100) {
                            Log.Information("StreamServer received empty string - StreamServer will be closed");
                            CloseServerStream = true;
                        }

                        // Jumps to the while condition. After a close, that check sees
                        // CloseServerStream true and ends the loop.
                        continue;
                    }

                    // A real command clears the empty-read streak. The session then survives
                    // isolated empty strings between commands.
                    emptyStreamCounter = 0;
                    // A command that throws is logged here, and the loop keeps serving the next
                    // command. If the handler threw before writing, the client receives no reply
                    // for that command.
                    try {
                        AnalyzeStream(incomingStreamString, streamStringServer);
                    }
                    catch (Exception e) {
                        Log.Error("Unexpected Error in AnalyzeStream: " + incomingStreamString, e);
                    }
                } while (!CloseServerStream && BlueService.Enabled);
            }
            catch (ObjectDisposedException e) {
                // Expected when the stream was closed under a pending read or write, for example
                // by the timeout or CloseAll. It is logged only as a warning.
                Log.Warning("Stream has been closed and caused an Exception", e);
            }
            catch (Exception e) {
                // Any other failure ends the session, including one while sending the greeting or
                // a failed cast of a reply path.
                Log.Error("PipeHandlerFunction triggered an Exception!", e);
            }
            // Reached after a normal loop end and after either catch. Connected therefore holds
            // only sessions that are still inside PipeHandlerFunction.
            Connected.TryRemove(this, out _);
        }

        /// <summary>
        /// Splits the command two ways, because handlers expect different shapes. firstSplitArray
        /// cuts at every space, so index 0 is the command word and index 1 the first argument.
        /// outData keeps everything after the first space, inner spaces included. For example,
        /// "BLUEINONECONFIG 2 NAME Tank" gives ["BLUEINONECONFIG","2","NAME","Tank"] and outData "2
        /// NAME Tank". Two spaces in a row produce an empty token in firstSplitArray.
        /// </summary>
        private void AnalyzeStream(string incomingStream, StreamStringServer streamStringServer)
        {
            string[] firstSplitArray;
            var outData = string.Empty;

            // String.Split always returns at least one element, so firstSplitArray[0] exists even
            // for a single word.
            firstSplitArray = incomingStream.Split(' ');
            try {
                // Without a space, outData stays empty. Handlers that int.Parse outData then throw
                // FormatException, which PipeHandlerFunction logs, and no reply is sent.
                if (incomingStream.Contains(" "))
                    outData = incomingStream.Split(new[] {' '}, 2)[1];
            }
            catch (Exception exception) {
                Log.Information("Can't parse incoming stream '" + incomingStream + "'", exception);
            }


            // The command word is case-sensitive, because the TryParse below uses the default
            // comparison.
            var firstSplitString = firstSplitArray[0];

            // Enum.TryParse also accepts numeric text and comma-separated names. For example, "3"
            // yields the member with value 3, and a number with no matching member reaches the
            // default branch.
            if (Enum.TryParse<Commands>(firstSplitString, out var parsedCommandResult)) {
                switch (parsedCommandResult) {
                    // Gets the whole remainder, so a path that contains spaces arrives intact.
                    case Commands.X86PATH:
                        X86Path(streamStringServer, outData);
                    break;
                    case Commands.WRITESINGLEVAL:
                        // Expects "<sensor name> <value>". The name is token 0, so it cannot
                        // contain spaces.
                        var cmdParts = outData.Split(' ');
                        WriteSingleValue(streamStringServer, cmdParts);

                    break;
                    case Commands.WRITESINGLECUSTOM:
                        // Expects "<modbus name> <channel name> <value>" split at single spaces.
                        var cmdParts2 = outData.Split(' ');
                        WriteSingleCustom(streamStringServer, cmdParts2);
                        break;
                    case Commands.GET_COMLINES:
                        GetComLines(streamStringServer);
                    break;
                    case Commands.SET_COMLINES:
                        // The remainder is JSON text, passed on unsplit so its spaces are kept.
                        SetComLines(streamStringServer, outData);

                    break;

                        #region Foreign

                    case Commands.ForeignConfig:
                        Foreignconfig(streamStringServer, outData);

                    break;


                    case Commands.ALL_DATA_FREMD:
                        // A non-numeric index throws here, before AllDataForeign runs, and no
                        // reply is sent.
                        AllDataForeign(streamStringServer, int.Parse(outData));

                    break;

                    #endregion

                    #region CustomModbus

                    case Commands.CustomModbusConfig:
                        CustomModbusConfig(streamStringServer, outData);

                        break;


                    case Commands.ALL_DATA_CUSTOMMODBUS:
                        // Same index handling as ALL_DATA_FREMD, for the custom Modbus list.
                        AllDataCustomModbus(streamStringServer, int.Parse(outData));

                        break;

                    #endregion

                    #region Kryostat

                    case Commands.ALL_DATA_KRYO:

                        // Parsed here rather than in AllDataKryo, so a bad number fails in the
                        // dispatcher and gets no reply.
                        var tKryoIndex = int.Parse(outData);

                        AllDataKryo(streamStringServer, tKryoIndex);

                        break;

                    case Commands.KRYOCONFIG:
                        // Kryoconfig receives the unsplit remainder and does its own three-way
                        // split.
                        Kryoconfig(streamStringServer, outData);

                        break;

                    #endregion

                    #region Software Sensors

                    case Commands.ALL_DATA_SOFT:

                        // Same pattern as ALL_DATA_KRYO for the soft-sensor list.
                        var tSoftIndex = int.Parse(outData);
                        AllDataSoft(streamStringServer, tSoftIndex);

                    break;


                    case Commands.SOFTSENSORCONFIG:
                        // The remainder goes unsplit, so a FORMULA payload can contain spaces.
                        Softsensorconfig(streamStringServer, outData);

                    break;

                        #endregion

                        #region Reglo

                    case Commands.REGLOCONFIG:
                        // This and most handlers below receive the whole token array, so their
                        // first argument is at index 1.
                        Regloconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Keys

                    case Commands.ERASEALL:
                        // Replaces the entire configuration without further arguments.
                        EraseAll(streamStringServer);
                    
                        break;
                        
                        #endregion

                        #region Freie Sensoren

                    case Commands.ALL_DATA_BLUEINONE:
                        // Out of range, this replies with an empty string. The ALL_DATA case below
                        // uses the same generator but replies with a text message instead.
                        AllDataBlueinone(streamStringServer, firstSplitArray);
                        break;

                        #endregion

                        #region Blue Vary

                    case Commands.ALL_DATA_BLUEVARY:
                        AllDataBlueVary(streamStringServer, firstSplitArray);
                        break;

                        #endregion
                        
                        #region Einzelsensoren

                    case Commands.ALL_DATA_EINZEL:
                        AllDataSingle(streamStringServer, firstSplitArray);
                        break;
                        
                    case Commands.ALL_DATA_SCALE:
                        AllDataScale(streamStringServer, firstSplitArray);
                        break;
                        
                    case Commands.ALL_DATA_SIERRA:
                        AllDataSierra(streamStringServer, firstSplitArray);
                        break;

                        #endregion
                        
                        #region Hamilton Universal Sensors

                    case Commands.ALL_DATA_HAMILTON:
                        AllDataHamilton(streamStringServer, firstSplitArray);
                        break;
                        
                        #endregion
                        
                        #region Volume count sensors

                    case Commands.ALL_DATA_VCOUNT:
                        AllDataVCount(streamStringServer, firstSplitArray);
                        break;

                        #endregion
                        
                        #region BACCom

                    case Commands.ALL_DATA_BACCOM:
                        AllDataBaccom(streamStringServer, firstSplitArray);
                
                        break;

                        #endregion
                        
                        #region Counterbox

                    case Commands.ALL_DATA_COUNTERBOX:
                        AllDataCounterbox(streamStringServer, firstSplitArray);

                        break;
     
                        #endregion
                    
                        #region TRACE

                    case Commands.ALL_DATA_TRACE:
                        AllDataTrace(streamStringServer, firstSplitArray);
                        break;
                    #endregion

                        #region Regloicc

                    case Commands.ALL_DATA_REGLO:
                        AllDataReglo(streamStringServer, firstSplitArray);
                    break;
                        
                        #endregion
                        
                        #region STIRRER

                    case Commands.ALL_DATA_STIRRER:
                        AllDataStirrer(streamStringServer, firstSplitArray);
                 
                        break;

                        #endregion

                        #region BlueinOne rel

                    case Commands.RELATIVE:
                        // Token 1 is passed on as the sensor name to read relative values for.
                        BlueinoneRelative(streamStringServer, firstSplitArray);
                        break;

                    case Commands.ENABLE_RELATIVE_BIGSECRET:
                        // Token 1 decides whether relative mode is switched on or off for every
                        // BlueInOne.
                        BlueinoneEnableRelative(streamStringServer, firstSplitArray);
                        break;

                        #endregion


                        #region Allekanaele

                    case Commands.ALL_DATA:
                        // Same data as ALL_DATA_BLUEINONE. The difference is the reply to a bad
                        // index, "invalid Sensor Number" instead of an empty string.
                        AllDataExtendedBlueinone(streamStringServer, firstSplitArray);
                        break;

                    case Commands.INTERFACES:
                        // Lists every communication interface and takes no arguments.
                        Interfaces(streamStringServer);
                        break;

                        #endregion


                        #region Delsensor

                    case Commands.DELSENSOR:
                        // Deletes by name (token 1), not by index.
                        DelSensor(streamStringServer, firstSplitArray);

                        break;

                    case Commands.DELBACCOM:
                        // Deletes by numeric index (token 1).
                        DelBaccom(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Resetsensor

                    case Commands.RESETSENSOR:
                        // Resets the first device of any type whose name matches token 1.
                        ResetSensor(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Delinterface

                    case Commands.DELINTERFACE:
                        // Deletes an interface by its name and clears the BACCom that uses it.
                        Delinterface(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Resetinterface

                    case Commands.RESETINTERFACE:
                        // Restarts an interface found by name.
                        Resetinterface(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Version

                    case Commands.VERSION:
                        // Replies with the service assembly's version and takes no arguments.
                        Version(streamStringServer);

                        break;

                        #endregion

                        #region Calibrate

                        #region Onecalibrate

                    case Commands.ONE:
                        // Starts a one-point calibration for the sensor named in token 1.
                        Onecalib(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Twocalibrate

                    case Commands.TWO:
                        // Starts a two-point calibration of one channel: token 1 is the sensor
                        // name, token 2 the channel.
                        Twocalib(streamStringServer, firstSplitArray);

                        break;

                    case Commands.TWOCALIBVALUE:
                        // Sets the two-point reference value: token 1 is the name, token 2 the
                        // channel, token 3 the value.
                        TwocalibValue(streamStringServer, firstSplitArray);
                        break;

                        #endregion

                        #endregion


                        #region Newid

                    case Commands.NEWID: // Adresse ändern
                        // Token 1 is the sensor name and token 2 the new bus address.
                        Newid(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Release


                    case Commands.KEY:
                        // Token 1 and token 2 index the key table, and token 3 is the value.
                        Keyconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region kofigurationskram

                        #region BlueINone config

                    case Commands.BLUEINONECONFIG:
                        // The config handlers below share one format: token 1 is the device index,
                        // token 2 the field, token 3 the value.
                        BlueinoneConfig(streamStringServer, firstSplitArray);
                 
                        break;

                        #endregion

                        #region BlueVary config

                    case Commands.BLUEVARYCONFIG:
                        BlueVaryConfig(streamStringServer, firstSplitArray);
            
                        break;

                        #endregion

                        #region Hamilton config

                    case Commands.HAMILTONCONFIG:
                        HamiltonConfig(streamStringServer, firstSplitArray);
                 
                        break;

                        #endregion

                        #region Single config

                    case Commands.SINGLECONFIG:
                        Singleconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion


                        #region Scale config

                    case Commands.SCALECONFIG:
                        Scaleconfig(streamStringServer, firstSplitArray);
                        break;


                        #endregion


                        #region Sierra Config

                    case Commands.SIERRACONFIG:
                        SierraConfig(streamStringServer, firstSplitArray);
                        break;


                        #endregion

                        #region Baccom config

                    case Commands.BACCOMCONFIG:
                        Baccomconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion
                        
                        #region Trace Config

                    case Commands.TRACECONFIG:
                        Traceconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion
                        
                        #region Stirrer Config

                    case Commands.STIRRERCONFIG:
                        Stirrerconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region VCount

                    case Commands.VCOUNTCONFIG:
                        VCountConfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region InterfaceConfig

                    case Commands.INTERFACECONFIG:
                        Interfaceconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Counterbox Config

                    case Commands.COUNTERCONFIG:
                        Counterconfig(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #endregion

                        #region Reset counter

                    case Commands.RESETCOUNTER_ALL: // zählerstand reseten
                        ResetcounterAll(streamStringServer, firstSplitArray);

                        break;

                    case Commands.RESETCOUNTER_SINGLE:
                        ResetcounterSingle(streamStringServer, firstSplitArray);

                        break;

                        #endregion

                        #region Softsensor stoppen

                    case Commands.STOPSOFT: // stoppt den Softsensor
                        StopSoftSensor(streamStringServer, firstSplitArray);

                        break;

                    #endregion


                    case Commands.SENSORCONFIG: // "SENSORCONFIG <BlueInOne index> RESET"
                        SensorReset(streamStringServer, firstSplitArray);
                        break;

                    case Commands.CLOSE: // Zum schliessen des streamservers
                        // The reply is written before the close, because the setter closes the
                        // stream and any later write would fail.
                        streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
                        // Closes the stream and stops the timer. The while check in
                        // PipeHandlerFunction then ends the session.
                        CloseServerStream = true;

                        break;
                    
                        default:
                            // Reached for enum values that parse but have no case here, for
                            // example a numeric command word.
                            Log.Warning("Wrong command via pipe!");
                            Log.Debug(string.Format("Command: {0} value: {1}", parsedCommandResult, firstSplitArray));
                            // The write is guarded so that a broken stream during an error reply
                            // only logs and does not end the session.
                            try {
                                streamStringServer.WriteString("Wrong Comand!\n");
                            }
                            catch (Exception e) {
                                Log.Warning("Exception", e);
                            }

                            break;
                }
            }
            else {
                // An unknown command word gets no reply. A client waiting for an answer keeps
                // waiting until it sends the next command or the timer closes the stream.
                Log.Information("Can't parse incoming command '" + firstSplitString + "'");
            }
        }

        private static void Foreignconfig(StreamStringServer streamStringServer, string stCommand)
        {

            // Stays true for every configuration field. Only the Value subcommand clears it,
            // because live readings are not written to the saved configuration.
            var configChanged = true;

            // The limit of 3 keeps the rest of the line in commandParts[2]. For example, "2 Name
            // Tank A" gives index 2, Name and "Tank A".
            var commandParts = stCommand.Split(new[] {' '}, 3);
            var indexFremdsensor = int.Parse(commandParts[0]);
            var subcommand = commandParts[1];
            var payload = commandParts[2];

            if (indexFremdsensor >= 0 && indexFremdsensor < BlueService.globalVariables.NO_OF_FREMDSENSOREN) {
                // Fremdsensor is a reference type, since other code in this class compares it with
                // null. Assignments through fremd therefore change the stored entry.
                var fremd = BlueService.globalVariables.gFremdsensor[indexFremdsensor];
                try {
                    // Enum.Parse throws ArgumentException for a name it does not know, which the
                    // general catch turns into an Error reply. The pattern test is true for any
                    // parsed value.
                    if (Enum.Parse(typeof(ForeignParameter), subcommand) is ForeignParameter parsedEnumValue) {
                        switch (parsedEnumValue)
                        {
                            case ForeignParameter.Port:
                                fremd.stPort = payload; 
                                break;
                            case ForeignParameter.ComLine:
                                // A non-numeric line number leaves ComLineNumber unchanged, yet
                                // the command still replies OK.
                                if (!int.TryParse(payload, out var value)) {
                                    break;
                                }

                                fremd.ComLineNumber = value;
                                break;
                            case ForeignParameter.Name: fremd.stName = payload; break;
                            case ForeignParameter.Fermenter: fremd.stFermenter = payload; break;
                            case ForeignParameter.Unit: fremd.stUnit = payload; break;
                            case ForeignParameter.Id: fremd.stID = payload; break;
                            case ForeignParameter.Server: fremd.stServer = payload; break;
                            case ForeignParameter.Machine: fremd.stMachine = payload; break;
                            case ForeignParameter.Tag: fremd.stTag = payload; break;
                            case ForeignParameter.TagId: fremd.stTagID = payload; break;
                            case ForeignParameter.Outsource: fremd.stOutSource = payload; break;
                            case ForeignParameter.Color: fremd.stColValue = payload; break;
                            // bool.Parse accepts "True" or "False" in any letter case. Other text
                            // throws and replies Error.
                            case ForeignParameter.Writable: fremd.bWriteable = bool.Parse(payload); break;
                            case ForeignParameter.IsInputRegister: fremd.bInputregister = bool.Parse(payload); break;
                            // byte.Parse allows 0 to 255. A larger value throws OverflowException
                            // and replies Error.
                            case ForeignParameter.ModbusAddress: fremd.iModbusAddress = byte.Parse(payload); break;
                            // The register fields take 0 to 65535, the range of a 16-bit register
                            // address.
                            case ForeignParameter.ModbusRegister: fremd.iModbusRegister = ushort.Parse(payload); break;
                            case ForeignParameter.ModbusRegisterId: fremd.iModbusRegisterID = ushort.Parse(payload); break;
                            case ForeignParameter.TcpPort: fremd.iPort = int.Parse(payload); break;
                            case ForeignParameter.Intervall: fremd.iIntervall = byte.Parse(payload); break;
                            case ForeignParameter.Max: fremd.flMaximum = float.Parse(payload, invariantCulture); break;
                            case ForeignParameter.Min: fremd.flMinimum = float.Parse(payload, invariantCulture); break;
                            case ForeignParameter.Outvalue: fremd.dfOutValue = float.Parse(payload, invariantCulture); break;
                            // Enum.Parse accepts a member name or its numeric value, and is
                            // case-sensitive by default.
                            case ForeignParameter.Sensortype: fremd.Sensortype = (Sensortype) Enum.Parse(typeof(Sensortype), payload); break;
                            case ForeignParameter.Type: fremd.Sensortyp = (Fremdsensor.ForeignType) Enum.Parse(typeof(Fremdsensor.ForeignType), payload); break;
                            case ForeignParameter.Datatype: fremd.Datentyp = (Fremdsensor.Datatype) Enum.Parse(typeof(Fremdsensor.Datatype), payload); break;
                            case ForeignParameter.DatatypeId: fremd.DatentypID = (Fremdsensor.Datatype) Enum.Parse(typeof(Fremdsensor.Datatype), payload); break;
                            case ForeignParameter.Dataorder: fremd.DataOrder = (Fremdsensor.Dataorder) Enum.Parse(typeof(Fremdsensor.Dataorder), payload); break;

                            case ForeignParameter.Outtype: fremd.OutputType = (Fremdsensor.Outtype) Enum.Parse(typeof(Fremdsensor.Outtype), payload); break;

                                // Sets a live reading, not configuration. The payload is "<value>
                                // <state>". For example, with Datentyp Float, "12.5 0" stores
                                // dfErg 12.5 and iOPCState 0.
                                case ForeignParameter.Value:
                                    configChanged = false;
                                    var payloadParts = payload.Split(new[] {' '}, 2);
                                    var results = payloadParts[0];
                                    var state = payloadParts[1];
                                    // The stored datatype picks the target field. The Datatype
                                    // must be set before values are sent, and Short and Long both
                                    // land in the int field.
                                    switch (fremd.Datentyp) {
                                        case Fremdsensor.Datatype.Byte:
                                            fremd.byErg = byte.Parse(results);
                                            break;
                                        case Fremdsensor.Datatype.Short:
                                        case Fremdsensor.Datatype.Long:
                                            fremd.iErg = int.Parse(results);
                                            break;
                                        case Fremdsensor.Datatype.Float:
                                        case Fremdsensor.Datatype.Double:
                                        case Fremdsensor.Datatype.Single:
                                            // Float, Double and Single all parse as double with
                                            // the invariant culture into the same field.
                                            fremd.dfErg = double.Parse(results, invariantCulture);
                                            break;
                                        default:
                                            // Any other datatype throws. The first catch below
                                            // replies Error.
                                            throw new NotImplementedException("The Datatype " + fremd.Datentyp +
                                                                              " is not implemented!");
                                    }

                                    // The state is parsed after the value. A bad state still
                                    // leaves the new value stored but replies Error.
                                    fremd.iOPCState = int.Parse(state);

                                    break;
                            default:
                                // Catches ForeignParameter names that have no case above.
                                throw new NotImplementedException("The Command " + subcommand + " is not implemented!");
                        }

                        
                    }

                    

                    // Raising GbSave asks the service to write the configuration. Value updates
                    // skip this.
                    if (configChanged) {
                        BlueService.GbSave = true;
                    }
                    streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
                }
                catch (NotImplementedException e) {
                    Log.Warning("PipeHandler.Foreignconfig() triggered an exception!", e);

                    streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                }
                catch (Exception e) {
                    Log.Warning("PipeHandler.Foreignconfig() triggered an exception!", e);
                    streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the complete data set of one Fremdsensor. An index outside 0 to
        /// NO_OF_FREMDSENSOREN−1 returns without any reply.
        /// </summary>
        private static void AllDataForeign(StreamStringServer streamStringServer, int sensorIndex)
        {
            if ((sensorIndex < 0) || (sensorIndex >= BlueService.globalVariables.NO_OF_FREMDSENSOREN)) {
                return;
            }
            streamStringServer.WriteString(DataGenerator.ReadForeign(sensorIndex));
        }

        /// <summary>
        /// Replaces the list of COM lines with one parsed from JSON. The empty list passed in gives
        /// the helper the target type. On any failure the old lines stay and the reply is Error.
        /// </summary>
        private static void SetComLines(StreamStringServer streamStringServer, string jsonStream) {
            try
            {
                var newComLines = new System.Collections.Generic.List<ComLine>();
                newComLines = VeldaDor.SystemExtension.DeserializeJson(newComLines,jsonStream);
                // Updates the shared configuration first and replies OK afterwards, so a client
                // that sees OK can rely on the new lines being in place.
                BlueService.globalVariables.UpdateComLines(newComLines);
                
                streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());

                BlueService.GbSave = true;
            }
            catch (Exception e)
            {
                Log.Error("ComLine could not be translated:", e);
                streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
            }
        }

        /// <summary>
        /// Sends the COM lines as generated text. A failure is logged at debug level only, and no
        /// reply is sent.
        /// </summary>
        private static void GetComLines(StreamStringServer streamStringServer) {
            try
            {
                streamStringServer.WriteString(DataGenerator.ReadComLines());
            }
            catch (Exception e)
            {
                Log.Debug("Exception", e);
            }

        }

        /// <summary>
        /// Replaces one CustomModbus entry from "&lt;index&gt; &lt;json&gt;". The index is read
        /// from the first five characters, so it may have at most four digits, and input shorter
        /// than five characters throws. Everything before the character just ahead of '{' is
        /// removed. For example, "3 {\"Name\":1}" gives index 3 and " {\"Name\":1}". Input without
        /// '{', or with '{' first, makes Remove throw, and the reply is Error.
        /// </summary>
        private static void CustomModbusConfig(StreamStringServer streamStringServer, string newValue) {
            #region Cast Exception Handling
            try
            {
                
            #endregion
                // Splitting the five-character prefix at spaces isolates the index. For example,
                // "12 {" gives "12".
                var nextSpacePosition = newValue.Substring(0,5).Split(' ');
                var index = int.Parse(nextSpacePosition[0]);
                newValue = newValue.Remove(0, newValue.IndexOf('{') - 1);
                // The parsed object is cloned into the array slot through ref, so the slot is
                // filled from the JSON values.
                CustomModbus.Clone(
                    CustomModbus.DeserializeFromJson(newValue),
                    ref BlueService.globalVariables.gCustomModbus[index]);

                streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());

                BlueService.GbSave = true;
                #region Cast Exception Handling
            }
            catch (Exception e) {
                Log.Information("Exception", e);
                streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
            }
            #endregion
        }



        /// <summary>
        /// Same range rule as AllDataForeign: an invalid index ends without a reply.
        /// </summary>
        private static void AllDataCustomModbus(StreamStringServer streamStringServer, int sensorIndex) {
            if ((sensorIndex < 0) || (sensorIndex >= BlueService.globalVariables.NO_OF_CUSTOMSENSOREN)) {
                return;
            }

            streamStringServer.WriteString(DataGenerator.ReadCustomModbus(sensorIndex));
        }



        /// <summary>
        /// Replaces the whole configuration with a new Globalvars and marks it for saving, so every
        /// device, interface and key entry returns to its initial values.
        /// </summary>
        private static void EraseAll(StreamStringServer ss)
        {
            BlueService.globalVariables = new Globalvars();
            BlueService.GbSave = true;
            ss.WriteString("OK");
        }

        /// <summary>
        /// Deletes a sensor by name through Sensorfunctions, which works on the shared
        /// configuration passed by ref. The reply is OK when the delete succeeds and Error when the
        /// name is not found or an exception occurs.
        /// </summary>
        private static void DelSensor(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result;

            try
            {
                var senFuncInstance = new global::VeldaDor.Sensorfunctions(ref BlueService.globalVariables);
                
                if (senFuncInstance.DelSensorFromArray(stCommand[1])) {
                    BlueService.GbSave = true;
                    result = "OK";
                }
                else {
                    result = "Error";
                }
                senFuncInstance.Dispose();

            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.DelSensor() triggered an Exception!", e);
                result = "Error";

            }


            ss.WriteString(result);
            #endregion
        }

        /// <summary>
        /// Clears the BACCom slot at the numeric index in token 1 by replacing it with a new
        /// object. An index outside 0 to NO_OF_BACCOM−1 leaves result empty, so the client receives
        /// an empty string.
        /// </summary>
        private static void DelBaccom(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var result = "";

            try
            {
                var baccom = new BACCom();
                // Convert.ToInt16 throws FormatException on non-numeric text and OverflowException
                // outside −32768 to 32767. Both are caught and reply Error.
                var i = Convert.ToInt16(stCommand[1]);

                if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BACCOM))
                {
                    BlueService.globalVariables.gBACCom[i] = new BACCom();
                    BlueService.GbSave = true;
                    result = "OK";
                }
            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.DelBaccom() triggered an Exception!", e);
                result = "Error";
            }

            ss.WriteString(result);
            #endregion

        }

        /// <summary>
        /// Searches one device list after another for the name in token 1 and resets only the first
        /// match. The order is BlueInOne, single sensor, Fremdsensor, counter box, soft sensor,
        /// cryostat, BACCom, Reglo, BlueVary, scale. A name used in two lists therefore only
        /// affects the earlier one. With no match at all, result stays empty and an empty string is
        /// sent.
        /// </summary>
        private static void ResetSensor(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result = "";

            try
            {
                // Every search returns an index that is checked against 0 to count−1, so a
                // negative result means not found and the next list is tried.
                var sensorIndex = BlueInOne.SearchBlueInOne(BlueService.globalVariables.gBlueInOne,
                    BlueService.globalVariables.NO_OF_BLUEINONE, stCommand[1]);
                
                if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_BLUEINONE))
                {
                    // Clears the Modbus error state and requests a full refresh, so the device's
                    // data is read again.
                    BlueService.globalVariables.gBlueInOne[sensorIndex].Preferences.ModState = BlueInOneModbusStates.OK;
                    BlueService.globalVariables.gBlueInOne[sensorIndex].Data.bRefreshAll = true;
                    // If relative mode is active, it is switched back to the
                    // requested-but-not-active flags, so relative mode gets set up again after the
                    // reset.
                    if (BlueService.globalVariables.gBlueInOne[sensorIndex].Data.bRelativeEnabled)
                    {
                        BlueService.globalVariables.gBlueInOne[sensorIndex].Data.bEnableRelative = true;
                        BlueService.globalVariables.gBlueInOne[sensorIndex].Data.bRelativeEnabled = false;
                    }


                    result = "OK";
                }
                else
                {
                    sensorIndex = SingleSensor.SearchEinzelSensor(BlueService.globalVariables.gSinglesensor,
                              BlueService.globalVariables.NO_OF_BLUESINGLE, stCommand[1]);

                    if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_BLUESINGLE))
                    {
                        // The single sensor is refreshed and its state machine goes back to Wait.
                        BlueService.globalVariables.gSinglesensor[sensorIndex].bRefreshAll = true;
                        BlueService.globalVariables.gSinglesensor[sensorIndex].State = Blue232State.Wait;

                        result = "OK";
                    }
                    else
                    {
                        sensorIndex = Fremdsensor.SearchFremdSensor(BlueService.globalVariables.gFremdsensor,
                            BlueService.globalVariables.NO_OF_FREMDSENSOREN, stCommand[1]);

                        if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_FREMDSENSOREN))
                        {
                            // The sensor state goes back to Unset, and the RTU, TCP and OPC states
                            // are cleared to their OK or zero values.
                            BlueService.globalVariables.gFremdsensor[sensorIndex].Sensorstate =
                                Fremdsensor.State.Unset;
                            BlueService.globalVariables.gFremdsensor[sensorIndex].ModbusRTUState = Result.Ok;
                            BlueService.globalVariables.gFremdsensor[sensorIndex].ModbusTCPState = WSMBT.Result.Ok;
                            BlueService.globalVariables.gFremdsensor[sensorIndex].iOPCState = 0;

                            result = "OK";
                        }
                        else
                        {
                            sensorIndex = Counterbox.SearchCounter(BlueService.globalVariables.gCounterbox,
                                BlueService.globalVariables.NO_OF_COUNTERS, stCommand[1]);

                            if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_COUNTERS))
                            {
                                // A counter box is reset only by setting bState.
                                BlueService.globalVariables.gCounterbox[sensorIndex].bState = true;
                                result = "OK";
                            }
                            else
                            {
                                sensorIndex = Softsensor.SearchSensor(BlueService.globalVariables.gSoftsensor,
                                    BlueService.globalVariables.NO_OF_SOFTSENSOREN, stCommand[1]);
                                if ((sensorIndex >= 0) &&
                                    (sensorIndex < BlueService.globalVariables.NO_OF_SOFTSENSOREN))
                                {
                                    // Restarts the soft sensor: it is marked active, running and
                                    // reset, with the current time as its new start.
                                    BlueService.globalVariables.gSoftsensor[sensorIndex].bState = true;
                                    BlueService.globalVariables.gSoftsensor[sensorIndex].bRunning = true;
                                    BlueService.globalVariables.gSoftsensor[sensorIndex].bReset = true;
                                    BlueService.globalVariables.gSoftsensor[sensorIndex].Time = DateTime.Now;
                                    // Clears every one of the NO_OF_VALUES calculated values to
                                    // 0.0.
                                    for (var i = 0; i < Softsensor.NO_OF_VALUES; i++)
                                        BlueService.globalVariables.gSoftsensor[sensorIndex].CalcValues[i] = 0.0;
                                    result = "OK";
                                }
                                else
                                {
                                    sensorIndex = Kryostat.SearchKryo(BlueService.globalVariables, stCommand[1]);

                                    if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_KRYO))
                                    {
                                        // Status goes back to OK and the retry counter to 0.
                                        BlueService.globalVariables.gKryo[sensorIndex].Status = Kryostat.KryoStatus.OK;
                                        BlueService.globalVariables.gKryo[sensorIndex].iRetrycounter = 0;

                                        result = "OK";
                                    }
                                    else
                                    {
                                        sensorIndex = BACCom.FindBACCom(BlueService.globalVariables.gBACCom,
                                            BlueService.globalVariables.NO_OF_BACCOM, stCommand[1]);

                                        if ((sensorIndex >= 0) && (sensorIndex < BlueService.globalVariables.NO_OF_BACCOM))
                                        {
                                            // Requests a full rescan and clears the error counter.
                                            BlueService.globalVariables.gBACCom[sensorIndex].bScanall = true;
                                            BlueService.globalVariables.gBACCom[sensorIndex].iErrorcounter = 0;

                                            result = "OK";
                                        }
                                        else
                                        {
                                            sensorIndex = Reglo_icc.SearchReglo(BlueService.globalVariables,
                                                stCommand[1]);

                                            if ((sensorIndex >= 0) &&
                                                (sensorIndex < BlueService.globalVariables.NO_OF_REGLO))
                                            {
                                                // A Reglo is reset by putting its main state back to
                                                // Idle.
                                                BlueService.globalVariables.gReglo[sensorIndex].Mainstate =
                                                    Reglo_icc.Main_Status.Idle;

                                                result = "OK";
                                            }
                                            else
                                            {
                                                sensorIndex = BlueVary.SearchBlueVary(BlueService.globalVariables,
                                                    stCommand[1]);

                                                if ((sensorIndex >= 0) &&
                                                    (sensorIndex < BlueService.globalVariables.NO_OF_BLUEVARY))
                                                {
                                                    // Requests a full refresh and clears the RTU and TCP
                                                    // error states of the controller.
                                                    BlueService.globalVariables.gBlueVary[sensorIndex].Controller
                                                        .bRefreshAll = true;
                                                    BlueService.globalVariables.gBlueVary[sensorIndex].Controller
                                                        .RTUModState = Result.Ok;
                                                    BlueService.globalVariables.gBlueVary[sensorIndex].Controller
                                                        .TCPModState = WSMBT.Result.Ok;

                                                    result = "OK";

                                                }
                                                else
                                                {
                                                    sensorIndex =
                                                        Scale.FindScale(BlueService.globalVariables,
                                                            stCommand[1]);
                                                    
                                                    if ((sensorIndex >= 0) &&
                                                        (sensorIndex < BlueService.globalVariables.NO_OF_SCALE))
                                                    {
                                                        // For a scale, reset means setting the tare flag.
                                                        BlueService.globalVariables.gScale[sensorIndex].bTara =
                                                            true;

                                                        result = "OK";
                                                    }

                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            #endregion
            
            }
             catch (Exception e)
             {
                 Log.Warning("PipeHandler.ResetSensor() triggered an Exception!", e);
                 result = "Error";
 
             }
             // Always written, including the empty string when nothing matched.
             ss.WriteString(result);
        }                                       

        /// <summary>Marks a BlueInOne for the reset that its Modbus thread sends to the device.</summary>
        private static void SensorReset(StreamStringServer ss, string[] stCommand)
        {
            // Starts as Error. Only a well-formed command with a valid index turns it into OK.
            var result = NamedPipeStreamResult.Error.ToString();
            // Needs exactly three tokens, and index 1 must be a numeric array index, not a name.
            // The last token is compared in upper case, so "reset" works too. Nothing is saved,
            // because the flag is a one-shot request.
            if (stCommand.Length == 3 && int.TryParse(stCommand[1], out var i) && i >= 0 &&
                i < BlueService.globalVariables.NO_OF_BLUEINONE && stCommand[2].ToUpper() == "RESET")
            {
                BlueService.globalVariables.gBlueInOne[i].Data.bReset = true;
                result = NamedPipeStreamResult.OK.ToString();
            }
            ss.WriteString(result);
        }

        /// <summary>
        /// Stops the soft sensor named in token 1. An unknown name keeps the Error default, and a
        /// missing token throws and is caught as Error.
        /// </summary>
        private static void StopSoftSensor(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result = NamedPipeStreamResult.Error.ToString();

            try
            {
                var i = Softsensor.SearchSensor(BlueService.globalVariables.gSoftsensor, BlueService.globalVariables.NO_OF_SOFTSENSOREN, stCommand[1]);
                if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_SOFTSENSOREN))
                {
                    // Clears both the active and running flags and stamps the stop time.
                    BlueService.globalVariables.gSoftsensor[i].bState = false;
                    BlueService.globalVariables.gSoftsensor[i].bRunning = false;
                    BlueService.globalVariables.gSoftsensor[i].Time =
                        DateTime.Now;
                    result = "OK";
                }
            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.StopSoftSensor() triggered an Exception!", e);
                result = "Error";
            }
            ss.WriteString(result);
            #endregion
        }


        /// <summary>
        /// Deletes the interface named in token 1. Any BACCom bound to the same port name is
        /// cleared with it. An unknown name leaves result empty, so an empty string is sent.
        /// </summary>
        private static void Delinterface(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result = "";

            try
            {
                var i = InterfaceProperty.SearchInterface(
                    BlueService.globalVariables.gComInterface,
                    BlueService.globalVariables.NO_OF_INTERFACES,
                    stCommand[1]);

                if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_INTERFACES))
                {
                    // The BACCom is looked up before the interface is replaced, because the lookup
                    // needs the interface's port name, which the new CommInterface no longer
                    // holds.
                    var i2 = BACCom.FindBACCom(
                        BlueService.globalVariables.gBACCom,
                        BlueService.globalVariables.NO_OF_BACCOM,
                        BlueService.globalVariables.gComInterface[i].Config.stComPortName);

                    // FindBACCom returns −1 when no BACCom uses that port.
                    if (i2 != -1)
                    {
                        BlueService.globalVariables.gBACCom[i2] = new BACCom();
                    }

                    // The slot gets a fresh CommInterface instead of being removed, so the array
                    // keeps its length and the other indexes stay valid.
                    BlueService.globalVariables.gComInterface[i] = new CommInterface();
                    
                    BlueService.GbSave = true;
                    result = "OK";
                }
            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.DelInterface() triggered an Exception!", e);
                result = "Error";
            }
            ss.WriteString(result);
            #endregion
        }

        /// <summary>
        /// Restarts the interface named in token 1. For a BACCom interface it also requests a full
        /// rescan of the attached BACCom. An unknown name leaves result empty.
        /// </summary>
        private static void Resetinterface(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result = "";

            try
            {
                var interfaceIndex = InterfaceProperty.SearchInterface(
                    BlueService.globalVariables.gComInterface,
                    BlueService.globalVariables.NO_OF_INTERFACES,
                    stCommand[1]);

                // Only a negative result is rejected. The search is relied on to return indexes
                // below NO_OF_INTERFACES.
                if (interfaceIndex >= 0)
                {
                    // The restart comes first, so the rescan flag set below acts on the freshly
                    // restarted interface.
                    BlueService.RestartInterface(interfaceIndex);

                    if (BlueService.globalVariables.gComInterface[interfaceIndex].Config.iIntType == InterfaceType.BACCom)
                    {
                        var index = BACCom.FindBACCom(
                            BlueService.globalVariables.gBACCom,
                            BlueService.globalVariables.NO_OF_BACCOM,
                            BlueService.globalVariables.gComInterface[interfaceIndex].Config.stComPortName);

                        if (index >= 0)
                        {
                            BlueService.globalVariables.gBACCom[index].bScanall = true;
                        }
                    }
                    
                    result = "OK";
                }
            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.Resetinterface() triggered an Exception!", e);
                result = "Error";
            }
            ss.WriteString(result);
            #endregion
        }


        /// <summary>
        /// Replies with the four-part version of the executing assembly, for example
        /// "major.minor.build.revision".
        /// </summary>
        private static void Version(StreamStringServer ss)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ss.WriteString(version);
        }


        /// <summary>
        /// Starts a one-point calibration. FindSensor first decides which device list the name in
        /// token 1 belongs to, and the matching list is then searched for the index. Types without
        /// a case here leave result empty.
        /// </summary>
        private static void Onecalib(StreamStringServer ss, string[] stCommand)
        {
            var senFunc = new global::VeldaDor.Sensorfunctions(ref BlueService.globalVariables);
            var sensortype = senFunc.FindSensor(stCommand[1]);

            string result = "";

            switch (sensortype) {
                case Sensorfunctions.SensortypeHw.BlueInOne:
                #region try block BlueInOne

                    try {
                        var i = BlueInOne.SearchBlueInOne(BlueService.globalVariables.gBlueInOne,
                            BlueService.globalVariables.NO_OF_BLUEINONE, stCommand[1]);
                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE)) {
                            // The flag is a request that the device-handling code acts on later.
                            // The reply OK means only that the request was recorded.
                            BlueService.globalVariables.gBlueInOne[i].Data.bDo1Pt = true;
                            result = "OK";
                        }
                    }
                    catch (Exception e) {
                        Log.Warning("PipeHandler.Onecalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }

                    break;

                #endregion

                case Sensorfunctions.SensortypeHw.Single:
                    
                #region try block

                    try {

                        var i = SingleSensor.SearchEinzelSensor(BlueService.globalVariables.gSinglesensor, BlueService.globalVariables.NO_OF_BLUESINGLE,
                                        stCommand[1]);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE))
                        {
                            BlueService.globalVariables.gSinglesensor[i].bDo1Pt = true;
                            result = "OK";
                        }

                    }
                    catch (Exception e) {
                        Log.Warning("PipeHandler.Onecalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                #endregion

                    break;

                // BlueVary needs token 2: "all" flags both channels, "ch1" flags Sensors[0] and
                // "ch2" flags Sensors[1]. Any other text changes nothing but still replies OK. A
                // missing token 2 throws and is caught as Error.
                case Sensorfunctions.SensortypeHw.BlueVary:
                    try {
                        var i = BlueVary.SearchBlueVary(BlueService.globalVariables, stCommand[1]);
                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEVARY)) {
                            if (stCommand[2] == "all") {
                                BlueService.globalVariables.gBlueVary[i].Sensors[0].bDo1Pt = true;
                                BlueService.globalVariables.gBlueVary[i].Sensors[1].bDo1Pt = true;
                            }
                            else if (stCommand[2] == "ch1") {
                                BlueService.globalVariables.gBlueVary[i].Sensors[0].bDo1Pt = true;
                            }
                            else if (stCommand[2] == "ch2") {
                                BlueService.globalVariables.gBlueVary[i].Sensors[1].bDo1Pt = true;
                            }

                            result = "OK";
                        }
                    }
                    catch (Exception e) {
                        Log.Warning("PipeHandler.Onecalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }

                    break;
            }

            // Disposed after the switch, so every case path runs first.
            senFunc.Dispose();
            ss.WriteString(result);
        }

        /// <summary>
        /// Starts a two-point calibration for one channel. Token 1 is the name and token 2 the
        /// channel index. Each case writes its own reply, and sensor types without a case reply
        /// Error. A non-numeric channel, or one outside the channel array, throws and is caught as
        /// Error.
        /// </summary>
        private static void Twocalib(StreamStringServer ss, string[] stCommand)
        {
            var senFunc = new global::VeldaDor.Sensorfunctions(ref BlueService.globalVariables);
            var sensortype = senFunc.FindSensor(stCommand[1]);
            string result = "";

            switch (sensortype)
            {
                default:
                    ss.WriteString(NamedPipeStreamResult.Error.ToString());
                    break;

                case Sensorfunctions.SensortypeHw.BlueInOne:

#region try block

                    try
                    {
                        
                        var i = BlueInOne.SearchBlueInOne(BlueService.globalVariables.gBlueInOne, BlueService.globalVariables.NO_OF_BLUEINONE, stCommand[1]);
                        var i2 = Convert.ToInt16(stCommand[2]);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE))
                        {
                            // The channel token picks the BlueChannel entry. For example, "TWO
                            // Tank1 1" flags BlueChannel[1].
                            BlueService.globalVariables.gBlueInOne[i].Data.BlueChannel[i2].bDo2Point = true;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.Twocalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

                case Sensorfunctions.SensortypeHw.BlueVary:
#region try block

                    try
                    {
                        var i = BlueVary.SearchBlueVary(BlueService.globalVariables, stCommand[1]);
                        var i2 = Convert.ToInt16(stCommand[2]);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEVARY))
                        {
                            // BlueVary uses an int field, and −1 is the value that requests the
                            // calibration.
                            BlueService.globalVariables.gBlueVary[i].Sensors[i2].iDo2Point = -1;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.Twocalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

                case Sensorfunctions.SensortypeHw.Single:
#region try block

                    try
                    {
                        var i = SingleSensor.SearchEinzelSensor(BlueService.globalVariables.gSinglesensor,
                                      BlueService.globalVariables.NO_OF_BLUESINGLE, stCommand[1]);
                        // The channel is parsed only to validate it. A single sensor has one flag,
                        // so the number itself is not used.
                        Convert.ToInt16(stCommand[2]);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE))
                        {
                            BlueService.globalVariables.gSinglesensor[i].bDo2Point = true;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.Twocalib() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

            }
            
        }

        /// <summary>
        /// Sets the reference value for a two-point calibration. The tokens are name, channel and
        /// value, and the value is parsed with the invariant culture, for example "7.5". As in
        /// Twocalib, each case writes its own reply and unknown types reply Error.
        /// </summary>
        private static void TwocalibValue(StreamStringServer ss, string[] stCommand)
        {
            var senFunc = new global::VeldaDor.Sensorfunctions(ref BlueService.globalVariables);
            var sensortype = senFunc.FindSensor(stCommand[1]);

            string result = "";

            switch (sensortype)
            {
                default:
                    ss.WriteString(NamedPipeStreamResult.Error.ToString());
                    break;

                case Sensorfunctions.SensortypeHw.BlueInOne:
#region try block

                    try
                    {
                        var i = BlueInOne.SearchBlueInOne(BlueService.globalVariables.gBlueInOne, BlueService.globalVariables.NO_OF_BLUEINONE, stCommand[1]);
                        var i2 = Convert.ToInt16(stCommand[2]);
                        var fl2Point = Convert.ToSingle(stCommand[3], invariantCulture);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE))
                        {
                            // Only the value is stored. Starting the calibration itself is the job
                            // of TWO.
                            BlueService.globalVariables.gBlueInOne[i].Data.BlueChannel[i2].fl2PointCalibValue = fl2Point;
                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.TwocalibValue() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

                case Sensorfunctions.SensortypeHw.BlueVary:
#region try block

                    try
                    {
                        var i = BlueVary.SearchBlueVary(BlueService.globalVariables, stCommand[1]);
                        var i2 = Convert.ToInt16(stCommand[2]);
                        var fl2Point = Convert.ToSingle(stCommand[3], invariantCulture);

                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEVARY))
                        {
                            BlueService.globalVariables.gBlueVary[i].Sensors[i2].fl2PointCalibValue = fl2Point;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.TwocalibValue() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

                case Sensorfunctions.SensortypeHw.Single:
#region try block

                    try
                    {
                        var i = SingleSensor.SearchEinzelSensor(BlueService.globalVariables.gSinglesensor, BlueService.globalVariables.NO_OF_BLUESINGLE,
                                        stCommand[1]);
                        // The channel is validated by parsing but not used, because a single
                        // sensor has one reference value.
                        Convert.ToInt16(stCommand[2]);
                        var fl2Point = Convert.ToSingle(stCommand[3], invariantCulture);
                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE))
                        {
                            BlueService.globalVariables.gSinglesensor[i].fl2PointCalibValue = fl2Point;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.TwocalibValue() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    ss.WriteString(result);
                    break;

#endregion

            }

        }

        /// <summary>
        /// Requests a new Modbus address. Token 1 is the name and token 2 the address. Both device
        /// types accept 1 to 243 inclusive. For example, 0 or 244 leaves result empty and sends an
        /// empty string. Types without a case also send an empty string.
        /// </summary>
        private static void Newid(StreamStringServer ss, string[] stCommand)
        {
            var senFunc = new global::VeldaDor.Sensorfunctions(ref BlueService.globalVariables);
            var sensortype = senFunc.FindSensor(stCommand[1]);

            string result = "";

            switch (sensortype)
            {
                case Sensorfunctions.SensortypeHw.BlueInOne:
#region try block

                    try
                    {
                        var i = BlueInOne.SearchBlueInOne(BlueService.globalVariables.gBlueInOne, BlueService.globalVariables.NO_OF_BLUEINONE, stCommand[1]);
                        var i2 = Convert.ToInt16(stCommand[2]);
                        // The new address goes into a separate field, and bNewData marks it for
                        // the device thread. The current address stays in use until that thread
                        // acts.
                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE && ((i2 > 0) && (i2 <= 243))))
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.iModbusAddresnew = i2;
                            BlueService.globalVariables.gBlueInOne[i].Data.bNewData = true;
                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.Newid() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    break;
#endregion

                case Sensorfunctions.SensortypeHw.BlueVCount:
#region try block

                    try
                    {
                        var i = BlueVCount.FindSensor(BlueService.globalVariables, stCommand[1]);
                        // Convert.ToUInt16 rejects negative text with an exception, which is
                        // caught as Error.
                        var id = Convert.ToUInt16(stCommand[2]);
                        if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_VCOUNT && ((id > 0) && (id <= 243))))
                        {
                            BlueService.globalVariables.gVCount[i].iModbusAddress_new = id;

                            result = "OK";
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Warning("PipeHandler.Newid() case: " + sensortype + " triggered an Exception!", e);
                        result = "Error";
                    }
                    break;
#endregion

            }
            ss.WriteString(result);
        }

        /// <summary>
        /// Stores one 32-bit value in the two-level key table. Token 1 picks the outer entry and
        /// token 2 the inner one. Values outside 0 to 4294967295, non-numeric tokens and indexes
        /// outside the tables all throw and reply Error.
        /// </summary>
        private static void Keyconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            string result;
            try
            {

                var k = Convert.ToInt16(stCommand[1]);
                var kk = Convert.ToInt16(stCommand[2]);
                var key = Convert.ToUInt32(stCommand[3]);
                BlueService.globalVariables.gKey.Keys[k].Keys[kk] = key;
                result = "OK";
                BlueService.GbSave = true;

            }
            catch (Exception e)
            {
                Log.Warning("PipeHandler.Keyconfig() triggered an Exception!", e);
                result = "Error";
            }
            ss.WriteString(result);
            #endregion
        }
        
        /// <summary>
        /// Changes one field of a soft sensor from "&lt;index&gt; &lt;field&gt; &lt;payload&gt;".
        /// The payload keeps its spaces, so a FORMULA can be a whole expression. Fewer than three
        /// parts, or a non-numeric index, throws before any reply. The reply is OK unless
        /// parametersOk was set, in which case tmp is sent.
        /// </summary>
        private static void Softsensorconfig(StreamStringServer streamStringServer, string stCommand)
        {
            var parametersOk = false;

            var commandParts = stCommand.Split(new[] {' '}, 3);
            var indexSoftsensor = int.Parse(commandParts[0]);
            var changeSubcommand = commandParts[1];
            var payload = commandParts[2];
            // By default tmp holds the character count of the remainder. For example, "0 X y"
            // gives "5". This is the reply for a rejected command.
            var tmp = stCommand.Length.ToString();

            // Length here counts characters of the remainder, not parts, so any remainder of four
            // or more characters passes.
            if (indexSoftsensor >= 0 && indexSoftsensor < BlueService.globalVariables.NO_OF_SOFTSENSOREN && stCommand.Length >= 4)
            {
                // Field names are matched in upper case, so "name" and "NAME" are the same.
                var subcommand = changeSubcommand.ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        tmp = payload;
                        BlueService.globalVariables.gSoftsensor[indexSoftsensor].stName = payload;
                        BlueService.GbSave = true;
                        break;
                    case "FORMULA":
                        BlueService.globalVariables.gSoftsensor[indexSoftsensor].stFormula = payload;
                        BlueService.GbSave = true;
                        break;
                    case "PLUGIN":
                        BlueService.globalVariables.gSoftsensor[indexSoftsensor].stPlugin = payload;
                        BlueService.GbSave = true;
                        break;
                    case "PARAMETER_NO":
                        try {
                            // Convert.ToInt16 limits the count to −32768 to 32767. Bad text is
                            // only logged, and the command still replies OK.
                            var num = Convert.ToInt16(payload);
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].iParameter = num;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "VALUE_NO":
                        try {
                            short num = Convert.ToInt16(payload);
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].iValues = num;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "SENSORTYPE":
                        try {
                            short num = Convert.ToInt16(payload);
                            // The number is cast to Sensortype without checking that such a member
                            // exists.
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].Sensortype = (Sensortype) num;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "MIN":
                        try {
                            var flwert = 0.0f;
                            flwert = float.Parse(payload, invariantCulture);
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "MAX":
                        try {
                            var flwert = 0.0f;
                            flwert = float.Parse(payload, invariantCulture);
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "UNIT":
                        try {
                            BlueService.globalVariables.gSoftsensor[indexSoftsensor].stUnit = payload;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e) {
                            Log.Warning("PipeHandler.Softsensorconfig() case: " + changeSubcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "FERMENTER":
                        BlueService.globalVariables.gSoftsensor[indexSoftsensor].stFermenter = payload;
                        BlueService.GbSave = true;
                        break;

                    // Nested format "<paramNo> <field> <value>". For example, "0 PARAMETER 2
                    // DEFAULT 1.5" sets Parameter[2].dfDefault of soft sensor 0 to 1.5. A paramNo
                    // outside the Parameter array throws out of this method and gets no reply.
                    case "PARAMETER":
                    {
                        var parametersParts = payload.Split(new[] {' '}, 3);
                        var paramNo = int.Parse(parametersParts[0]);
                        var paramSubcommand = parametersParts[1];
                        var paramPayload = parametersParts[2];
                        switch (paramSubcommand.ToUpper())
                        {
                            case "NAME":
                                BlueService.globalVariables.gSoftsensor[indexSoftsensor].Parameter[paramNo].stName = paramPayload;
                                BlueService.GbSave = true;
                                break;
                            case "DEFAULT":
                                try {
                                    var flwert = 0.0f;
                                    // NumberStyles.Float also accepts exponents, for example
                                    // "1e-3".
                                    flwert = float.Parse(paramPayload, NumberStyles.Float, invariantCulture);
                                    BlueService.globalVariables.gSoftsensor[indexSoftsensor].Parameter[paramNo].dfDefault =
                                        flwert;
                                    BlueService.GbSave = true;
                                }
                                catch (Exception exception) {
                                    Log.Warning("PipeHandler.Softsensorconfig case: " + changeSubcommand + " subcase: " +
                                                     paramSubcommand + " value: " + paramPayload + " triggered an Exception!", exception);
                                    // A parse failure here switches the reply to tmp instead of
                                    // OK.
                                    parametersOk = true;
                                }

                                break;
                            case "VALUE":
                                try {
                                    var flwert = 0.0f;
                                    flwert = float.Parse(paramPayload, NumberStyles.Float, invariantCulture);
                                    BlueService.globalVariables.gSoftsensor[indexSoftsensor].Parameter[paramNo].dfParameter =
                                        flwert;
                                    BlueService.GbSave = true;
                                }
                                catch (Exception exception) {
                                    Log.Warning("PipeHandler.Softsensorconfig case: " + changeSubcommand + " subcase: " +
                                                     paramSubcommand + " value: " + paramPayload + " triggered an Exception!", exception);
                                    parametersOk = true;
                                }

                                break;
                            case "SENSOR":
                                BlueService.globalVariables.gSoftsensor[indexSoftsensor].Parameter[paramNo].stSensor = paramPayload;
                                BlueService.GbSave = true;
                                break;
                            case "TYPE":
                                // Any text other than CONSTANT or VARIABLE keeps the Constant
                                // default.
                                var PType = Parametertype.Constant;
                                switch (paramPayload.ToUpper())
                                {
                                    case "CONSTANT":
                                        PType = Parametertype.Constant;
                                        break;
                                    case "VARIABLE":
                                        PType = Parametertype.Variable;
                                        break;
                                }

                                BlueService.globalVariables.gSoftsensor[indexSoftsensor].Parameter[paramNo].Type = PType;
                                BlueService.GbSave = true;
                                break;
                        }
                    }
                        break;

                    // Nested format "<valueNo> <field> <value>". Only COLOR is handled, and other
                    // field names change nothing.
                    case "VALUE":
                    {
                        var valuesParts = payload.Split(new[] {' '}, 3);
                        var valueNo = int.Parse(valuesParts[0]);
                        var valuesSubcommand = valuesParts[1];
                        var valuesPayload = valuesParts[2];
                        switch (valuesSubcommand.ToUpper())
                        {
                            case "COLOR":
                                BlueService.globalVariables.gSoftsensor[indexSoftsensor].Values[valueNo].stColValue =
                                    valuesPayload;
                                BlueService.GbSave = true;
                                break;
                        }
                    }
                        break;
                }
            }
            else
            {
                // Reached for an index outside 0 to NO_OF_SOFTSENSOREN−1 or a remainder shorter
                // than four characters.
                parametersOk = true;
            }

            if (parametersOk) {
                streamStringServer.WriteString(tmp);
            }
            else {
                streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
            }
        }

        /// <summary>
        /// Changes one BlueInOne field from the tokens "&lt;index&gt; &lt;field&gt; &lt;value&gt;".
        /// Only token 3 is read as the value, so "NAME Tank A" stores "Tank". A non-numeric index
        /// throws before the try and gets no reply. On error the reply is the token count,
        /// otherwise OK.
        /// </summary>
        private static void BlueinoneConfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            string result;
            // Convert.ToInt16 is outside any try, so bad text ends the method with an exception.
            var i = Convert.ToInt16(stCommand[1]);
            // Default error reply is the token count. For example, a three-token command replies
            // "3".
            result = stCommand.Length.ToString();

            // At least four tokens are needed so that stCommand[3] exists in every case.
            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gBlueInOne[i].Preferences.stName = stCommand[3];
                        // Fields that affect how the device is addressed also set bRefreshAll, so
                        // its data is read again. Colour and range fields do not.
                        BlueService.globalVariables.gBlueInOne[i].Data.bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "INTERFACE":
                        BlueService.globalVariables.gBlueInOne[i].Preferences.stPort = stCommand[3];
                        BlueService.globalVariables.gBlueInOne[i].Data.bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "COMLINENUMBER":
                        // int.Parse is not guarded here, so a non-numeric line number throws out
                        // of the method.
                        BlueService.globalVariables.gBlueInOne[i].Preferences.ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.globalVariables.gBlueInOne[i].Data.bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "ID":

                        try
                        {
                            var iMod = 0;
                            iMod = int.Parse(stCommand[3]);

                            // A Modbus ID must fit in one byte, 0 to 255. For example, 300 sets
                            // bError and the reply becomes the token count.
                            if ((iMod >= 0) && (iMod < 256))
                            {
                                BlueService.globalVariables.gBlueInOne[i].Preferences.iModbusID = iMod;
                                BlueService.globalVariables.gBlueInOne[i].Data.bRefreshAll = true;
                                BlueService.GbSave = true;
                            }
                            else
                            {
                                bError = true;
                            }
        

                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                            
                        }

                        break;

                    case "PREFID":
                    {
                        var iPrefID = 0;
                        try
                        {
                            iPrefID = int.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        // Same one-byte range as ID.
                        if ((iPrefID >= 0) && (iPrefID < 256))
                        {
                            BlueService.globalVariables.gBlueInOne[i].Preferences.iPrefID = iPrefID;
                            BlueService.globalVariables.gBlueInOne[i].Data.bRefreshAll = true;

                            BlueService.GbSave = true;
                        }
                        else
                        {
                            bError = true;
                        }
                    }

                        break;
                    case "SENSORTYPE":

                        try
                        {
                            var senstyp = Convert.ToInt16(stCommand[3]);
                            // The number is cast without checking that such a Sensortype member
                            // exists.
                            BlueService.globalVariables.gBlueInOne[i].Preferences.Sensortype =
                                (Sensortype) senstyp;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = 0.0f;
                            // The invariant culture means the decimal separator is always '.'.
                            flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gBlueInOne[i].Preferences.flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = 0.0f;
                            flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gBlueInOne[i].Preferences.flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Preferences.stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "FERMENTER":

                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Preferences.stFermenter = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_CO2":
                        try
                        {
                            // BlueChannel[0] carries the CO2 colour and BlueChannel[1] the O2
                            // colour.
                            BlueService.globalVariables.gBlueInOne[i].Data.BlueChannel[0].stColor = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_O2":
                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.BlueChannel[1].stColor = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_HUMABS":
                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.stColHumAbs = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_HUMREL":
                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.stColHumRel = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_PRESSURE":
                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.stColPressure = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_TEMPERATURE":
                        try
                        {
                            BlueService.globalVariables.gBlueInOne[i].Data.stColTemperature = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.BlueinoneConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }

            // Replies with result on error, which is the token count, and with OK otherwise. The
            // name stored in result by the NAME case is overwritten with OK.
            if (bError) {
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }

            #endregion
        }

        /// <summary>
        /// BlueVary counterpart of BlueinoneConfig, with the same token format, the same
        /// token-count reply on error and the same unguarded index parse. Unknown fields are logged
        /// by the default case and still reply OK.
        /// </summary>
        private static void BlueVaryConfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            string result;
            var i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEVARY) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gBlueVary[i].Controller.stName = stCommand[3];
                        BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                        BlueService.GbSave = true;
                        break;
                    // PORT and INTERFACE both write stPort. They differ only in what result holds,
                    // and on success that is replaced by OK anyway.
                    case "PORT":
                        result = stCommand[3];
                        BlueService.globalVariables.gBlueVary[i].Controller.stPort = stCommand[3];
                        BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                        BlueService.GbSave = true;
                        break;

                    case "INTERFACE":
                        BlueService.globalVariables.gBlueVary[i].Controller.stPort = stCommand[3];
                        BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                        BlueService.GbSave = true;
                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gBlueVary[i].Controller.ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "ID":
                        {
                            var iMod = 0;
                            try
                            {
                                iMod = int.Parse(stCommand[3]);
                            }
                            catch (Exception e)
                            {
                                Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                            }

                            if ((iMod >= 0) && (iMod < 256))
                            {
                                // After the 0 to 255 check, the value always fits the 16-bit
                                // field.
                                BlueService.globalVariables.gBlueVary[i].Controller.iModbusID = Convert.ToUInt16(iMod);
                                BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                                BlueService.GbSave = true;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                        break;

                    case "IPPORT":
                    {
                        var iMod = 0;
                        try
                        {
                            iMod = int.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        // Convert.ToUInt16 throws for values outside 0 to 65535, and that
                        // exception leaves the method without a reply.
                        BlueService.globalVariables.gBlueVary[i].Controller.iPort = Convert.ToUInt16(iMod);
                        BlueService.globalVariables.gBlueVary[i].Controller.bRefreshAll = true;
                        BlueService.GbSave = true;
                    }

                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var senstyp = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gBlueVary[i].Controller.Sensortype =
                                (Sensortype) senstyp;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "INTERFACETYPE":

                        try
                        {
                            var senstyp = Convert.ToInt16(stCommand[3]);
                            // The number is cast to BlueVaryInterface without a range check.
                            BlueService.globalVariables.gBlueVary[i].Controller.Interfacetype = (VeldaDor.BlueVaryInterface) senstyp;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;


                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gBlueVary[i].Controller.flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gBlueVary[i].Controller.flMaximum = flwert;
                            BlueService.GbSave = true;

                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "FERMENTER":

                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stFermenter = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_CH0":
                        try
                        {
                            // COLOR_CH0 to COLOR_CH3 map to Sensors[0] to Sensors[3].
                            BlueService.globalVariables.gBlueVary[i].Sensors[0].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_CH1":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Sensors[1].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_CH2":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Sensors[2].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_CH3":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Sensors[3].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_PRESSURE":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stColorPressure = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_ABSHUM":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stColorAbsHum = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_RELHUM":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stColorRelHum = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;

                    case "COLOR_TEMPERATURE":
                        try
                        {
                            BlueService.globalVariables.gBlueVary[i].Controller.stColorTemperature = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("Unexpected exception handling command string: " + String.Join("|", stCommand), e);
                        }

                        break;
                    default:
                        Log.Warning("Unexpected command string: " + String.Join("|", stCommand));
                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (bError) {
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }

            #endregion
        }

        /// <summary>
        /// Changes one Hamilton sensor field from "&lt;index&gt; &lt;field&gt; &lt;value&gt;". The
        /// replies follow the same rule: OK unless bError, otherwise the token count.
        /// </summary>
        private static void HamiltonConfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;

            i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_HAMILTON) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gHamilton[i].stName = stCommand[3];
                        BlueService.GbSave = true;

                        break;

                    case "INTERFACE":
                        BlueService.globalVariables.gHamilton[i].stComPort = stCommand[3];
                        BlueService.GbSave = true;

                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gHamilton[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        
                        break;

                    case "ID":

                    {

                        // uint.Parse rejects negative text, so only 0 to 255 passes the range
                        // check.
                        uint iMod = 0;
                        try
                        {
                            iMod = uint.Parse(stCommand[3]);
                        }
                        catch(Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }
                        if ((iMod >= 0) && (iMod < 256))
                        {
                            BlueService.globalVariables.gHamilton[i].iModbusAddress = iMod;
                            BlueService.GbSave = true;
                        }
                        else
                        {
                            bError = true;
                        }

                    }

                        break;

                    case "RFID":

                    {
                        // UInt64.MaxValue marks a failed parse. As a result, that exact value can
                        // never be stored as an RFID address and replies with the token count
                        // instead.
                        var lrfwert = UInt64.MaxValue;
                        try
                        {
                            lrfwert = UInt64.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }
                        if (lrfwert != UInt64.MaxValue)
                        {
                            BlueService.globalVariables.gHamilton[i].lrfAddress = lrfwert;
                            BlueService.GbSave = true;
                        }
                        else
                        {
                            bError = true;
                        }

                    }
                    break;
                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gHamilton[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "TYPE":

                        try
                        {
                            var type = Convert.ToInt16(stCommand[3]);
                            // The number is cast to HamType without a range check.
                            BlueService.globalVariables.gHamilton[i].Type = (HamType) type;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "FERMENTER":

                        try
                        {
                            BlueService.globalVariables.gHamilton[i].stFermenter = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_1":
                        try
                        {
                            // COLOR_1 to COLOR_3 map to Values[0] to Values[2].
                            BlueService.globalVariables.gHamilton[i].Values[0].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_2":
                        try
                        {
                            BlueService.globalVariables.gHamilton[i].Values[1].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_3":
                        try
                        {
                            BlueService.globalVariables.gHamilton[i].Values[2].stColValue = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.HamiltonConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (!bError)
            {
                result = NamedPipeStreamResult.OK.ToString();
            }
            ss.WriteString(result);
            #endregion
        }
        
        /// <summary>
        /// Changes one volume-count sensor field. It has the same layout as HamiltonConfig, but its
        /// limits are parsed as double rather than float.
        /// </summary>
        private static void VCountConfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;

            i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_VCOUNT) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gVCount[i].stName = stCommand[3];
                        BlueService.GbSave = true;

                        break;

                    case "INTERFACE":
                        BlueService.globalVariables.gVCount[i].stComPort = stCommand[3];
                        BlueService.GbSave = true;

                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gVCount[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        
                        break;

                    case "ID":

                        {

                            // Same one-byte address rule as HamiltonConfig. This changes the
                            // configured address directly, unlike NEWID, which writes a pending
                            // one.
                            uint iMod = 0;
                            try
                            {
                                iMod = uint.Parse(stCommand[3]);
                            }
                            catch (Exception e)
                            {
                                Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                            }
                            if ((iMod >= 0) && (iMod < 256))
                            {
                                BlueService.globalVariables.gVCount[i].iModbusAddress = iMod;
                                BlueService.GbSave = true;
                            }
                            else
                            {
                                bError = true;
                            }

                        }

                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gVCount[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                        
                    case "FERMENTER":

                        try
                        {
                            BlueService.globalVariables.gVCount[i].stFermenter = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_VOLUME":
                        try
                        {
                            BlueService.globalVariables.gVCount[i].stColVolume = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_PRESSURE":
                        try
                        {
                            BlueService.globalVariables.gVCount[i].stColPressure = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLOR_TEMPERATURE":
                        try
                        {
                            BlueService.globalVariables.gVCount[i].stColTemperature = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            // Parsed as double with the invariant culture, because dfmin and dfmax
                            // are double fields.
                            var flwert = double.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gVCount[i].dfmin = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = double.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gVCount[i].dfmax = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }
                        
                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gVCount[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.VCountConfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                }
            }
            else
            {
                bError = true;
            }

            if (!bError)
            {
                result = NamedPipeStreamResult.OK.ToString();
            }
            ss.WriteString(result);
            #endregion
        }

        /// <summary>
        /// Runs two switches over the same tokens. The first needs at least four tokens and sets
        /// fields. The second needs at least three and handles actions. For example, "SINGLECONFIG
        /// 0 RESET" skips the first switch and sets bReset in the second. Only the second check's
        /// else sets bError for a short command or a bad index.
        /// </summary>
        private static void Singleconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;

            i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gSinglesensor[i].stName = stCommand[3];
                        BlueService.globalVariables.gSinglesensor[i].bRefreshAll = true;

                        BlueService.GbSave = true;

                        break;

                    case "INTERFACE":

                        BlueService.globalVariables.gSinglesensor[i].stPort = stCommand[3];
                        BlueService.globalVariables.gSinglesensor[i].bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "COMLINENUMBER":
                        {
                            // Not guarded, so a non-numeric line number throws out of the method
                            // without a reply.
                            var lineNumber = int.Parse(stCommand[3]);
                            BlueService.globalVariables.gSinglesensor[i].ComLineNumber = lineNumber;
                        }

                        BlueService.globalVariables.gSinglesensor[i].bRefreshAll = true;
                        BlueService.GbSave = true;

                        break;

                    case "PREFID":

                        try
                        {
                            // Unlike most fields, a parse failure here sets bError, so the client
                            // gets the token count.
                            var ID = int.Parse(stCommand[3]);
                            BlueService.globalVariables.gSinglesensor[i].iPrefSensorID = ID;
                            BlueService.globalVariables.gSinglesensor[i].bRefreshAll = true;
                            
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                            bError = true;
                        }

                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gSinglesensor[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var fl_wert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gSinglesensor[i].flMinimum = fl_wert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var fl_wert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gSinglesensor[i].flMaximum = fl_wert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gSinglesensor[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "FERMENTER":
                        BlueService.globalVariables.gSinglesensor[i].stFermenter = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COLORVALUE":
                        BlueService.globalVariables.gSinglesensor[i].stColValue = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COLORPRESSURE":
                        BlueService.globalVariables.gSinglesensor[i].stColPressure = stCommand[3];
                        BlueService.GbSave = true;
                        break;
                }
            }

            // The action switch runs after the field switch, for every command with three or more
            // tokens.
            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE) && (stCommand.Length >= 3))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    // Format "<index> TWOVALUE <channel> <value>". The channel is only validated,
                    // and the value goes into the pending field marked by bNewData.
                    case "TWOVALUE":

                        try
                        {
                            // The parse result is discarded. A non-numeric channel still throws
                            // and sets bError.
                            short.Parse(stCommand[3]);
                            var fl2Point = float.Parse(stCommand[4], invariantCulture);
                            BlueService.globalVariables.gSinglesensor[i].fl2PointCalibValue_new = fl2Point;
                            BlueService.globalVariables.gSinglesensor[i].bNewData = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                            bError = true;
                        }

                        break;

                    case "BUFFERSIZE":

                        try
                        {
                            // The buffer size goes into a pending field, like TWOVALUE, so the
                            // device thread sends it later.
                            var iBuffer = short.Parse(stCommand[3]);
                            BlueService.globalVariables.gSinglesensor[i].iBufferSize_new = iBuffer;
                            BlueService.globalVariables.gSinglesensor[i].bNewData = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                            bError = true;
                        }

                        break;

                    case "RESET":

                        try
                        {
                            BlueService.globalVariables.gSinglesensor[i].bReset = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Singleconfig() case: " + subcommand + " triggered an Exception!", e);
                            bError = true;
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (bError) {
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }

            #endregion
        }

        /// <summary>
        /// Changes one scale field from "&lt;index&gt; &lt;field&gt; &lt;value&gt;". Here RESET
        /// also needs a fourth token, and it sets the tare flag.
        /// </summary>
        private static void Scaleconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_SCALE) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (stCommand[2].ToUpper())
                {
                    case "NAME":
                        result = stCommand[3];
                        BlueService.globalVariables.gScale[i].stName = stCommand[3];

                        BlueService.GbSave = true;

                        break;

                    case "INTERFACE":
                        BlueService.globalVariables.gScale[i].stComport = stCommand[3];
                        BlueService.GbSave = true;

                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gScale[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;

                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gScale[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Scaleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gScale[i].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Scaleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gScale[i].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Scaleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gScale[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Scaleconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "FERMENTER":
                        BlueService.globalVariables.gScale[i].stFermenter = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COLORVALUE":
                        BlueService.globalVariables.gScale[i].stColValue = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "SCALETYPE":
                        // Stored as text, with no check against any list of scale types.
                        BlueService.globalVariables.gScale[i].ScaleType = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "RESET":

                        try
                        {
                            BlueService.globalVariables.gScale[i].bTara = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Scaleconfig() case: " + subcommand + " triggered an Exception!", e);
                            bError = true;
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (bError)
            {
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }

        /// <summary>
        /// Replaces one Sierra entry from JSON taken from token 4. Tokens 2 and 3 are not read.
        /// Because the command is split at every space, the JSON must contain no spaces. Any
        /// failure, including a bad index or a missing token, replies Error.
        /// </summary>
        private static void SierraConfig(StreamStringServer ss, string[] stCommand)
        {
            #region Cast Exception Handling
            try
            {

            #endregion
                var index = int.Parse(stCommand[1]);
                // Cloned into the array slot through ref, as in CustomModbusConfig.
                Sierra.Clone(
                    Sierra.DeserializeFromJson(stCommand[4]),
                    ref BlueService.globalVariables.gSierra[index]);

                ss.WriteString(NamedPipeStreamResult.OK.ToString());

                BlueService.GbSave = true;
                #region Cast Exception Handling
            }
            catch (Exception e)
            {
                Log.Information("Exception", e);
                ss.WriteString(NamedPipeStreamResult.Error.ToString());
            }
            #endregion
        }

        /// <summary>
        /// Changes one cryostat field from "&lt;index&gt; &lt;field&gt; &lt;payload&gt;", split
        /// into at most three parts. Fewer parts, or a non-numeric index, throws before any reply.
        /// As in Softsensorconfig, parametersOk set to true means the reply is tmp instead of OK.
        /// </summary>
        private static void Kryoconfig(StreamStringServer streamStringServer, string stCommand)
        {

            var parametersOk = false;

            var commandParts = stCommand.Split(new[] {' '}, 3);
            var indexKryo = int.Parse(commandParts[0]);
            var subcommand = commandParts[1];
            var payload = commandParts[2];

            // Default failure reply is the character count of the remainder. Most cases overwrite
            // tmp with the payload, but it is sent only when parametersOk is set.
            var tmp = stCommand.Length.ToString();
            // An index outside 0 to NO_OF_KRYO−1 skips the switch, and the else below sets
            // parametersOk.
            if (indexKryo >= 0 && indexKryo < BlueService.globalVariables.NO_OF_KRYO) {
                switch (subcommand.ToUpper())
                {
                    case "NAME": {

                            tmp = payload;
                            BlueService.globalVariables.gKryo[indexKryo].stName = payload;
                            BlueService.GbSave = true;
                        }
                        break;

                    case "PORT":
                        {
                            
                            tmp = payload;
                            BlueService.globalVariables.gKryo[indexKryo].stPort = payload;
                            BlueService.GbSave = true;
                        }

                        break;

                    case "COMLINENUMBER":
                    {
                        tmp = payload;
                        BlueService.globalVariables.gKryo[indexKryo].ComLineNumber = int.Parse(payload);
                        BlueService.GbSave = true;
                    }

                        break;

                    case "IP":
                        
                            tmp = payload;
                            // IP and PORT both store into stPort, so the last one received wins.
                            BlueService.globalVariables.gKryo[indexKryo].stPort = payload;
                            BlueService.GbSave = true;
                        

                        break;

                    case "PORTTYPE":
                        
                            tmp = payload;
                            // Converts the text through Kryostat.StringToType. What that returns
                            // for unknown text depends on that helper.
                            BlueService.globalVariables.gKryo[indexKryo].Porttype = Kryostat.StringToType(payload);
                            BlueService.GbSave = true;
                        

                        break;


                    case "TYPE":

                    {
                        try
                        {
                            // Only this field and SETPOINT report a failure back to the client, by
                            // setting parametersOk.
                            BlueService.globalVariables.gKryo[indexKryo].Protocol = Kryostat.StringToProtocol(payload);
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                            parametersOk = true;
                        }
                    }


                        break;

                    case "SETPOINT":

                        try
                        {
                            // Parsed with the current culture, not the invariant one. A decimal
                            // point may therefore be read differently on a machine with another
                            // locale.
                            var setpoint = float.Parse(payload);
                            // Stored as a new setpoint value for the cryostat code to pick up, not
                            // as the active setpoint.
                            BlueService.globalVariables.gKryo[indexKryo].dfSetpointNew = setpoint;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                            parametersOk = true;
                        }

                        break;

                    case "OUTTYPE":

                        // Uses the Fremdsensor text converter, so cryostats and Fremdsensors share
                        // the same output type names.
                        BlueService.globalVariables.gKryo[indexKryo].OutputType = VeldaDor.Fremdsensor.StringToOuttype(payload);
                        BlueService.GbSave = true;

                        break;

                    case "OUTSOURCE":
                        BlueService.globalVariables.gKryo[indexKryo].stSource = payload;
                        BlueService.GbSave = true;
                        break;

                    case "OUTVALUE":
                    {

                        var outValue = 0.0f;
                        // "NaN" in any letter case stores float.NaN directly, without parsing.
                        if (payload.ToUpper() == "NAN") {
                            outValue = float.NaN;
                            BlueService.globalVariables.gKryo[indexKryo].dfOutValue = outValue;
                            BlueService.GbSave = true;
                        }
                        else {
                            try {
                                // Current-culture parse, as for SETPOINT. A failure is only
                                // logged, and the reply is still OK.
                                outValue = float.Parse(payload);
                                var sen = new Sensor();

       
                                BlueService.globalVariables.gKryo[indexKryo].dfOutValue = outValue;
                                BlueService.GbSave = true;
                            }
                            catch (Exception e) {
                                Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                            }
                        }
                    }

                        break;


                    case "WRITEABLE":
                    {
                        var writeable = false;

                        try
                        {
                            // bool.Parse accepts "true" or "false" in any case. Other text is
                            // logged, and the flag is left unchanged.
                            writeable = bool.Parse(payload);
                            var sen = new Sensor();


                            BlueService.globalVariables.gKryo[indexKryo].bWriteable = writeable;
                            BlueService.GbSave = true;


                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                        }
                    }


                        break;


                    case "SENSORTYPE":

                        try
                        {
                            var senstyp = Convert.ToInt16(payload);
                            BlueService.globalVariables.gKryo[indexKryo].Sensortype = (Sensortype) senstyp;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = 0.0f;
                            flwert = float.Parse(payload, invariantCulture);
                            BlueService.globalVariables.gKryo[indexKryo].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = 0.0f;
                            flwert = float.Parse(payload, invariantCulture);
                            BlueService.globalVariables.gKryo[indexKryo].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gKryo[indexKryo].stUnit = payload;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Kryoconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "FERMENTER":
                        BlueService.globalVariables.gKryo[indexKryo].stFermenter = payload;
                        BlueService.GbSave = true;
                        break;

                    case "COLOR_SETPOINT":
                        BlueService.globalVariables.gKryo[indexKryo].stColSetpoint = payload;
                        BlueService.GbSave = true;
                        break;

                    case "COLOR_VALUE":
                        BlueService.globalVariables.gKryo[indexKryo].stColValue = payload;
                        BlueService.GbSave = true;
                        break;
                }
            }
            else
            {
                parametersOk = true;
            }



            if (parametersOk) {
                streamStringServer.WriteString(tmp);
            }
            else {
                streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
            }
        }

        /// <summary>
        /// Changes one BACCom field. Both supported fields also set bScanall, so the device is
        /// fully rescanned with the new setting. Unknown fields reply OK without a change.
        /// </summary>
        private static void Baccomconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);
            result = stCommand.Length.ToString();

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BACCOM) && (stCommand.Length >= 4))
            {
                switch (stCommand[2].ToUpper())
                {
                    case "INTERFACE":
                        BlueService.globalVariables.gBACCom[i].stComPort = stCommand[3];
                        BlueService.globalVariables.gBACCom[i].bScanall = true;
                        BlueService.GbSave = true;
                        break;

                    case "COLOR":
                        BlueService.globalVariables.gBACCom[i].stColPressure = stCommand[3];
                        BlueService.globalVariables.gBACCom[i].bScanall = true;
                        BlueService.GbSave = true;
                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (bError) {
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }

        /// <summary>
        /// Changes one interface setting and needs exactly four tokens. Unlike the device handlers,
        /// it replies with the literal "Error" on failure. WriteSingleValue and WriteSingleCustom
        /// read the baud, parity and stop-bit values stored here when they open the port.
        /// </summary>
        private static void Interfaceconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int nr;
            string result;
            
            nr = Convert.ToInt16(stCommand[1]);

            if ((nr >= 0 && nr < BlueService.globalVariables.NO_OF_INTERFACES) && (stCommand.Length == 4))
            {
                var subcommand = stCommand[2].ToUpper();

                switch (subcommand)
                {
                    case "PORT":
                        {
                            BlueService.globalVariables.gComInterface[nr].Config.stComPortName = stCommand[3];
                            BlueService.GbSave = true;
                        }

                        break;

                    case "BAUD":

                        {
                            var iTemp = 0;
                            try
                            {
                                iTemp = int.Parse(stCommand[3]);
                            }
                            catch (Exception e)
                            {
                                Log.Warning("PipeHandler.Interfaceconfig() case: " + subcommand + " triggered an Exception!", e);
                            }

                            // Only the listed standard baud rates are accepted. Unparsable text
                            // leaves iTemp at 0, which falls to the default case and sets bError.
                            switch (iTemp)
                            {
                                case 9600:
                                case 19200:
                                case 38400:
                                case 57600:
                                case 115200:
                                    BlueService.globalVariables.gComInterface[nr].Config.iBaudrate = iTemp;
                                    BlueService.GbSave = true;
                                    break;
                                default:
                                    bError = true;
                                    break;

                            }

                        }
                        break;

                    case "PARITY":

                        // Parity codes: 0 is none, 1 even, 2 odd, matching the mapping used when
                        // the connector is opened. Any other text sets bError.
                        if (stCommand[3] == "1")
                        {
                            BlueService.globalVariables.gComInterface[nr].Config.iParity = 1;
                            BlueService.GbSave = true;

                        }
                        else
                        {
                            if (stCommand[3] == "2")
                            {
                                BlueService.globalVariables.gComInterface[nr].Config.iParity = 2;
                                BlueService.GbSave = true;

                            }
                            else
                            {
                                if (stCommand[3] == "0")
                                {
                                    BlueService.globalVariables.gComInterface[nr].Config.iParity = 0;
                                    BlueService.GbSave = true;
                                
                                }
                                else
                                {
                                    bError = true;
                                }
                            }
                        }

                        break;

                    case "STOPP":
                    
                        // Stop-bit codes 0, 1 and 2 are stored as given. Other text sets bError.
                        if (stCommand[3] == "1")
                        {
                            BlueService.globalVariables.gComInterface[nr].Config.iStoppbits = 1;
                            BlueService.GbSave = true;
                        }
                        else
                        {
                            if (stCommand[3] == "2")
                            {
                                BlueService.globalVariables.gComInterface[nr].Config.iStoppbits = 2;
                                BlueService.GbSave = true;
                            }
                            else
                            {
                                if (stCommand[3] == "0")
                                {
                                    BlueService.globalVariables.gComInterface[nr].Config.iStoppbits = 0;
                                    BlueService.GbSave = true;
                                }
                                else
                                {
                                    bError = true;
                                }
                            }
                        }

                        break;

                        case "TYPE":

                            // The converted type is stored before the check, so an unknown name
                            // leaves iIntType at none and replies Error.
                            BlueService.globalVariables.gComInterface[nr].Config.iIntType = InterfaceProperty.GetInterfaceType(stCommand[3]);
                            if (BlueService.globalVariables.gComInterface[nr].Config.iIntType != InterfaceType.none)
                            {
                                BlueService.GbSave = true;
                            }
                            else
                            {
                                bError = true;
                            }

                        break;
                }
            }
            else
            {
                bError = true;
            }


            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }
        
        /// <summary>
        /// Changes one counter-box field. The nested COUNTER form is "&lt;index&gt; COUNTER
        /// &lt;counter&gt; &lt;field&gt; &lt;value&gt;", with counter 0 to 11. The nested field
        /// names are case-sensitive, because only token 2 is upper-cased. The reply is "Error" only
        /// for a bad index or too few tokens.
        /// </summary>
        private static void Counterconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_COUNTERS) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "ID":
                        // Not guarded, so a non-numeric ID throws out of the method without a
                        // reply.
                        BlueService.globalVariables.gCounterbox[i].iID = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        break;

                    case "PORT":
                        BlueService.globalVariables.gCounterbox[i].stComport = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gCounterbox[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        break;

                    case "NAME":
                        BlueService.globalVariables.gCounterbox[i].stName = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gCounterbox[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "BOXTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            // The number is cast to Counterboxtype without a range check.
                            BlueService.globalVariables.gCounterbox[i].Boxtype = (Counterbox.Counterboxtype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gCounterbox[i].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gCounterbox[i].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gCounterbox[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;


                    case "COUNTER":

                        if(int.TryParse(stCommand[3], out var p))
                        {
                            // Counters holds 12 entries here, indexes 0 to 11. Another index
                            // changes nothing but still replies OK.
                            if ((p >= 0) && (p < 12))
                            {
                                var subsub = stCommand[4];
                                switch (subsub)
                                {
                                    case "POLYA":
                                        // A failed parse leaves 0, which is then stored. For
                                        // example, "POLYA abc" sets dfPolyA to 0.
                                        float polywert = 0;
                                        try
                                        {
                                            polywert = float.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gCounterbox[i].Counters[p].dfPolyA = polywert;
                                        BlueService.GbSave = true;
                                        break;

                                    case "POLYB":
                                        float polywert2 = 0;
                                        try
                                        {
                                            polywert2 = float.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gCounterbox[i].Counters[p].dfPolyB = polywert2;
                                        BlueService.GbSave = true;

                                        break;

                                    case "POLYC":
                                        float polywert3 = 0;
                                        try
                                        {
                                            polywert3 = float.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Counterconfig() case: " + subcommand + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gCounterbox[i].Counters[p].dfPolyC = polywert3;
                                        BlueService.GbSave = true;

                                        break;

                                    case "FERMENTER":

                                        BlueService.globalVariables.gCounterbox[i].Counters[p].stFermenter = stCommand[5];
                                        BlueService.GbSave = true;
                                        break;

                                    case "COLVALUE":
                                        BlueService.globalVariables.gCounterbox[i].Counters[p].stColValue = stCommand[5];
                                        BlueService.GbSave = true;
                                     
                                        break;

                                    case "COLCOUNTER":
                                        BlueService.globalVariables.gCounterbox[i].Counters[p].stColCounter = stCommand[5];
                                        BlueService.GbSave = true;

                                        break;
                                }
                            }
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }



            
            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }

            #endregion
        }
        
        /// <summary>
        /// Changes one Trace field. The nested forms are "TRACEFEED &lt;feed&gt; &lt;field&gt;
        /// &lt;value&gt;" and "TRACESENSOR &lt;sensor&gt; FERMENTER &lt;value&gt;", both with index
        /// 0 to 3 and case-sensitive nested names. The reply is "Error" only for a bad device index
        /// or too few tokens.
        /// </summary>
        private static void Traceconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_TRACE) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "PORT":
                    {
                        // A failed parse stores port 0, because the assignment comes after the
                        // guarded parse.
                        var iPort = 0;
                        try
                        {
                            iPort = int.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        BlueService.globalVariables.gTrace[i].iPort = iPort;
                        BlueService.GbSave = true;
                    }
                        break;
                    case "TYPE":
                    {
                        var typ = 0;
                        try
                        {
                            typ = int.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        // The number is cast to Trace.Type without a range check. Unparsable text
                        // gives 0.
                        BlueService.globalVariables.gTrace[i].Tracetype = (Trace.Type) typ;
                        BlueService.GbSave = true;
                    }
                        break;

                    case "NAME":
                        BlueService.globalVariables.gTrace[i].stName = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "IP":
                        BlueService.globalVariables.gTrace[i].stIP = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "FERMENTER":
                        BlueService.globalVariables.gTrace[i].stFermenter = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gTrace[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gTrace[i].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gTrace[i].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gTrace[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORFEED":
                        try
                        {
                            // COLORFEED is the overall feed colour. COLORFEED1 to COLORFEED4 set
                            // the per-feed colours.
                            BlueService.globalVariables.gTrace[i].stColFeedRate = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORFEED1":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColFeedRate1 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORFEED2":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColFeedRate2 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORFEED3":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColFeedRate3 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORFEED4":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColFeedRate4 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORTEMPERATURE":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColTemperature = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORGLUCOSE1":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColGlucose1 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORLACTATE1":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColLactate1 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORGLUCOSE2":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColGlucose2 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORLACTATE2":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColLactate2 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORGLUCOSE3":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColGlucose3 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORLACTATE3":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColLactate3 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORGLUCOSE4":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColGlucose4 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORLACTATE4":
                        try
                        {
                            BlueService.globalVariables.gTrace[i].stColLactate4 = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "TRACEFEED":

                        if (int.TryParse(stCommand[3], out var p))
                        {
                            // MultiFeed has four entries, 0 to 3. Other indexes change nothing.
                            if ((p >= 0) && (p < 4))
                            {
                                var subsub = stCommand[4];
                                switch (subsub)
                                {
                                    case "OUTVALUE":
                                        float flOutvalue = 0;
                                        try
                                        {
                                            flOutvalue = float.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gTrace[i].MultiFeed[p].flOutvalue = flOutvalue;
                                        BlueService.GbSave = true;
                                        break;

                                    case "ENABLE":
                                        var bFeedEnable = false;
                                        try
                                        {
                                            // bool.Parse failure leaves false, which is stored, so
                                            // bad text disables the feed.
                                            bFeedEnable = bool.Parse(stCommand[5]);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gTrace[i].MultiFeed[p].bFeedEnable = bFeedEnable;
                                        BlueService.GbSave = true;

                                        break;

                                    case "OUTTYPE":
                                        var outsource = 0;
                                        try
                                        {
                                            outsource = int.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Traceconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        // Numeric code cast to Tracefeed.Outtype. Unparsable text
                                        // gives 0.
                                        BlueService.globalVariables.gTrace[i].MultiFeed[p].Outsourcetype = (VeldaDor.Tracefeed.Outtype) outsource;
                                        BlueService.GbSave = true;

                                        break;

                                    case "OUTSOURCE":
                                        BlueService.globalVariables.gTrace[i].MultiFeed[p].stSource = stCommand[5];
                                        BlueService.GbSave = true;

                                        break;

                                    case "FERMENTER":
                                        BlueService.globalVariables.gTrace[i].MultiFeed[p].stFermenter = stCommand[5];
                                        BlueService.GbSave = true;
                                        break;
                                }
                            }
                        }

                        break;

                    case "TRACESENSOR":

                        if (int.TryParse(stCommand[3], out var q))
                        {
                            // Same 0 to 3 range for MultiSensor. Only the FERMENTER field is
                            // handled.
                            if ((q >= 0) && (q < 4))
                            {
                                if (stCommand[4] == "FERMENTER")
                                {
                                    BlueService.globalVariables.gTrace[i].MultiSensor[q].stFermenter = stCommand[5];
                                    BlueService.GbSave = true;
                                }
                            }
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }

            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }
        
        /// <summary>
        /// Changes one Reglo pump field. The nested form is "REGLOFEED &lt;head&gt; &lt;field&gt;
        /// &lt;value&gt;" with head 0 to 3 and case-sensitive nested names. The reply is "Error"
        /// only for a bad index or too few tokens.
        /// </summary>
        private static void Regloconfig(StreamStringServer ss, string[] stCommand)
        {
            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_REGLO) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "PORT":
                        BlueService.globalVariables.gReglo[i].stPort = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gReglo[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        break;

                    case "NAME":
                        BlueService.globalVariables.gReglo[i].stName = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gReglo[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gReglo[i].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gReglo[i].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gReglo[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "REGLOFEED":

                        if(int.TryParse(stCommand[3], out var p))
                        {
                            if ((p >= 0) && (p < 4))
                            {
                                var subsub = stCommand[4];
                                switch (subsub)
                                {
                                    case "DIR":
                                        try
                                        {
                                            var richt = Convert.ToInt16(stCommand[5]);
                                            // Numeric code cast to Reglohead.Direction without a
                                            // range check.
                                            BlueService.globalVariables.gReglo[i].MultiFeed[p].PumpDir = (Reglohead.Direction) richt;
                                            BlueService.GbSave = true;
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                                        }

                                        break;

                                    case "MODE":
                                        try
                                        {
                                            var iMode = Convert.ToInt16(stCommand[5]);
                                            BlueService.globalVariables.gReglo[i].MultiFeed[p].Transportmode = (Reglohead.Mode) iMode;
                                            BlueService.GbSave = true;
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " triggered an Exception!", e);
                                        }

                                        break;

                                    case "REVERSE":
                                        try
                                        {
                                            // Convert.ToBoolean on a string accepts only "True" or
                                            // "False", in any letter case.
                                            var richt = Convert.ToBoolean(stCommand[5]);
                                            BlueService.globalVariables.gReglo[i].MultiFeed[p].bReverse = richt;
                                            BlueService.GbSave = true;
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        break;
                                        
                                    case "ENABLED":
                                        try
                                        {
                                            var bEnabled = Convert.ToBoolean(stCommand[5]);
                                            // The ENABLED field is kept in bWriteable.
                                            BlueService.globalVariables.gReglo[i].MultiFeed[p].bWriteable = bEnabled;
                                            BlueService.GbSave = true;
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        break;

                                        case "SETPOINT":
                                        // A failed parse leaves 0.0, which is stored as the
                                        // setpoint.
                                        var flSetpoint = 0.0f;
                                        try
                                        {
                                            flSetpoint = float.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        BlueService.globalVariables.gReglo[i].MultiFeed[p].Setpoint = flSetpoint;
                                        BlueService.GbSave = true;

                                        break;

                                    case "COLOR":
                                        BlueService.globalVariables.gReglo[i].MultiFeed[p].stColor = stCommand[5];
                                        BlueService.GbSave = true;

                                        break;

                                    case "OUTTYPE":
                                        var outsource = 0;
                                        try
                                        {
                                            outsource = int.Parse(stCommand[5], invariantCulture);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Warning("PipeHandler.Regloconfig() case: " + subcommand + " subcase: " + subsub + " triggered an Exception!", e);
                                        }

                                        // Numeric code cast to Reglohead.Outtype. Unparsable text
                                        // gives 0.
                                        BlueService.globalVariables.gReglo[i].MultiFeed[p].Sourcetype = (Reglohead.Outtype) outsource;
                                        BlueService.GbSave = true;

                                        break;

                                    case "SOURCE":
                                        BlueService.globalVariables.gReglo[i].MultiFeed[p].stSource = stCommand[5];
                                        BlueService.GbSave = true;

                                        break;

                                    case "FERMENTER":
                                        BlueService.globalVariables.gReglo[i].MultiFeed[p].stFermenter = stCommand[5];
                                        BlueService.GbSave = true;
                                        break;
                                }
                            }
                        }

                        break;

                }
            }
            else
            {
                bError = true;
            }

            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }
        
        /// <summary>
        /// Changes one stirrer field from "&lt;index&gt; &lt;field&gt; &lt;value&gt;". Several
        /// fields store a default (0, 0.0 or false) when their value fails to parse. The reply is
        /// "Error" only for a bad index or too few tokens.
        /// </summary>
        private static void Stirrerconfig(StreamStringServer ss, string[] stCommand)
        {

            #region try block
            var bError = false;
            int i;
            string result;
            i = Convert.ToInt16(stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_STIRRERS) && (stCommand.Length >= 4))
            {
                var subcommand = stCommand[2].ToUpper();
                switch (subcommand)
                {
                    case "PORT":
                        BlueService.globalVariables.gStirrer[i].stComport = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "COMLINENUMBER":
                        BlueService.globalVariables.gStirrer[i].ComLineNumber = int.Parse(stCommand[3]);
                        BlueService.GbSave = true;
                        break;

                    case "ADDRESS":

                        var iadr = 0;
                        try
                        {
                            iadr = int.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        BlueService.globalVariables.gStirrer[i].iAddress = iadr;
                        BlueService.GbSave = true;
                        break;

                    case "NAME":
                        BlueService.globalVariables.gStirrer[i].stName = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "FERMENTER":
                        BlueService.globalVariables.gStirrer[i].stFermenter = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "OUTVALUE":

                        var outv = 0.0f;
                        try
                        {
                            outv = float.Parse(stCommand[3], invariantCulture);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        // OUTVALUE is stored as the stirrer's setpoint.
                        BlueService.globalVariables.gStirrer[i].flSetpoint = outv;
                        BlueService.GbSave = true;
                        break;

                    case "WRITEENABLE":
                        var wenable = false;
                        try
                        {
                            wenable = bool.Parse(stCommand[3]);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        BlueService.globalVariables.gStirrer[i].bWriteable = wenable;
                        BlueService.GbSave = true;
                        break;

                    case "OUTTYPE":

                        var outsource = 0;
                        try
                        {
                            outsource = int.Parse(stCommand[3], invariantCulture);
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        // Stirrers use the Fremdsensor output type codes.
                        BlueService.globalVariables.gStirrer[i].SourceType = (Fremdsensor.Outtype) outsource;
                        BlueService.GbSave = true;

                        break;

                    case "OUTSOURCE":
                        BlueService.globalVariables.gStirrer[i].stSource = stCommand[3];
                        BlueService.GbSave = true;
                        break;

                    case "SENSORTYPE":

                        try
                        {
                            var typeSens = Convert.ToInt16(stCommand[3]);
                            BlueService.globalVariables.gStirrer[i].Sensortype = (Sensortype) typeSens;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MIN":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gStirrer[i].flMinimum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "MAX":

                        try
                        {
                            var flwert = float.Parse(stCommand[3], invariantCulture);
                            BlueService.globalVariables.gStirrer[i].flMaximum = flwert;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "UNIT":

                        try
                        {
                            BlueService.globalVariables.gStirrer[i].stUnit = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORSETPOINTREAL":
                        try
                        {
                            BlueService.globalVariables.gStirrer[i].stColSetpointReal = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORSTIRRATE":
                        try
                        {
                            BlueService.globalVariables.gStirrer[i].stColStirrate = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "COLORSETPOINT":
                        try
                        {
                            BlueService.globalVariables.gStirrer[i].stColSetpoint = stCommand[3];
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                    case "PRODUCT":

                        try
                        {
                            int type = Convert.ToInt16(stCommand[3]);
                            // Numeric code cast to Stirrertype without a range check.
                            BlueService.globalVariables.gStirrer[i].Product = (Stirrertype) type;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;

                    case "ALTERNATING":

                        try
                        {
                            bool bAlternating = Convert.ToBoolean(stCommand[3]);
                            BlueService.globalVariables.gStirrer[i].bAlternating = bAlternating;
                            BlueService.GbSave = true;
                        }
                        catch (Exception e)
                        {
                            Log.Warning("PipeHandler.Stirrerconfig() case: " + subcommand + " triggered an Exception!", e);
                        }

                        break;
                }
            }
            else
            {
                bError = true;
            }


            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
            #endregion
        }
        
        /// <summary>
        /// Sets the reset flag of the counter box named in token 1. Only an unknown name replies
        /// "Error". A missing token throws out of the method.
        /// </summary>
        private static void ResetcounterAll(StreamStringServer ss, string[] stCommand)
        {
            var bError = false;

            var i = Counterbox.SearchCounter(BlueService.globalVariables.gCounterbox, BlueService.globalVariables.NO_OF_COUNTERS, stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_COUNTERS))
            {
                BlueService.globalVariables.gCounterbox[i].bReset = true;
            }
            else
            {
                bError = true;
            }

            string result;
            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
        }

        /// <summary>
        /// Resets a single counter: token 1 is the box name and token 2 the counter index 0 to 11.
        /// Only an unknown box name replies Error. A bad counter index changes nothing and still
        /// replies OK.
        /// </summary>
        private static void ResetcounterSingle(StreamStringServer ss, string[] stCommand)
        {
            var bError = false;

            var i = Counterbox.SearchCounter(BlueService.globalVariables.gCounterbox, BlueService.globalVariables.NO_OF_COUNTERS, stCommand[1]);

            if ((i >= 0 && i < BlueService.globalVariables.NO_OF_COUNTERS))
            {
                if(int.TryParse(stCommand[2], out var p))
                {
                    if ((p >= 0) && (p < 12))
                    {
                        BlueService.globalVariables.gCounterbox[i].Counters[p].bReset = true;
                    }
                }
            }
            else
            {
                bError = true;
            }

            string result;
            if (bError) {
                result = "Error";
                ss.WriteString(result);
            }
            else {
                result = NamedPipeStreamResult.OK.ToString();
                ss.WriteString(result);
            }
        }

        /// <summary>
        /// The generator receives the empty start string and the interface array, and returns the
        /// full text that is sent.
        /// </summary>
        private static void Interfaces(StreamStringServer ss)
        {
            var res = "";

            res = DataGenerator.ReadInterfaces(res, BlueService.globalVariables.gComInterface);

            ss.WriteString(res);
        }

        /// <summary>
        /// Full BlueInOne data for the index in token 1. A non-numeric index keeps −1 and, like any
        /// out-of-range index, replies "invalid Sensor Number".
        /// </summary>
        private static void AllDataExtendedBlueinone(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataExtendedBlueinone() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE))
            {
                res = DataGenerator.ReadgBlueInOneExtended(res, i);
            }
            else
            {
                res = "invalid Sensor Number";
            }

            ss.WriteString(res);
        }

        /// <summary>
        /// Switches relative mode for all BlueInOne sensors at once. If token 1 matches a fixed
        /// word (compared in upper case), bEnableRelative is set on every BlueInOne. Any other word
        /// clears it on all of them. Both branches reply OK, and a missing token is caught as
        /// Error.
        /// </summary>
        private static void BlueinoneEnableRelative(StreamStringServer ss, string[] stCommand)
        {
            #region try block

            string result;

            try
            {

                if (stCommand[1].ToUpper() == "BIGSECRET")
                {
                    for (var i = 0; i < BlueService.globalVariables.NO_OF_BLUEINONE; i++)
                    {
                        BlueService.globalVariables.gBlueInOne[i].Data.bEnableRelative = true;
                    }

                    result = "OK";
                }
                else
                {
                    for (var i = 0; i < BlueService.globalVariables.NO_OF_BLUEINONE; i++)
                    {
                        BlueService.globalVariables.gBlueInOne[i].Data.bEnableRelative = false;
                    }

                    result = "OK";
                }
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.BlueinoneEnableRelative() triggered an Exception!", e);
                result = "Error";
            }

            ss.WriteString(result);

            #endregion
        }

        /// <summary>
        /// Token 1 is passed on as the name. A missing token throws out of the method without a
        /// reply.
        /// </summary>
        private static void BlueinoneRelative(StreamStringServer ss, string[] stCommand)
        {
            var res = "";


            res = DataGenerator.ReadBlueRelative(res, stCommand[1]);

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Same pattern as the other ALL_DATA handlers. A non-numeric index keeps −1, and any index
        /// outside the list replies with an empty string.
        /// </summary>
        private static void AllDataCounterbox(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataCounterbox() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_COUNTERS))
            {
                res = DataGenerator.ReadCounterbox(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_TRACE−1.
        /// </summary>
        private static void AllDataTrace(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataTrace() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_TRACE))
            {
                res = DataGenerator.ReadTrace(res, i);
                
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_REGLO−1.
        /// </summary>
        private static void AllDataReglo(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataReglo() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_REGLO))
            {
                res = DataGenerator.ReadReglo(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_STIRRERS−1.
        /// </summary>
        private static void AllDataStirrer(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataStirrer() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_STIRRERS))
            {
                res = DataGenerator.ReadStirrer(res, i);
            }

            ss.WriteString(res);
        }

        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_BACCOM−1.
        /// </summary>
        private static void AllDataBaccom(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataBaccom() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BACCOM))
            {
                res = DataGenerator.ReadBacCom(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Soft-sensor data for an index already parsed by AnalyzeStream. An out-of-range index, or
        /// a failure while generating the text, ends without a reply.
        /// </summary>
        private static void AllDataSoft(StreamStringServer streamStringServer, int sensorIndex)
        {
            try {
                if ((sensorIndex < 0) || (sensorIndex >= BlueService.globalVariables.NO_OF_SOFTSENSOREN)) {
                    return;
                }

                streamStringServer.WriteString(DataGenerator.ReadSoft(sensorIndex));
            }
            catch (Exception e) {
                Log.Warning("PipeHandler.AllDataSoft() triggered an Exception!", e);
            }


        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_HAMILTON−1.
        /// </summary>
        private static void AllDataHamilton(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataHamilton() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_HAMILTON))
            {
                res = DataGenerator.ReadHamilton(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_VCOUNT−1.
        /// </summary>
        private static void AllDataVCount(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataVCount() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_VCOUNT))
            {
                res = DataGenerator.ReadVCount(res, i);
            }

            ss.WriteString(res);
        }

        /// <summary>
        /// An out-of-range index returns without a reply, like AllDataForeign.
        /// </summary>
        private static void AllDataKryo(StreamStringServer streamStringServer, int sensorIndex)
        {
            if ((sensorIndex < 0) || (sensorIndex >= BlueService.globalVariables.NO_OF_KRYO)) {
                return;
            }

            streamStringServer.WriteString(DataGenerator.ReadKryo(sensorIndex));
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_BLUESINGLE−1.
        /// </summary>
        private static void AllDataSingle(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataSingle() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUESINGLE))
            {
                res = DataGenerator.ReadSingle(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_SCALE−1.
        /// </summary>
        private static void AllDataScale(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataScale() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_SCALE))
            {
                res = DataGenerator.ReadScale(res, i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_SIERRA−1. A parse failure is logged at error
        /// level here.
        /// </summary>
        private static void AllDataSierra(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Error("PipeHandler.AllDataSierra() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_SIERRA))
            {
                res = DataGenerator.ReadSierra(i);
            }

            ss.WriteString(res);
        }
        
        /// <summary>
        /// Stores the path from the rest of the command line, spaces included, and replies OK.
        /// GbSave is not set.
        /// </summary>
        private static void X86Path(StreamStringServer streamStringServer, string x86Path)
        {
            BlueService.globalVariables.gKeyState.stX86Path = x86Path;
            
            streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
        }

        /// <summary>
        /// Writes an output value to a Fremdsensor over Modbus RTU right away. It finds the sensor
        /// by name (token 0), stores the value (token 1), converts it to registers, then
        /// configures, opens, writes and closes the interface connector under the interface's lock.
        /// Replies Error when the name is unknown, the sensor's RTU state is not OK or its port is
        /// not a known interface.
        /// </summary>
        private static void WriteSingleValue(StreamStringServer streamStringServer, string[] outData)
        {
            var gVars = BlueService.globalVariables;
            Fremdsensor fremdSensor = null;
            var fremdData = new short[10];

            for (var i = 0; i < gVars.NO_OF_FREMDSENSOREN; i++) {
                if (gVars.gFremdsensor[i].stName == outData[0]) {
                    fremdSensor = gVars.gFremdsensor[i];
                    break;
                }
            }

            // The sensor is found by exact, case-sensitive name over the whole array.
            fremdSensor = gVars.gFremdsensor.FirstOrDefault(fs => fs.stName == outData[0]);

            if (fremdSensor == null) {
                streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                return;
            }

            fremdData = new short[10];
            // Parsed with the current culture. Bad text throws out of the method without a reply.
            fremdSensor.dfOutValue = float.Parse(outData[1]);
            // Fills the register buffer from the sensor's datatype and dfOutValue. The buffer
            // holds up to 10 registers.
            ReadSensor.FremdsensorDataToRegister(ref fremdData, fremdSensor, ref gVars, false);

            var comIndex = InterfaceProperty.SearchInterface(gVars.gComInterface, gVars.NO_OF_INTERFACES,
                fremdSensor.stPort);
            if (fremdSensor.ModbusRTUState == Result.Ok && comIndex >= 0) {
                // The register count follows the datatype. For example, a 32-bit type spans two
                // 16-bit registers.
                var modbusregs = Fremdsensor.DatatypeToModbusregisters(fremdSensor.Datentyp);
                var interfaceData = gVars.gComInterface[comIndex];
                var modbusConnector = interfaceData.Connector;
                var interfaceConfig = interfaceData.Config;

                // The interface lock serializes this write with other users of the same connector,
                // so settings are not changed while another exchange is running.
                lock (interfaceData.LockObject) {
                    // Same parity codes as Interfaceconfig stores: 0 none, 1 even, 2 odd. Other
                    // values leave the connector's current parity.
                    if (interfaceConfig.iParity == 0) {
                        modbusConnector.Parity = Parity.None;
                    }
                    else if (interfaceConfig.iParity == 1) {
                        modbusConnector.Parity = Parity.Even;
                    }
                    else if (interfaceConfig.iParity == 2) {
                        modbusConnector.Parity = Parity.Odd;
                    }

                    if (interfaceConfig.iStoppbits == 0) {
                        modbusConnector.StopBits = 0;
                    }
                    else if (interfaceConfig.iStoppbits == 1) {
                        modbusConnector.StopBits = 1;
                    }
                    else if (interfaceConfig.iStoppbits == 2) {
                        modbusConnector.StopBits = 2;
                    }

                    modbusConnector.Mode = WSMBS.Mode.RTU;
                    modbusConnector.BaudRate = interfaceConfig.iBaudrate;
                    // Waits at most 500 ms for the device's answer.
                    modbusConnector.ResponseTimeout = 500;
                    // Open is outside the inner try. If it throws, the exception leaves the lock
                    // and the method without a reply.
                    modbusConnector.Open();


                    try {
                        modbusConnector.WriteMultipleRegisters(fremdSensor.iModbusAddress, fremdSensor.iModbusRegister,
                            modbusregs, fremdData);
                        streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
                    }
                    catch (Exception e) {
                        Log.Warning("Unexpected Exception", e);
                        streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                    }


                    // The port is closed after every attempt, successful or not, and still inside
                    // the lock. The next user therefore finds it closed.
                    modbusConnector.Close();
                }
            }
            else {
                streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
            }
        }

        /// <summary>
        /// Writes one CustomModbus channel value immediately. Tokens are the modbus name, channel
        /// name and value. The interface is found through the entry's COM line. The write runs
        /// under the interface lock. The time spent waiting for that lock is logged, as a warning
        /// above one second and at debug level otherwise.
        /// </summary>
        private static void WriteSingleCustom(StreamStringServer streamStringServer, string[] outData)
        {
            var gVars = BlueService.globalVariables;
            CustomModbus cm = null;
            CommInterface comInterface = null;
            CustomModbusChannel cmC = null;
            // The two timestamps measure how long the lock took to acquire. They are reset below,
            // so only the wait at the lock is measured.
            var antiRepeatBefore = DateTime.UtcNow;
            var antiRepeatWithin = DateTime.UtcNow;
            try {

                 cm = gVars.gCustomModbus.FirstOrDefault(fs => fs.Name == outData[0]);

                if (cm != null)
                {

                    cmC = cm.Channel.FirstOrDefault(cn => cn.Name == outData[1]);

                    if (cmC != null) {
                        // Parsed with the current culture. A failure is caught below and replies
                        // Error.
                        cmC.OutValue = float.Parse(outData[2]);
                    }
  
                    // The port name is derived from the configured COM line, then matched against
                    // the interfaces' port names.
                    var comPort = cm.GetPortFromComLine(gVars);
                
                    comInterface = gVars.gComInterface.FirstOrDefault(x => x.Config.stComPortName == comPort);
                }
            }
            catch (Exception e)
            {
                Log.Error("Could not create SingleWrite objects", e);
                streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                return;
            }

            // Reset here so that, when no write happens, both stamps are nearly equal and only a
            // debug line is logged.
            antiRepeatBefore = DateTime.UtcNow; // Wo sind die Locks - vorher
            antiRepeatWithin = DateTime.UtcNow; // Wo sind die Locks - Drin

            if ((cm!=null)&&(comInterface != null))
            {
                var modbusConnector = comInterface.Connector;

                var interfaceConfig = comInterface.Config;
                antiRepeatBefore = DateTime.UtcNow; // Wo sind die Locks - vorher

                object locker = comInterface.LockObject;
                
                lock (locker)
                {
                    // Taken right after the lock is acquired. The difference from antiRepeatBefore
                    // is the wait time.
                    antiRepeatWithin = DateTime.UtcNow; // Wo sind die Locks - Drin
                    if (interfaceConfig.iParity == 0)
                    {
                        modbusConnector.Parity = Parity.None;
                    }
                    else if (interfaceConfig.iParity == 1)
                    {
                        modbusConnector.Parity = Parity.Even;
                    }
                    else if (interfaceConfig.iParity == 2)
                    {
                        modbusConnector.Parity = Parity.Odd;
                    }

                    // Stop bits are copied as stored, 0, 1 or 2, the same values WriteSingleValue
                    // maps one by one.
                    modbusConnector.StopBits = interfaceConfig.iStoppbits;

                    modbusConnector.Mode = WSMBS.Mode.RTU;
                    modbusConnector.BaudRate = interfaceConfig.iBaudrate;
                    modbusConnector.ResponseTimeout = 500;

                    modbusConnector.Open();

                    var wmbResult = Result.Ok;
                    try
                    {
                        wmbResult = ModbusThread.WriteModbusRTU(cmC, modbusConnector);
                        // OkOffsetCorrected also counts as success.
                        if (wmbResult == Result.Ok || wmbResult == Result.OkOffsetCorrected)
                        {
                            streamStringServer.WriteString(NamedPipeStreamResult.OK.ToString());
                        }
                        else
                        {
                            Log.Warning(string.Format("WriteModbusRTU unsuccessful: {0}", wmbResult));
                            streamStringServer.WriteString(string.Format("{0}", NamedPipeStreamResult.Error));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Unexpected Exception", e);
                        streamStringServer.WriteString(NamedPipeStreamResult.Error.ToString());
                    }

                    // Closed after every attempt while still holding the lock, as in
                    // WriteSingleValue.
                    modbusConnector.Close();
                }
                
            }

            var antiRepeatDelayed = antiRepeatWithin - antiRepeatBefore;
            // Waits over one second are raised to warnings, so long lock contention shows up in
            // normal logs. For example, a 1500 ms wait is logged as a warning and a 20 ms wait at
            // debug level.
            if (antiRepeatDelayed.TotalSeconds > 1)
            {
                Log.Warning(string.Format("Single Write for CustomModbus needed {0} ms to enter",
                    antiRepeatDelayed.TotalMilliseconds));
            }
            else
            {
                Log.Debug(string.Format("Single Write for CustomModbus needed {0} ms to enter",
                    antiRepeatDelayed.TotalMilliseconds));

            }
        }
        
        /// <summary>
        /// Same data as AllDataExtendedBlueinone, but a bad index replies with an empty string.
        /// </summary>
        private static void AllDataBlueinone(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEINONE))
            {
                res = DataGenerator.ReadgBlueInOneExtended(res, i);
            }

            ss.WriteString(res);
        }

        /// <summary>
        /// Empty reply for an index outside 0 to NO_OF_BLUEVARY−1.
        /// </summary>
        private static void AllDataBlueVary(StreamStringServer ss, string[] stCommand)
        {
            var res = "";
            var i = -1;

            try
            {
                i = Convert.ToInt16(stCommand[1]);
            }

            catch (Exception e)
            {
                Log.Warning("PipeHandler.AllDataBlueVary() triggered an Exception!", e);
            }

            if ((i >= 0) && (i < BlueService.globalVariables.NO_OF_BLUEVARY))
            {
                res = DataGenerator.ReadBlueVary(res, i);
            }

            ss.WriteString(res);
        }

        /// <summary>
        /// Runs on a timer thread when a read or the greeting blocked longer than the interval.
        /// Closing the stream makes the pending ReadString in PipeHandlerFunction end, so the
        /// session finishes.
        /// </summary>
        private void TimerStreamTimeoutElapsed(object sender, EventArgs e)
        {
            Log.Debug("Stream Timer elapsed; ServerStream will be Closed");
            CloseServerStream = true;
        }
    }
}
