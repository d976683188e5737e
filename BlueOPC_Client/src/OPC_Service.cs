/*
 * Windows service that polls OPC tags for foreign sensors every ten seconds and pushes the
 * readings through a named pipe. OnStart creates the shared Globalvars and starts the timer. Each
 * tick first sets sensor states from the OPC license flag in OPCFunction, then reads tags into
 * opcValueDictionary, keyed by each sensor's position in gFremdsensor. ReadData then loads
 * interfaces and sensor settings over the pipe, applies license checks, copies the cached readings
 * into the globals and writes them back. Both loops must walk gFremdsensor in the same order so
 * that the indices match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO.Pipes;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using OpcClientWrapper;

namespace BlueOPC_Client;

public class OPC_Service : ServiceBase
{
    private static ILog<OPC_Service> Log { get; } = LogProvider.GetLogger().GetService<ILog<OPC_Service>>();
    
    /// <summary>
    /// Set in OnStart; while it is false a tick skips the tag reads and does not restart the timer.
    /// </summary>
    private static bool gbState;
    public static Globalvars globalVariables;

    private IContainer components;

    /// <summary>
    /// Entries are never removed, so a sensor keeps its last cached reading until a later read
    /// replaces it.
    /// </summary>
    private readonly Dictionary<int, OpcValue> opcValueDictionary = new();
    private NamedPipeClientStream? UsedPipe;

    /// <summary>
    /// The timer is restarted only at the end of each tick, so ticks are 10 s apart plus the time a
    /// tick takes.
    /// </summary>
    private System.Timers.Timer timer = new System.Timers.Timer
    {
        Interval = 10000
    };


    private readonly OpcClientDispatcher opcClientDispatcher = new();

    public OPC_Service()
    {
        InitializeComponent();
    }

    protected override void OnStart(string[] args)
    {
        gbState = true;
        globalVariables = new Globalvars();

        timer.Elapsed += TimerElapsed;
        timer.Start();
        
        Log.Information("BlueVis OPC started!");
    }

    protected override void OnStop()
    {
        timer.Stop();
        
        Log.Information("BlueVis OPC stopped!");
    }

    private void TimerElapsed(object? sender, ElapsedEventArgs e)
    {
        // Stopped while this tick runs, so a slow tick is never overlapped by the next one.
        timer.Stop();
        // Incremented for every sensor, not just the ones read here, so the key matches the loop
        // index l in ReadData.
        var m = 0;
        
        GC.Collect();
        
        OPCFunction();

        if (gbState)
            try
            {
                foreach (var sensor in globalVariables.gFremdsensor)
                {
                    if (sensor.Sensortyp == Fremdsensor.ForeignType.OPC && sensor.stServer != string.Empty &&
                        sensor.stTag != string.Empty)
                    {
                        UpdateValueDictionary(m, opcClientDispatcher.ReadOpcTag(sensor.stTag, sensor.stServer, sensor.stMachine));
                    }

                    m++;
                }

                Thread.Sleep(1);
            }
            catch (Exception exc)
            {
                Log.Warning("Fremdsensor.ForeignOPCThread() triggered an Exception!", exc);
            }
        else
            timer.Stop();
        
        ReadData();

        if (gbState)
            timer.Start();
    }

    /// <summary>
    /// Adds the reading, or overwrites the one already stored for that index.
    /// </summary>
    private void UpdateValueDictionary(int sensorIndex, OpcValue opcValue)
    {
        if (opcValueDictionary.ContainsKey(sensorIndex))
        {
            opcValueDictionary[sensorIndex] = opcValue;
        }
        else
        {
            opcValueDictionary.Add(sensorIndex, opcValue);
        }
    }

    /// <summary>
    /// For a Bad reading the sensor gets NaN, zero integer and byte results, the current time and
    /// state 64. Any other quality copies the value through int and byte casts and keeps the
    /// reading's own timestamp and quality.
    /// </summary>
    private void UpdateGlobalVars(int sensorIndex)
    {
        var foreignSensor = globalVariables.gFremdsensor[sensorIndex];
        var opcValue = opcValueDictionary[sensorIndex];
        if (opcValue.Quality != OpcValue.OpcItemQuality.Bad)
        {
            foreignSensor.dfErg = opcValue.Value;
            foreignSensor.iErg = (int)opcValue.Value;
            foreignSensor.byErg = (byte)opcValue.Value;
            foreignSensor.Timestamp = opcValue.TimeStamp;
            foreignSensor.iOPCState = (int)opcValue.Quality;
        }
        else
        {
            foreignSensor.dfErg = double.NaN;
            foreignSensor.iErg = 0;
            foreignSensor.byErg = 0;
            foreignSensor.Timestamp = DateTime.Now;
            foreignSensor.iOPCState = 64;
        }
    }

    private void ReadData()
    {
        var l = 0;

        if (!gbState) UsedPipe.Close();

        try
        {
            // UsedPipe is passed by ref, so NewPipe may replace the stored stream. The using
            // disposes it when the try block ends. The path is written and the interfaces are read
            // before any sensor is read.
            using var newPipe = new NewPipe(ref UsedPipe, globalVariables.TIMEOUT);
            newPipe.WriteX86Path();
            newPipe.ReadInterfaces(ref globalVariables);

            foreach (var sensor in globalVariables.gFremdsensor)
            {
                // Without the OPC license flag, every sensor gets state -1 and License_Error.
                if (globalVariables.gKeyState.bOPC)
                {
                    newPipe.ReadFremdsensor(l, ref globalVariables);

                    // The fermenter number must be within the licensed count, and the second item
                    // of the sensor license check must be true.
                    if (VeldaDor.License.Fermenternumber(sensor.stFermenter) <= globalVariables.gKeyState.iFermenter &&
                        VeldaDor.License.CheckSensorLicense(sensor.stFermenter, sensor.Sensortype,
                                                         globalVariables, sensor.stName).Item2)
                    {
                        // Only named OPC sensors that already have a cached reading are updated
                        // and written back.
                        if (sensor.stName != string.Empty && sensor.Sensortyp == Fremdsensor.ForeignType.OPC &&
                            opcValueDictionary.ContainsKey(l))
                        {
                            UpdateGlobalVars(l);
                            newPipe.WriteForeignValue(l, ref globalVariables);
                        }
                    }
                    else
                    {
                        sensor.iOPCState = -1;
                        sensor.Sensorstate = Fremdsensor.State.License_Error;
                    }
                }
                else
                {
                    sensor.iOPCState = -1;
                    sensor.Sensorstate = Fremdsensor.State.License_Error;
                }

                l++;
            }
        }
        catch (Exception exc)
        {
            Log.Warning("Service.ReadData() triggered an Exception!", exc);
        }
    }

    /// <summary>
    /// With the OPC license, OPC sensors are set to OK, but a License_Error state is kept. Without
    /// the license, every OPC sensor becomes License_Error.
    /// </summary>
    private static void OPCFunction()
    {
        var j = 0;
        var i = 0;

        if (globalVariables.gKeyState.bOPC)
        {
            for (j = 0; j < globalVariables.NO_OF_FREMDSENSOREN; j++)
                if (globalVariables.gFremdsensor[j].Sensortyp == Fremdsensor.ForeignType.OPC && globalVariables.gFremdsensor[j].Sensorstate != Fremdsensor.State.License_Error)
                    globalVariables.gFremdsensor[j].Sensorstate = Fremdsensor.State.OK;
        }
        else
        {
            for (i = 0; i < globalVariables.NO_OF_FREMDSENSOREN; i++)
                if (globalVariables.gFremdsensor[i].Sensortyp == Fremdsensor.ForeignType.OPC)
                    globalVariables.gFremdsensor[i].Sensorstate = Fremdsensor.State.License_Error;
        }
    }


    /// <summary>
    /// Releases the designer container before the base service cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ServiceName = "BlueVis OPC";
    }
}
