/*
 * Runs a Windows Forms window that passes device values to a SLIK OPC server component and sends
 * operator requests back over a named pipe. Each ReadData call first runs RefreshValues on the
 * calling thread, which gives the last fetched snapshot in globalVariables to per-kind add, remove
 * and update calls. It then starts one background thread that opens a pipe, reads fresh values
 * into globalVariables and sends pending buffer-size, reset and calibration requests. That thread
 * leaves its outcome in errorOccured and the status label, and the next RefreshValues uses
 * errorOccured to decide whether renamed or cleared entries are added or removed.
 */
using VeldaDor;
using FormInvokation;
using NDI.SLIKDA.Interop;
using EvteRexLogger;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace OpcServer
{
   public partial class OpcServerController : Form
   {
      #region Member
      /// <summary>
      /// Set from the constructor's optional argument, which defaults to false.
      /// </summary>
      private bool autostart = false;
      /// <summary>
      /// Passed to the NewPipe that ReadDataThread opens for each exchange; being const, every
      /// exchange uses the same value.
      /// </summary>
      private const int timeout = 5000;


      /// <summary>
      /// Static, so one pipe stream is shared by every instance of this form. It is handed by ref
      /// to NewPipe and to FillVars.ReadData, so either of them can assign a different stream to
      /// this field.
      /// </summary>
      private static NamedPipeClientStream usedPipe;
      private ISLIKTags slikTags;
      /// <summary>
      /// The background exchange thread. ReadData checks its ThreadState so that only one runs at a
      /// time. It creates a new Thread for each exchange because a .NET Thread that has stopped
      /// cannot be started again.
      /// </summary>
      private Thread comThread;

      /// <summary>
      /// Uses the label text as its backing store. The getter parses it with int.Parse, so it
      /// throws if the label holds anything but a whole number. Every setter in this region hands
      /// the write to ControlsThreadSafety.InvokeIfRequired instead of assigning Text directly,
      /// while the getters read Text with no wrapper.
      /// </summary>
      private int ConnectedClients
      {
         get
         {
            return int.Parse(labelConnectedClients.Text);
         }
         set
         {
            ControlsThreadSafety.InvokeIfRequired(labelConnectedClients, c => c.Text = value.ToString());
         }
      }

      /// <summary>
      /// Written from several places: the ComThread helpers, ReadDataThread's error path and
      /// CheckLicenseKey. The user sees whichever text was written last. The helpers set it from
      /// the ComThread, so keep writes going through the property rather than the label.
      /// </summary>
      private string ModbusServerStatus
      {
         get
         {
            return labelModbusServerStatus.Text;
         }
         set
         {
            ControlsThreadSafety.InvokeIfRequired(labelModbusServerStatus, c => c.Text = value);
         }
      }

      /// <summary>
      /// Uses the same label-backed pattern as ModbusServerStatus, for labelServerStatus; Version
      /// and ServerVersion below follow it too.
      /// </summary>
      private string ServerStatus
      {
         get
         {
            return labelServerStatus.Text;
         }
         set
         {
            ControlsThreadSafety.InvokeIfRequired(labelServerStatus, c => c.Text = value);
         }
      }

      private string Version
      {
         get
         {
            return labelVersion.Text;
         }
         set
         {
            ControlsThreadSafety.InvokeIfRequired(labelVersion, c => c.Text = value);
         }
      }

      private string ServerVersion
      {
         get
         {
            return labelServerVersion.Text;
         }
         set
         {
            ControlsThreadSafety.InvokeIfRequired(labelServerVersion, c => c.Text = value);
         }
      }
      #endregion Member

      #region Controls
      private IContainer components;
      private Label labelModbusServerStatus;
      private System.Windows.Forms.Timer timerUpdateValues;
      private Label label1;
      private Label label2;
      private Label labelVersion;
      private Label label3;
      private Label labelServerStatus;
      private Label label4;
      private Label labelConnectedClients;
      private Label labelServerVersion;
      private Label label6;
      private NotifyIcon notifyIcon;
      private ContextMenuStrip contextMenuStrip;
      private ToolStripMenuItem toolStripMenuItemShowServerInfo;
      private ToolStripMenuItem toolStripMenuItemRegisterServer;
      private ToolStripMenuItem toolStripMenuItemUnregisterServer;
      private ToolStripSeparator toolStripSeparator1;
      private ToolStripSeparator toolStripSeparator2;
      private ToolStripMenuItem toolStripMenuItemExit;
      private ToolStripSeparator toolStripSeparator3;
      private ToolStripMenuItem toolStripMenuItemDcom;
      private ToolStripMenuItem toolStripMenuItemHelp;
      /// <summary>
      /// RegisterServer, UnregisterServer and RegisterEventHandler all call into this field, so it
      /// must be assigned, by InitializeComponent, before any of them run.
      /// </summary>
      private SLIKServer opcServer;
      #endregion Controls

      /// <summary>
      /// A COMException thrown by InitializeComponent is logged as a warning and swallowed, so
      /// construction still completes. Any control fields that InitializeComponent had not reached
      /// then stay null.
      /// </summary>
      public OpcServerController(bool autostart = false)
      {
         this.autostart = autostart;
         try
         {
            InitializeComponent();
         }
         catch (System.Runtime.InteropServices.COMException e)
         {
            Log.Warning("Unexpected exception", e);
         }
      }

      #region Event Handler

      /// <summary>
      /// Each call adds another subscription under normal C# event rules, so calling it twice makes
      /// every connect or disconnect event run its handler twice.
      /// </summary>
      private void RegisterEventHandler()
      {
         opcServer.OnClientConnect += OpcServerClientConnect;
         opcServer.OnClientDisconnect += OpcServerClientDisconnect;
      }
      #endregion Event Handler

      #region Server Methods
      /// <summary>
      /// Returns true only when opcServer.RegisterServer returns without throwing. Any exception is
      /// logged, written to the console and turned into false, so callers must check the result.
      /// </summary>
      public bool RegisterServer()
      {
         try
         {
            opcServer.RegisterServer();
            Log.Information("OPC Server registered!");
            return true;
         }
         catch (Exception e)
         {
            Log.Error("An error occured while trying to register the OPC-Server!");
            System.Console.WriteLine(e);
            return false;
         }
      }

      /// <summary>
      /// Works like RegisterServer, but the bare catch drops the exception object: only the fixed
      /// error message is logged before it returns false.
      /// </summary>
      public bool UnregisterServer()
      {
         try
         {
            opcServer.UnregisterServer();
            Log.Information("OPC Server unregistered!");
            return true;
         }
         catch
         {
            Log.Error("An error occured while trying to unregister the OPC-Server!");
            return false;
         }
      }
      #endregion Server Methods

      #region ReadData

      /// <summary>
      /// call refreshValues and create Data Thread
      /// if thread isnt existing or has stopped
      /// </summary>
      private void ReadData()
      {
         try
         {
            // Only logs the previous thread's state; it does not affect the decision below.
            if (comThread != null)
            {
               Log.Verbose($"ThreadState: {comThread.ThreadState}  IsAlive: {comThread.IsAlive}");
            }

            // A new exchange starts only when there is no thread yet or the last one has finished.
            // This keeps at most one pipe session running at a time. A tick that finds the thread
            // still running does nothing, so the values that thread is changing are not read
            // half-done.
            if (comThread == null || comThread.ThreadState == ThreadState.Stopped)
            {
               // RefreshValues runs first, while no ComThread is alive. It therefore sees the
               // values the finished exchange left in globalVariables and the errorOccured flag
               // that exchange set, before the new thread starts overwriting both.
               RefreshValues();
               comThread = new Thread(ReadDataThread) { Name = "ComThread" };
               comThread.Start();
               // Runs after Start, so its message and any status text the new thread writes can
               // replace each other in either order.
               CheckLicenseKey();
            }
         }
         catch (Exception e)
         {
            // An exception from RefreshValues, thread creation or CheckLicenseKey is logged as a
            // warning and not rethrown.
            Log.Warning("Unhandled Exception in OpcServerController.ReadData", e);
         }
      }

      /// <summary>
      /// read global-vars from BSM and write changes to BSM
      /// via NamedPipe
      /// </summary>
      private void ReadDataThread()
      {
         // Starts true, so an exchange with no exception, no failed read and no failed write ends
         // with errorOccured cleared.
         bool noError = true;
         try
         {
            Log.Verbose("#start");
            // The using block disposes the NewPipe on every exit from the block, including when
            // FillVars.ReadData or a helper throws.
            using (NewPipe pipe = new NewPipe(ref usedPipe, timeout))
            {
               // Fills globalVariables by ref. The writes below run only if this read succeeds, so
               // after a failed read none of the pending requests are sent.
               noError = FillVars.ReadData(ref globalVariables, ref usedPipe, true);
               if (noError)
               {
                  #region write buffer
                  // Each helper takes the running result and returns it, so one failed write makes
                  // every later helper skip its pipe calls, and false reaches the end of the
                  // method. The order of these calls is the order the requests go out: buffer
                  // sizes, resets, calibration values, then two-point and one-point calibrations.
                  noError = WriteBufferSize(pipe, noError);
                  #endregion write buffer

                  #region write reset
                  noError = WriteReset(pipe, noError);
                  #endregion write reset

                  #region write 2 point calib value
                  noError = Write2PointCalibValue(pipe, noError);
                  #endregion write 2 point calib value

                  #region 2 Point Calib
                  noError = Do2PointCalib(pipe, noError);
                  #endregion 2 Point Calib

                  #region 1 Point Calib
                  noError = Do1PointCalib(pipe, noError);
                  #endregion 1 Point Calib
               }
            }
         }
         catch (Exception e)
         {
            // An exception counts as a failure, so the same error path below runs.
            noError = false;
            Log.Warning("Unexpected Exception", e);
         }
         if (!noError)
         {
            // The next RefreshValues reads this flag. While it is true, a name change that does
            // not start from an empty name adds or removes nothing.
            errorOccured = true;
            Log.Information("An Error occured while trying to read data from server");
            // Any failure (a failed read, a failed write or an exception) shows this text,
            // replacing the "idle" the helpers leave behind.
            ModbusServerStatus = "Timeout while Connecting to server";
         }
         else
         {
            errorOccured = false;
         }

         Log.Verbose("#end");
      }

      #region DoData
      #region WriteBufferSize
      /// <summary>
      /// Sends a new buffer size for each BlueInOne whose iBufferSize_new differs from iBufferSize,
      /// but only when bNewData is set; otherwise the pending value is set back to the current one,
      /// which drops the request. For example, with iBufferSize 10, iBufferSize_new 20 and bNewData
      /// true, 20 is sent for that index; with bNewData false, iBufferSize_new becomes 10 again.
      /// </summary>
      private bool WriteBufferSize(NewPipe pipe, bool noError)
      {
         for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
         {
            if (globalVariables.gBlueInOne[i].Data.iBufferSize_new != globalVariables.gBlueInOne[i].Data.iBufferSize)
            {
               if (globalVariables.gBlueInOne[i].Data.bNewData)
               {
                  ModbusServerStatus = "Writing Buffer Size";
                  // Once an earlier write has failed, the pipe call is skipped here and in the
                  // other helpers, but the status text still changes to the "Writing" message and
                  // back to "idle".
                  if (noError)
                  {
                     noError = pipe.WriteBioSensorBuffer(i, globalVariables.gBlueInOne[i].Data.iBufferSize_new);
                  }
                  ModbusServerStatus = "idle";
               }
               else
               {
                  globalVariables.gBlueInOne[i].Data.iBufferSize_new = globalVariables.gBlueInOne[i].Data.iBufferSize;
               }
            }
         }
         return noError;
      }
      #endregion WriteBufferSize

      #region WriteReset
      /// <summary>
      /// Sends a reset by index for each BlueInOne whose bReset is set; this method does not clear
      /// bReset.
      /// </summary>
      private bool WriteReset(NewPipe pipe, bool noError)
      {
         for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
         {
            if (globalVariables.gBlueInOne[i].Data.bReset)
            {
               ModbusServerStatus = "Writing Sensor Reset";
               if (noError)
               {
                  noError = pipe.WriteSensorReset(i);
               }
               ModbusServerStatus = "idle";
            }
         }
         return noError;
      }
      #endregion WriteReset

      #region Write2PointCalibValue
      /// <summary>
      /// Sends a two-point calibration value for each BlueInOne and channel, addressed by the
      /// entry's stName and the channel index. Unlike WriteBufferSize, the else here pairs with the
      /// outer comparison. A value that differs while bNewData is false is therefore left pending
      /// for a later exchange, and the copy-back runs only when the two values already match.
      /// </summary>
      private bool Write2PointCalibValue(NewPipe pipe, bool noError)
      {
         for (int bio = 0; bio < globalVariables.NO_OF_BLUEINONE; bio++)
         {
            // This method and Do2PointCalib index channels 0 to 2, so BlueChannel must hold at
            // least three entries or the indexing throws.
            for (int chn = 0; chn < 3; chn++)
            {
               if (globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].fl2PointCalibValue_new != globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].fl2PointCalibValue)
               {
                  if (globalVariables.gBlueInOne[bio].Data.bNewData)
                  {
                     ModbusServerStatus = "Writing Two Point Calib Value";
                     if (noError)
                     {
                        noError = pipe.TwoCalibValue(globalVariables.gBlueInOne[bio].Preferences.stName, chn, globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].fl2PointCalibValue_new);
                     }
                     ModbusServerStatus = "idle";
                  }
               }
               else
               {
                  globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].fl2PointCalibValue_new = globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].fl2PointCalibValue;
               }
            }
         }
         return noError;
      }
      #endregion Write2PointCalibValue

      #region Do2PointCalib
      /// <summary>
      /// Starts a two-point calibration for each channel whose bDo2Point is set, addressed by
      /// stName and channel index; this method does not clear the flag.
      /// </summary>
      private bool Do2PointCalib(NewPipe pipe, bool noError)
      {
         for (int bio = 0; bio < globalVariables.NO_OF_BLUEINONE; bio++)
         {
            for (int chn = 0; chn < 3; chn++)
            {
               if (globalVariables.gBlueInOne[bio].Data.BlueChannel[chn].bDo2Point)
               {
                  ModbusServerStatus = "Starting Two Point Calibration";
                  if (noError)
                  {
                     noError = pipe.TwoCalibSensor(globalVariables.gBlueInOne[bio].Preferences.stName, chn);
                  }
                  ModbusServerStatus = "idle";
               }
            }
         }
         return noError;
      }
      #endregion Do2PointCalib

      #region Do1PointCalib
      /// <summary>
      /// Starts a one-point calibration for each BlueInOne with bDo1Pt set. It is addressed only by
      /// stName, with no channel index.
      /// </summary>
      private bool Do1PointCalib(NewPipe pipe, bool noError)
      {
         for (int bio = 0; bio < globalVariables.NO_OF_BLUEINONE; bio++)
         {
            if (globalVariables.gBlueInOne[bio].Data.bDo1Pt)
            {
               ModbusServerStatus = "Start One Point Calib";
               if (noError)
               {
                  noError = pipe.CalibSensor(globalVariables.gBlueInOne[bio].Preferences.stName);
               }
               ModbusServerStatus = "idle";
            }
         }
         return noError;
      }
      #endregion Do1PointCalib
      #endregion DoData

      #region RefreshValues
      /// <summary>
      /// Walks every device array in the same pattern, comparing each slot by name with its copy in
      /// globalVariablesOld. Add or remove runs only when the name changed and either the last
      /// exchange had no error or the old name was empty. Old "" to "A" adds A; "A" to "" removes
      /// A; "A" to "B" passes the test but matches neither branch, so nothing is added or removed.
      /// Each slot with a non-empty name is then updated.
      /// </summary>
      private void RefreshValues()
      {
         for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
         {
            // With errorOccured true only the second test can hold. After a failed exchange, an
            // entry whose old name was empty is still added, but an entry whose name was cleared
            // is not removed in this pass.
            if (((globalVariables.gBlueInOne[i].Preferences.stName != globalVariablesOld.gBlueInOne[i].Preferences.stName) && !errorOccured) ||
               ((globalVariables.gBlueInOne[i].Preferences.stName != globalVariablesOld.gBlueInOne[i].Preferences.stName) && (globalVariablesOld.gBlueInOne[i].Preferences.stName == "")))
            {
               if (globalVariablesOld.gBlueInOne[i].Preferences.stName == "")
               {
                  // Add receives the whole current entry, while Remove below receives only the old
                  // name, because the current slot's name is already empty.
                  AddBioSensorToOPC(globalVariables.gBlueInOne[i]);
               }
               else if (globalVariables.gBlueInOne[i].Preferences.stName == "")
               {
                  RemoveBioSensorFromOPC(globalVariablesOld.gBlueInOne[i].Preferences.stName);
               }
            }
            // Comes after the add, so a newly added entry is also passed to UpdateOPCBio in the
            // same pass.
            if (globalVariables.gBlueInOne[i].Preferences.stName != "")
            {
               UpdateOPCBio(globalVariables.gBlueInOne[i]);
            }

            // Runs whether or not an add or remove happened, so in every iteration the old
            // snapshot takes the current slot's values for the next comparison.
            BlueInOne.Clone(globalVariables.gBlueInOne[i], ref globalVariablesOld.gBlueInOne[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_BLUEVARY; i++)
         {
            // BlueVary slots are compared by Controller.stName rather than a top-level name;
            // otherwise the same rules apply.
            if (((globalVariables.gBlueVary[i].Controller.stName != globalVariablesOld.gBlueVary[i].Controller.stName) && !errorOccured) ||
               ((globalVariables.gBlueVary[i].Controller.stName != globalVariablesOld.gBlueVary[i].Controller.stName) && (globalVariablesOld.gBlueVary[i].Controller.stName == "")))
            {
               if (globalVariablesOld.gBlueVary[i].Controller.stName == "")
               {
                  AddBlueVarySensorToOPC(globalVariables.gBlueVary[i]);
               }
               else if (globalVariables.gBlueVary[i].Controller.stName == "")
               {
                  RemoveBlueVarySensorFromOPC(globalVariablesOld.gBlueVary[i].Controller.stName);
               }
            }
            if (globalVariables.gBlueVary[i].Controller.stName != "")
            {
               UpdateOPCBlueVary(globalVariables.gBlueVary[i]);
            }

            BlueVary.Clone(globalVariables.gBlueVary[i], ref globalVariablesOld.gBlueVary[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_BACCOM; i++)
         {
            // BACCom entries are compared by stComPort. A change of port counts as a name change,
            // and a port cleared to empty as a removal.
            if (((globalVariables.gBACCom[i].stComPort != globalVariablesOld.gBACCom[i].stComPort) && !errorOccured) ||
               ((globalVariables.gBACCom[i].stComPort != globalVariablesOld.gBACCom[i].stComPort) && (globalVariablesOld.gBACCom[i].stComPort == "")))
            {
               if (globalVariablesOld.gBACCom[i].stComPort == "")
               {
                  AddBACComSensorToOPC(globalVariables.gBACCom[i]);
               }
               else if (globalVariables.gBACCom[i].stComPort == "")
               {
                  RemoveBACComSensorFromOPC(globalVariablesOld.gBACCom[i].stComPort);
               }
            }
            if (globalVariables.gBACCom[i].stComPort != "")
            {
               UpdateOPCBACCom(globalVariables.gBACCom[i]);
            }

            BACCom.Clone(globalVariables.gBACCom[i], ref globalVariablesOld.gBACCom[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_BLUESINGLE; i++)
         {
            if (((globalVariables.gSinglesensor[i].stName != globalVariablesOld.gSinglesensor[i].stName) && !errorOccured) ||
               ((globalVariables.gSinglesensor[i].stName != globalVariablesOld.gSinglesensor[i].stName) && (globalVariablesOld.gSinglesensor[i].stName == "")))
            {
               if (globalVariablesOld.gSinglesensor[i].stName == "")
               {
                  AddSingleSensorToOPC(globalVariables.gSinglesensor[i]);
               }
               else if (globalVariables.gSinglesensor[i].stName == "")
               {
                  RemoveSingleSensorFromOPC(globalVariablesOld.gSinglesensor[i].stName);
               }
            }
            if (globalVariables.gSinglesensor[i].stName != "")
            {
               UpdateOPCSingle(globalVariables.gSinglesensor[i]);
            }

            SingleSensor.Clone(globalVariables.gSinglesensor[i], ref globalVariablesOld.gSinglesensor[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_SCALE; i++)
         {
            if (((globalVariables.gScale[i].stName != globalVariablesOld.gScale[i].stName) && !errorOccured) ||
               ((globalVariables.gScale[i].stName != globalVariablesOld.gScale[i].stName) && (globalVariablesOld.gScale[i].stName == "")))
            {
               if (globalVariablesOld.gScale[i].stName == "")
               {
                  AddScaleToOPC(globalVariables.gScale[i]);
               }
               else if (globalVariables.gScale[i].stName == "")
               {
                  RemoveScaleFromOPC(globalVariablesOld.gScale[i].stName);
               }
            }
            if (globalVariables.gScale[i].stName != "")
            {
               UpdateOPCScale(globalVariables.gScale[i]);
            }

            // Qualified with VeldaDor so the call binds to that namespace's Scale type.
            VeldaDor.Scale.Clone(globalVariables.gScale[i], ref globalVariablesOld.gScale[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_COUNTERS; i++)
         {
            if (((globalVariables.gCounterbox[i].stName != globalVariablesOld.gCounterbox[i].stName) && !errorOccured) ||
               ((globalVariables.gCounterbox[i].stName != globalVariablesOld.gCounterbox[i].stName) && (globalVariablesOld.gCounterbox[i].stName == "")))
            {
               if (globalVariablesOld.gCounterbox[i].stName == "")
               {
                  AddCounterboxToOPC(globalVariables.gCounterbox[i]);
               }
               else if (globalVariables.gCounterbox[i].stName == "")
               {
                  RemoveCounterboxFromOPC(globalVariablesOld.gCounterbox[i].stName);
               }
            }
            if (globalVariables.gCounterbox[i].stName != "")
            {
               UpdateOPCCounterbox(globalVariables.gCounterbox[i]);
            }

            Counterbox.Clone(globalVariables.gCounterbox[i], ref globalVariablesOld.gCounterbox[i]);
         }
         // The loops from here to the end differ only in the array, its count field and the Add,
         // Remove, Update and Clone calls. A change to the comparison rules must be repeated in
         // each loop.
         for (int i = 0; i < globalVariables.NO_OF_TRACE; i++)
         {
            if (((globalVariables.gTrace[i].stName != globalVariablesOld.gTrace[i].stName) && !errorOccured) ||
               ((globalVariables.gTrace[i].stName != globalVariablesOld.gTrace[i].stName) && (globalVariablesOld.gTrace[i].stName == "")))
            {
               if (globalVariablesOld.gTrace[i].stName == "")
               {
                  AddTraceToOPC(globalVariables.gTrace[i]);
               }
               else if (globalVariables.gTrace[i].stName == "")
               {
                  RemoveTraceFromOPC(globalVariablesOld.gTrace[i].stName);
               }
            }
            if (globalVariables.gTrace[i].stName != "")
            {
               UpdateOPCTrace(globalVariables.gTrace[i]);
            }

            Trace.Clone(globalVariables.gTrace[i], ref globalVariablesOld.gTrace[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_FREMDSENSOREN; i++)
         {
            if (((globalVariables.gFremdsensor[i].stName != globalVariablesOld.gFremdsensor[i].stName) && !errorOccured) ||
               ((globalVariables.gFremdsensor[i].stName != globalVariablesOld.gFremdsensor[i].stName) && (globalVariablesOld.gFremdsensor[i].stName == "")))
            {
               if (globalVariablesOld.gFremdsensor[i].stName == "")
               {
                  AddFremdsensorToOPC(globalVariables.gFremdsensor[i]);
               }
               else if (globalVariables.gFremdsensor[i].stName == "")
               {
                  RemoveFremdsensorFromOPC(globalVariablesOld.gFremdsensor[i].stName);
               }
            }
            if (globalVariables.gFremdsensor[i].stName != "")
            {
               UpdateOPCFremdsensor(globalVariables.gFremdsensor[i]);
            }

            Fremdsensor.Clone(globalVariables.gFremdsensor[i], ref globalVariablesOld.gFremdsensor[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_KRYO; i++)
         {
            if (((globalVariables.gKryo[i].stName != globalVariablesOld.gKryo[i].stName) && !errorOccured) ||
               ((globalVariables.gKryo[i].stName != globalVariablesOld.gKryo[i].stName) && (globalVariablesOld.gKryo[i].stName == "")))
            {
               if (globalVariablesOld.gKryo[i].stName == "")
               {
                  AddKryoToOPC(globalVariables.gKryo[i]);
               }
               else if (globalVariables.gKryo[i].stName == "")
               {
                  RemoveKryoFromOPC(globalVariablesOld.gKryo[i].stName);
               }
            }
            if (globalVariables.gKryo[i].stName != "")
            {
               UpdateOPCKryo(globalVariables.gKryo[i]);
            }

            Kryostat.Clone(globalVariables.gKryo[i], ref globalVariablesOld.gKryo[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_SOFTSENSOREN; i++)
         {
            if (((globalVariables.gSoftsensor[i].stName != globalVariablesOld.gSoftsensor[i].stName) && !errorOccured) ||
               ((globalVariables.gSoftsensor[i].stName != globalVariablesOld.gSoftsensor[i].stName) && (globalVariablesOld.gSoftsensor[i].stName == "")))
            {
               if (globalVariablesOld.gSoftsensor[i].stName == "")
               {
                  AddSoftsensorToOPC(globalVariables.gSoftsensor[i]);
               }
               else if (globalVariables.gSoftsensor[i].stName == "")
               {
                  RemoveSoftsensorFromOPC(globalVariablesOld.gSoftsensor[i].stName);
               }
            }
            if (globalVariables.gSoftsensor[i].stName != "")
            {
               UpdateOPCSoftsensor(globalVariables.gSoftsensor[i]);
            }

            Softsensor.Clone(globalVariables.gSoftsensor[i], ref globalVariablesOld.gSoftsensor[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_STIRRERS; i++)
         {
            if (((globalVariables.gStirrer[i].stName != globalVariablesOld.gStirrer[i].stName) && !errorOccured) ||
               ((globalVariables.gStirrer[i].stName != globalVariablesOld.gStirrer[i].stName) && (globalVariablesOld.gStirrer[i].stName == "")))
            {
               if (globalVariablesOld.gStirrer[i].stName == "")
               {
                  AddStirrerSensorToOPC(globalVariables.gStirrer[i]);
               }
               else if (globalVariables.gStirrer[i].stName == "")
               {
                  RemoveStirrerSensorFromOPC(globalVariablesOld.gStirrer[i].stName);
               }
            }
            if (globalVariables.gStirrer[i].stName != "")
            {
               UpdateOPCStirrer(globalVariables.gStirrer[i]);
            }

            Stirrer.Clone(globalVariables.gStirrer[i], ref globalVariablesOld.gStirrer[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_HAMILTON; i++)
         {
            if (((globalVariables.gHamilton[i].stName != globalVariablesOld.gHamilton[i].stName) && !errorOccured) ||
               ((globalVariables.gHamilton[i].stName != globalVariablesOld.gHamilton[i].stName) && (globalVariablesOld.gHamilton[i].stName == "")))
            {
               if (globalVariablesOld.gHamilton[i].stName == "")
               {
                  AddHamiltonSensorToOPC(globalVariables.gHamilton[i]);
               }
               else if (globalVariables.gHamilton[i].stName == "")
               {
                  RemoveHamiltonSensorFromOPC(globalVariablesOld.gHamilton[i].stName);
               }
            }
            if (globalVariables.gHamilton[i].stName != "")
            {
               UpdateOPCHamilton(globalVariables.gHamilton[i]);
            }
            Hamilton.Clone(globalVariables.gHamilton[i], ref globalVariablesOld.gHamilton[i]);
         }
         for (int i = 0; i < globalVariables.NO_OF_REGLO; i++)
         {
            if (((globalVariables.gReglo[i].stName != globalVariablesOld.gReglo[i].stName) && !errorOccured) ||
               ((globalVariables.gReglo[i].stName != globalVariablesOld.gReglo[i].stName) && (globalVariablesOld.gReglo[i].stName == "")))
            {
               if (globalVariablesOld.gReglo[i].stName == "")
               {
                  AddRegloSensorToOPC(globalVariables.gReglo[i]);
               }
               else if (globalVariables.gReglo[i].stName == "")
               {
                  RemoveRegloSensorFromOPC(globalVariablesOld.gReglo[i].stName);
               }
            }
            if (globalVariables.gReglo[i].stName != "")
            {
               UpdateOPCReglo(globalVariables.gReglo[i]);
            }
            Reglo_icc.Clone(globalVariables.gReglo[i], ref globalVariablesOld.gReglo[i]);
         }
      }
      #endregion RefreshValues
      #region Check License Key
      /// <summary>
      /// Sets the message only when gKeyState.bOPC is false and never clears it, so the text stays
      /// until another writer of ModbusServerStatus replaces it.
      /// </summary>
      private void CheckLicenseKey()
      {
         if (!globalVariables.gKeyState.bOPC)
         {
            ModbusServerStatus = "No valid Software Key!";
         }
      }
      #endregion Check License Key
      #endregion ReadData
   }
}
