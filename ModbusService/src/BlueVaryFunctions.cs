using VeldaDor;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    /// <summary>
    /// Polls TCP-connected calibration controllers. It starts one- and two-point calibrations from
    /// the sensor flags and refreshes configuration and readings.
    /// </summary>
    public class BlueVaryFunctions : IDisposable
    {
        /// <summary>
        /// The handle is never assigned in this class, so Dispose passes IntPtr.Zero to
        /// CloseHandle.
        /// </summary>
        private IntPtr handle;
        private readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;              // Flag: Has Dispose already been called?
        private int iRefreshcounter;

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        // Do not re-create Dispose clean-up code here.

        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// constructor
        /// </summary>
        public BlueVaryFunctions() : base() { }


        #region Dispose

        public void Dispose()
        {
            // Call the private Dispose(bool) helper and indicate
            // that we want to clean up managed and unmanaged resources.
            Dispose(true);

            // Now suppress finalization.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The idea here is that Dispose(Boolean) knows whether it is
            // being called to do explicit cleanup (the Boolean is true)
            // versus being called due to a garbage collection (the Boolean
            // is false). This distinction is useful because, when being
            // disposed explicitly, the Dispose(Boolean) method can safely
            // execute code using reference type fields that refer to other
            // objects knowing for sure that these other objects have not been
            // finalized or disposed of yet. When the Boolean is false,
            // the Dispose(Boolean) method should not execute code that
            // refer to reference type fields because those objects may
            // have already been finalized."
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    this.component.Dispose();
                }

                // Call the appropriate methods to clean up
                // unmanaged resources here.
                // If disposing is false,
                // only the following code is executed.
                CloseHandle(this.handle);
                this.handle = IntPtr.Zero;

                // Note that this is not thread safe.
                // Another thread could start disposing the object
                // after the managed resources are disposed,
                // but before the disposed flag is set to true.
                // If thread safety is necessary,
                // it must be implemented by the client.
            }
            // The flag is set on every call, so repeated Dispose calls do nothing more.
            disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives the base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~BlueVaryFunctions()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion Dispose

        /// <summary>
        /// Communication Thread with BlueVary
        /// </summary>
        [STAThread]
        public void BlueVaryTCPThread()
        {
            // Runs until the service is disabled. The 1 ms sleep keeps the loop from spinning at
            // full load. An exception skips the rest of the current pass, but the loop keeps
            // going.
            while (BlueService.Enabled)
            {
                try
                {
                    if (BlueService.GbRefreshBVTCP)	//do the service has a BlueVary TCP send new values?
                    {
                        // The flag is cleared before the work starts, so a refresh requested
                        // during this pass triggers one more pass.
                        BlueService.GbRefreshBVTCP = false;      // don't come here until values change !

                        for (int varyIndex = 0; varyIndex < Globalvars.cNO_OF_BLUEVARY; varyIndex++)		//BlueVary
                        {
                            // Only slots with a controller name and a TCP interface are handled.
                            // Slots are fixed at 16.
                            if (BlueService.globalVariables.gBlueVary[varyIndex].Controller.stName != "" && BlueService.globalVariables.gBlueVary[varyIndex].Controller.Interfacetype == BlueVaryInterface.ModbusTCP)
                            {
                                //Check the Zero Cal flags
                                for (int ActiveSensor = 0; ActiveSensor < VeldaDor.BlueVary.iSensors; ActiveSensor++)
                                {
                                    //It's not good enough to simply actuate both calibration flags because that would wait for the completion then a second calibration sequence would occur
                                    VeldaDor.BlueVary bv = BlueService.globalVariables.gBlueVary[varyIndex];
                                    // When sensors 0 and 1 both request a one-point calibration,
                                    // they are combined into a single calibration with selector
                                    // -1. Both flags are cleared before the per-sensor check
                                    // below, so no second sequence starts.
                                    if (bv.Sensors[0].bDo1Pt && bv.Sensors[1].bDo1Pt)	//handshake must be done for both bits first
                                    {
                                        int both_iSel = -1;
                                        VeldaDor.BlueVaryCommunication.DoOnePointCalibTCP(ref BlueService.globalVariables, BlueService.globalVariables.gBlueVary[varyIndex].Controller.stName, both_iSel);
                                        bv.Sensors[0].bDo1Pt = false;
                                        bv.Sensors[1].bDo1Pt = false;
                                    }

                                    if (BlueService.globalVariables.gBlueVary[varyIndex].Sensors[ActiveSensor].bDo1Pt)	//handshake must be done for both bits first
                                    {
                                        // The selector is 1-based: sensor 0 is sent as 1.
                                        int iSel = ActiveSensor + 1;
                                        VeldaDor.BlueVaryCommunication.DoOnePointCalibTCP(ref BlueService.globalVariables, BlueService.globalVariables.gBlueVary[varyIndex].Controller.stName, iSel);
                                        BlueService.globalVariables.gBlueVary[varyIndex].Sensors[ActiveSensor].bDo1Pt = false;
                                    }

                                    //Check on the 2pt cal flow, only continue if the module is ready
                                    if (BlueService.globalVariables.gBlueVary[varyIndex].Controller.TCPModState == WSMBT.Result.ok &&
                                        BlueService.globalVariables.gBlueVary[varyIndex].Sensors[ActiveSensor].fl2PointCalibValue != BlueService.globalVariables.gBlueVary[varyIndex].Sensors[ActiveSensor].fl2PointCalibValue_new)
                                    {
                                        // A new two-point value is written only when the module
                                        // state is ok and the value differs. Forcing a full
                                        // refresh afterwards reloads the configuration this pass.
                                        VeldaDor.BlueVaryCommunication.WriteTwoPointCalibTCP(BlueService.globalVariables.gBlueVary[varyIndex], ActiveSensor);
                                        BlueService.globalVariables.gBlueVary[varyIndex].Controller.bRefreshAll = true;
                                    }
                                    if (BlueService.globalVariables.gBlueVary[varyIndex].Controller.TCPModState == WSMBT.Result.ok &&
                                        BlueService.globalVariables.gBlueVary[varyIndex].Sensors[ActiveSensor].iDo2Point == -1)
                                    {
                                        // An iDo2Point value of -1 requests a two-point
                                        // calibration run.
                                        VeldaDor.BlueVaryCommunication.DoTwoPointCalibTCP(BlueService.globalVariables.gBlueVary[varyIndex], ActiveSensor);
                                        BlueService.globalVariables.gBlueVary[varyIndex].Controller.bRefreshAll = true;
                                    }
                                }//ActiveSensor

                                // The configuration is read when the shared counter is 0 or when a
                                // refresh was forced. A forced read resets the counter so the
                                // regular schedule restarts from here.
                                if (iRefreshcounter == 0 || BlueService.globalVariables.gBlueVary[varyIndex].Controller.bRefreshAll)
                                {
                                    BlueService.globalVariables.gBlueVary[varyIndex].Controller.bRefreshAll = false;
                                    iRefreshcounter = 0;
                                    VeldaDor.BlueVaryCommunication.ReadConfigTCP(ref BlueService.globalVariables, BlueService.globalVariables.gBlueVary[varyIndex].Controller.stName);
                                }
                                VeldaDor.BlueVaryCommunication.ReadValuesTCP(ref BlueService.globalVariables, BlueService.globalVariables.gBlueVary[varyIndex].Controller.stName);
                            }
                        }//varyIndex
                        // The counter is shared by all controllers and advances once per pass, so
                        // every controller rereads its configuration every third pass.
                        iRefreshcounter++;
                        iRefreshcounter %= 3;							//read config only every third cycle	
                    }
                    System.Threading.Thread.Sleep(1);
                }
                catch (Exception ex)
                {
                    Log.Warning("Exception in BlueVary TCP function", ex);
                }
            }
        }

        private static ILog<BlueVaryFunctions> Log { get; } = LogProvider.GetLogger().GetService<ILog<BlueVaryFunctions>>();
    }
}
