/*
 * Polls BACCom multiplexers that share one serial port. Each BACCom routes the line to one of 16
 * ports, so only one sensor, BlueInOne device or counter box is talked to at a time. BAC_Thread
 * picks the BACCom entries for the port given to the constructor and hands each one to ScanBacCom.
 * ScanBacCom opens the port, runs either a full search or a value readout with an occasional
 * one-port rescan, and closes the port again on both success and failure. Results go into the
 * shared BlueService.globalVariables tables, matched to devices through ActiveLineNumber and each
 * device's preferred ID.
 */
using VeldaDor;
using VeldaDor.Extensions;
using System;
using System.IO.Ports;
using System.Linq;
using static VeldaDor.BACCom;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    public class BACComFunctions
    {
        //Ctor
        public BACComFunctions(string port)
        {
            // The port name decides which gBACCom entries BAC_Thread polls; it is compared by
            // exact string equality with each entry's stComPort.
            gstPort = port;
        }

        #region Enums and Constants
        /// <summary>
        /// Entries whose iErrorcounter has reached this count are skipped by BAC_Thread; the
        /// counter is only read in this class, never changed.
        /// </summary>
        private const int MAXERROR = 10;
        /// <summary>
        /// Number of routable ports per BACCom; the loops here use indices 0 to 15, the same range
        /// the rescan pointer wraps through with its mask of 15.
        /// </summary>
        private const int MAXPORTS = 16;

        //To detect BAC Functions
        public enum BACComState
        {
            idle,
            route,
            routed,
            unroute
        };

        public enum BACComJob
        {
            none,
            search,
            signal,
            pressure
        };

        //holds the current port
        private string gstPort = "";

        #endregion Enums and Constants

        #region Properties
        public string ServiceName { get; private set; }

        /// <summary>
        /// Matched against each device's ComLineNumber, so only devices configured for this line
        /// are updated from this BACCom's ports. It is read, not set, in this class, at the start
        /// of each readout, search and error pass.
        /// </summary>
        public int ActiveLineNumber { get; internal set; }
        #endregion Properties

        #region Functions
        #region BAC Thread Stuff
        public void BAC_Thread()
        {
            // The bound is NO_OF_BACCOM, so every entry of gBACCom is considered for polling.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_BACCOM; i++)
            {
                BACCom bacCom = BlueService.globalVariables.gBACCom[i];
                if (bacCom.iErrorcounter < MAXERROR && bacCom.stComPort == gstPort)
                {
                    try
                    {
                        SerialPort serialPort = bacCom.stComPort.GetSerialPort(BlueService.globalVariables);
                        // A 2000 ms read timeout bounds each read, so a silent device costs at
                        // most two seconds per read instead of blocking on the default infinite
                        // timeout.
                        serialPort.ReadTimeout = 2000;
                        // A failure to get the port is caught just below; failures during the scan
                        // itself are caught inside ScanBacCom, which also flags the affected
                        // devices.
                        ScanBacCom(bacCom, serialPort);
                    }
                    catch (Exception e) { Log.Warning($"Error in serial communication with bacCom {bacCom.iID} on port {bacCom.stComPort}", e); }
                }
            }
            // The constructor is the only place gstPort is set, so after this the instance matches
            // only entries whose port string is empty.
            gstPort = "";           //reset the current port
        }

        private void ScanBacCom(BACCom bacCom, SerialPort serialPort)
        {
            Log.Verbose("Enter BaccomPort: " + bacCom.stComPort);

            try
            {
                //testing has shown that some modems don't switch automatically to needed baudrate
                try
                {
                    serialPort.Open();
                }
                catch (System.IO.IOException ex)
                {
                    // Only an IOException from the first Open leads here; the baud rate is forced
                    // to 1 and Open is retried once, and a second failure falls to the outer
                    // catch.
                    serialPort.BaudRate = 1;
                    serialPort.Open();
                    Log.Debug($"Baudrate for Baccom changed to 1 @ {bacCom.stComPort} (Moxa-Workaround!) \r\nError:" + ex.Message);
                }

                // bScanall selects a full search of all 16 ports; BacComScanAll clears it only
                // after its initial ID read succeeded, so a failed search is repeated on the next
                // pass.
                if (bacCom.bScanall)
                    BacComScanAll(ref bacCom, serialPort);
                else
                {
                    BacComGetValues(ref bacCom, serialPort);

                    // BacComGetValues has just advanced iRescancounter modulo 4, so this holds on
                    // every fourth readout: from 0 the counter goes 1, 2, 3, 0, and the rescan
                    // runs on the fourth.
                    if (bacCom.iRescancounter == 0)				//do something like a slow background processing !!!
                    {
                        BacComRescan(ref bacCom, serialPort);
                    }
                }

                CloseSerialPort(serialPort);
            }
            catch (Exception ex)
            {
                Log.Warning($"Error in serial communication with bacCom {bacCom.iID} on port {bacCom.stComPort}", ex);
                // SetComError marks the devices found on this BACCom as timed out or in error, so
                // a failed exchange is visible in their states rather than leaving old values
                // looking current.
                SetComError(bacCom);
                CloseSerialPort(serialPort);
            }

            Log.Verbose("Exit BaccomPort: " + bacCom.stComPort);
        }

        /// <summary>
        /// Discards pending input and output before closing, so stale bytes are not seen after the
        /// next open; exceptions are logged and swallowed here.
        /// </summary>
        private static void CloseSerialPort(SerialPort serialPort)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Error in serial communication on port {serialPort.PortName}", ex);
            }
        }

        /// <summary>
        /// Probes at most one unknown port per call, so empty ports are covered slowly in the
        /// background while known ports keep being read every pass.
        /// </summary>
        private static void BacComRescan(ref BACCom bacCom, SerialPort serialPort)
        {
            Log.Verbose("Enter BaccomPort: " + bacCom.ComPort);

            do
            {
                // The pointer moves forward before testing, so each call starts after the port
                // probed last time, and the mask wraps 15 back to 0. Example: pointer 5, port 6
                // holding ID 12 and port 7 holding 0 stops at 7. The loop also stops on reaching 0
                // even if port 0 is occupied, and the check below then leaves this call with
                // nothing to probe.
                bacCom.iRescanpointer++;						//set marker for next scan
                bacCom.iRescanpointer &= 15;
            }
            while (bacCom.Ports[bacCom.iRescanpointer].iID > 0 && (bacCom.iRescanpointer != 0));
            //search next empty port or overrun

            if (bacCom.Ports[bacCom.iRescanpointer].iID <= 0)	//scan next sensor
            {
                SingleSensor TmpSingleSensor = new SingleSensor();
                // The line is unrouted before the result is evaluated, so it is released whether
                // or not a device answered.
                BAC_Route(serialPort, ref bacCom, bacCom.iRescanpointer);  //route current bcm
                Blue232State state = Blue232State.Timeout;                                //read id of bcm
                using (var bSensor = new Blue232())
                {
                    state = bSensor.ReadID(serialPort, ref TmpSingleSensor);
                }
                BAC_Unroute(serialPort, ref bacCom);
                //unroute 

                if (state == Blue232State.OK)	//if somebody is there
                {
                    //read data from current port
                    bacCom.Ports[bacCom.iRescanpointer].iID = TmpSingleSensor.iSensorID;
                    bacCom.Ports[bacCom.iRescanpointer].stSensor = TmpSingleSensor.stGas;
                    bacCom.Ports[bacCom.iRescanpointer].iError = 0;

                    //check previous ports for the same sensor
                    for (int i = 0; i < MAXPORTS; i++)
                    {
                        // Any other port listing the same sensor ID is cleared, so a device that
                        // moved to a new port is only listed once. Example: ID 7 found on port 4
                        // while port 9 still says 7 leaves port 9 at 0 with an empty gas name.
                        if (bacCom.iRescanpointer != i)		//not my port
                        {
                            if (bacCom.Ports[i].iID == TmpSingleSensor.iSensorID)
                            {
                                bacCom.Ports[i].iID = 0;
                                bacCom.Ports[i].stSensor = "";
                            }
                        }
                    }
                }
                else if (bacCom.Ports[bacCom.iRescanpointer].iID < 0)
                {
                    // Only ports holding a negative ID count failed probes; on the fourth failure
                    // (iError above 3) the port is reset to 0. A port already at 0 stays unchanged
                    // when nobody answers.
                    bacCom.Ports[bacCom.iRescanpointer].iError++;
                    if (bacCom.Ports[bacCom.iRescanpointer].iError > 3)
                    {
                        bacCom.Ports[bacCom.iRescanpointer].iID = 0;
                        bacCom.Ports[bacCom.iRescanpointer].stSensor = "";
                    }
                }
                TmpSingleSensor.Dispose();
            }

            Log.Verbose("Exit BaccomPort: " + bacCom.ComPort);
        }

        /// <summary>
        /// Reads every known port: for each port with a positive ID it routes to the configured
        /// single sensors, BlueInOne devices and, on port 12, the counter box matching that ID on
        /// this line, reads them and unroutes again.
        /// </summary>
        private void BacComGetValues(ref BACCom bacCom, SerialPort serialPort)
        {
            Log.Verbose("Enter BaccomPort: " + bacCom.ComPort);

            int iLineNumber = this.ActiveLineNumber;
            // Unrouting first means no port is still connected when the barometric pressure is
            // read for this pass.
            BAC_Unroute(serialPort, ref bacCom);		//just to be safe
            ReadPressure(serialPort, ref bacCom);	//get barometric pressure in case there is a TCS

            // The mask keeps the counter in 0 to 3; ScanBacCom triggers a rescan whenever it comes
            // back to 0.
            bacCom.iRescancounter++;
            bacCom.iRescancounter &= 3;

            //readout all bacports with port = 0
            for (int i = 0; i < MAXPORTS; i++)
            {
                if (bacCom.Ports[i].iID > 0)		//valid sensor there
                {
                    for (int sensorsCount = 0; sensorsCount < BlueService.globalVariables.NO_OF_BLUESINGLE; sensorsCount++)
                    {
                        SingleSensor SingleSens = BlueService.globalVariables.gSinglesensor[sensorsCount];
                        if (SingleSens.ComLineNumber == iLineNumber)
                        {
                            // A sensor is read only when its configured ID equals the ID found on
                            // this port; the found ID is then recorded as its real ID.
                            if (SingleSens.iPrefSensorID == bacCom.Ports[i].iID)	//search for preferences ID = real Sensor ID
                            {
                                SingleSens.iSensorID = bacCom.Ports[i].iID;		//set the real id

                                //read data from sensor
                                BAC_Route(serialPort, ref bacCom, i);  //route sensor
                                // The pressure, converted to float from dfPressure, is written to
                                // every matched sensor whose gas string is non-empty and contains
                                // no "p", before its regular exchange.
                                if (!SingleSens.stGas.Equals("") && !SingleSens.stGas.Contains("p"))
                                {
                                    using (var bSensor = new Blue232())
                                    {
                                        bSensor.WritePressure(serialPort, Convert.ToSingle(bacCom.dfPressure));
                                    }
                                }
                                Blue232.SingleCom(serialPort, ref SingleSens);
                                BAC_Unroute(serialPort, ref bacCom); //unroute
                            }
                        }
                    }

                    //same for BlueInOne - no BACCOM read for Blue BIOS in background
                    for (int blueinoneCount = 0; blueinoneCount < BlueService.globalVariables.NO_OF_BLUEINONE; blueinoneCount++)
                    {
                        // BlueInOne devices are matched the same way, by line number and
                        // configured ID, and each is read with BioCom under its own route.
                        if (BlueService.globalVariables.gBlueInOne[blueinoneCount].Preferences.ComLineNumber == iLineNumber)
                        {
                            if (BlueService.globalVariables.gBlueInOne[blueinoneCount].Preferences.iPrefID == bacCom.Ports[i].iID)	//search for preferences ID = real Sensor ID
                            {
                                BAC_Route(serialPort, ref bacCom, i);  //route sensor
                                Blue232.BioCom(serialPort, ref BlueService.globalVariables.gBlueInOne[blueinoneCount]);
                                BAC_Unroute(serialPort, ref bacCom); //unroute
                            }
                        }
                    }

                    //Counterbox reading
                    if (i == 12)
                    {
                        // Counter boxes are only looked for on port 12, and only boxes of type
                        // BACCOM_CB on this line are read; each takes over the ID found on the
                        // port.
                        for (int counterCount = 0; counterCount < BlueService.globalVariables.NO_OF_COUNTERS; counterCount++)
                        {
                            Counterbox counterbox = BlueService.globalVariables.gCounterbox[counterCount];
                            if (counterbox.ComLineNumber == iLineNumber)
                            {
                                if (bacCom.Ports[i].iID != 0)
                                {
                                    if (counterbox.Boxtype == Counterbox.Counterboxtype.BACCOM_CB)
                                    {
                                        counterbox.iID = bacCom.Ports[i].iID;		//set the real id

                                        //read data from sensor
                                        BAC_Route(serialPort, ref bacCom, i);  //route sensor
                                        // The reset has to run before bReset is cleared, because
                                        // ResetCounterBox treats the box-level flag as a request
                                        // to clear all 12 counters.
                                        ResetCounterBox(serialPort, counterbox);

                                        counterbox.bReset = false;

                                        using (Blue232 Bsensor = new Blue232())
                                        {
                                            Bsensor.ReadCountertemp(serialPort, ref counterbox);
                                            // The pressure is copied onto the box and also handed
                                            // to Calcvalue for each of the 12 counters after its
                                            // raw values have been read.
                                            counterbox.dfPressure = bacCom.dfPressure;

                                            for (int CounterID = 0; CounterID < 12; CounterID++)
                                            {
                                                Bsensor.ReadValuesCounter(serialPort, ref counterbox.Counters[CounterID], CounterID);
                                                using (Counter c = new Counter())
                                                {
                                                    c.Calcvalue(ref counterbox, bacCom.dfPressure, CounterID);
                                                }
                                            }
                                            BAC_Unroute(serialPort, ref bacCom); //unroute
                                        }
                                    }
                                }   // alles fine - weiter mit dem nächsten Sensor
                            }   // alles fine - weiter mit dem nächsten NetworkDevice
                        }   
                    }
                }
            }
            Log.Verbose("Exit BaccomPort: " + bacCom.ComPort);
        }

        /// <summary>
        /// Clears counters on the device and in memory. With the box flag set all 12 counters are
        /// cleared; otherwise only those whose own flag is set. Each cleared counter gets its own
        /// flag reset, the clear command sent, all RINGBUBBERVALUES ring entries zeroed and dfValue
        /// set to 0. The box-level flag is left for the caller to reset.
        /// </summary>
        private static void ResetCounterBox(SerialPort serialPort, Counterbox counterBox)
        {
            Blue232 Bsensor = new Blue232();

            for (int counterID = 0; counterID < 12; counterID++)
            {
                if (counterBox.bReset || counterBox.Counters[counterID].bReset)
                {
                    counterBox.Counters[counterID].bReset = false;
                    Bsensor.ClearValuesCounter(serialPort, ref counterBox.Counters[counterID], counterID);
                    for (int x = 0; x < Counter.RINGBUBBERVALUES; x++)
                    {
                        counterBox.Counters[counterID].lCounter[x] = 0;
                        counterBox.Counters[counterID].dfValue = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the port table by probing all 16 ports in order, after first putting every
        /// device on this line into an error state.
        /// </summary>
        private void BacComScanAll(ref BACCom bacCom, SerialPort serialPort)
        {
            Log.Verbose("Enter BacComScanAll");

            Globalvars gVars = BlueService.globalVariables;

            int lineNumber = this.ActiveLineNumber;

            // Every single sensor and BlueInOne device on this line stays in COMError or Error
            // unless the search below completes.
            gVars.gSinglesensor.Where(x => x.ComLineNumber == lineNumber).ToList().ForEach(x => x.State = Blue232State.COMError);
            gVars.gBlueInOne.Where(x => x.Preferences.ComLineNumber == lineNumber).ToList().ForEach(x => x.Preferences.ModState = BlueInOneModbusStates.Error);

            BAC_Unroute(serialPort, ref bacCom);
            // -1 marks that no search is running; it only becomes 0 once the ID read on the BACCom
            // itself succeeds.
            bacCom.iSearchpointer = -1;

            //if there is only a simulator routed, the first readout will not work :o( 
            //its workaround in the simulator .... 
            if (VeldaDor.BACCom.ReadID(serialPort, ref bacCom))		//start with unroute, dump any data currently on line
            {
                // The pointer advances on an answer or once a port has failed twice. Example: port
                // 3 with iError 0 fails, iError becomes 1 and port 3 is probed again; a second
                // failure makes it 2 and the pointer moves to 4. iError is not reset here, so a
                // port with earlier failures is passed after one miss, and a silent port keeps its
                // previous ID and gas.
                bacCom.iSearchpointer = 0;
                do
                {
                    Blue232 bSensor = new Blue232();
                    SingleSensor TmpSingleSensor = new SingleSensor();
                    BAC_Route(serialPort, ref bacCom, bacCom.iSearchpointer);	//route current bcm
                    Blue232State state = bSensor.ReadID(serialPort, ref TmpSingleSensor);                    	//read id of bcm
                    BAC_Unroute(serialPort, ref bacCom);							//unroute 

                    if (state == Blue232State.OK)									//if somebody is there
                    {
                        bacCom.Ports[bacCom.iSearchpointer].iID = TmpSingleSensor.iSensorID;
                        bacCom.Ports[bacCom.iSearchpointer].stSensor = TmpSingleSensor.stGas;
                        bacCom.iSearchpointer++;									//increment for the next search	
                    }
                    else
                    {
                        bacCom.Ports[bacCom.iSearchpointer].iError++;
                        if (bacCom.Ports[bacCom.iSearchpointer].iError > 1)
                            bacCom.iSearchpointer++;
                    }

                    bSensor.Dispose();
                    TmpSingleSensor.Dispose();
                }
                while (bacCom.iSearchpointer < MAXPORTS);

                //do some finishing jobs
                bacCom.iSearchpointer = 0;
                // With bScanall cleared, later passes run readouts and rescans instead of a full
                // search.
                bacCom.bScanall = false;

                // Lifts the error states set at the start: sensors on this line go back to OK and
                // BlueInOne devices to Wait.
                for (int i = 0; i < gVars.NO_OF_BLUESINGLE; i++)
                {
                    if (gVars.gSinglesensor[i].ComLineNumber == lineNumber)
                        gVars.gSinglesensor[i].State = Blue232State.OK;
                }

                for (int i = 0; i < gVars.NO_OF_BLUEINONE; i++)
                {
                    if (gVars.gBlueInOne[i].Preferences.ComLineNumber == lineNumber)
                        gVars.gBlueInOne[i].Preferences.ModState = BlueInOneModbusStates.Wait;
                }
            }
            Log.Verbose("Exit BacComScanAll");
        }

        /// <summary>
        /// Uses the same matching as BacComGetValues but without any I/O. Matched sensors become
        /// Timeout, BlueInOne devices Error, and a BACCOM_CB counter box on port 12 gets bState
        /// false with all 12 counters in Error. Only ports with a positive ID are considered.
        /// </summary>
        private void SetComError(BACCom bacCom)
        {
            int iLineNumber = this.ActiveLineNumber;
            for (int i = 0; i < MAXPORTS; i++)
            {
                if (bacCom.Ports[i].iID > 0)		//valid sensor there
                {
                    for (int sensorsCount = 0; sensorsCount < BlueService.globalVariables.NO_OF_BLUESINGLE; sensorsCount++)
                    {
                        SingleSensor SingleSens = BlueService.globalVariables.gSinglesensor[sensorsCount];
                        if (SingleSens.ComLineNumber == iLineNumber)
                        {
                            if (SingleSens.iPrefSensorID == bacCom.Ports[i].iID)	//search for preferences ID = real Sensor ID
                            {
                                SingleSens.State = Blue232State.Timeout; //report not connected to loopcontrol
                            }
                        }
                    }

                    //same for BlueInOne - no BACCOM read for Blue BIOS in background
                    for (int blueinoneCount = 0; blueinoneCount < BlueService.globalVariables.NO_OF_BLUEINONE; blueinoneCount++)
                    {
                        if (BlueService.globalVariables.gBlueInOne[blueinoneCount].Preferences.ComLineNumber == iLineNumber)
                        {
                            if (BlueService.globalVariables.gBlueInOne[blueinoneCount].Preferences.iPrefID == bacCom.Ports[i].iID)	//search for preferences ID = real Sensor ID
                            {
                                BlueService.globalVariables.gBlueInOne[blueinoneCount].Preferences.ModState = BlueInOneModbusStates.Error;
                            }
                        }
                    }

                    //Counterbox reading
                    if (i == 12)	//cbox has fixed port 12
                    {
                        for (int counterCount = 0; counterCount < BlueService.globalVariables.NO_OF_COUNTERS; counterCount++)
                        {
                            Counterbox counterbox = BlueService.globalVariables.gCounterbox[counterCount];
                            if (counterbox.ComLineNumber == iLineNumber)
                            {
                                if (bacCom.Ports[i].iID != 0)
                                {
                                    if (counterbox.Boxtype == Counterbox.Counterboxtype.BACCOM_CB)
                                    {
                                        counterbox.bState = false;
                                        for (int counterID = 0; counterID < 12; counterID++)
                                        {
                                            counterbox.Counters[counterID].State = Counter.Counterstates.Error;
                                        }
                                    }
                                }
                            }   // alles fine - weiter mit dem nächsten NetworkDevice
                        }
                    }
                }
            }
        }
        #endregion BAC Thread Stuff
        #endregion Functions

        /// <summary>
        /// The logger is resolved once through the dependency-injection provider and shared by all
        /// instances.
        /// </summary>
        private static ILog<BACComFunctions> Log { get; } = LogProvider.GetLogger().GetService<ILog<BACComFunctions>>();
    }
}
