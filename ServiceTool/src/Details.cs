/*
 * Shows the stored data of one sensor as plain text in a dialog filled by a single rich text box.
 * The constructor keeps the shared globals and the sensor name. When the form loads, Details_Load
 * asks Sensorfunctions which hardware type that name belongs to, looks up the matching entry in
 * the array for that type and writes its fields line by line. Three types are handled: BlueInOne
 * with two channels, single sensors, and BlueVary with a controller block and three cartridges.
 * Helper turns the BlueVary state bit field into text, and any exception during loading is logged
 * as a warning.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using EvteRexLogger;
using VeldaDor;
using VeldaDor.Enumerations;
using Microsoft.Extensions.DependencyInjection;

namespace ServiceTool
{
    /// <summary>
    /// A fixed-size dialog whose only control is a text box docked to fill it; the form's own code
    /// only reads from the globals it is given.
    /// </summary>
    public class Details: Form
    {
	    /// <summary>
	    /// Shared program state that holds the sensor arrays and their counts; it cannot be
	    /// readonly because it is passed by reference to the Sensorfunctions constructor.
	    /// </summary>
	    private Globalvars gv;
	    /// <summary>
	    /// The name of the sensor to show; it decides the hardware type, is the search key in that
	    /// type's array, and is printed on the first line.
	    /// </summary>
	    private readonly string gstSensor;
	    private System.Windows.Forms.RichTextBox richTextBox1;
	    /// <summary>
	    /// Erforderliche Designervariable.
	    /// </summary>
	    private System.ComponentModel.IContainer components;

		/// <summary>
		/// One logger for the form type, resolved from the logging provider's service container
		/// when the class is first used and shared by all instances.
		/// </summary>
		private static ILog<Details> Log { get; } = LogProvider.GetLogger().GetService<ILog<Details>>();

        /// <summary>
        /// Both values are stored before InitializeComponent, which wires Details_Load; Load fires
        /// only when the form is shown, so both fields are set by then.
        /// </summary>
        public Details(VeldaDor.Globalvars v, string stSensor)
        {
            this.gv = v;
            gstSensor = stSensor;
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();
        }

        /// <summary>
        /// Fills the text box once, when the form loads. Each branch starts by assigning Text,
        /// which replaces any earlier contents; a type other than the three handled leaves the box
        /// empty.
        /// </summary>
        private void Details_Load(object sender, System.EventArgs e)
	    {
		    try
		    {
			    // gv is passed by reference, so this constructor call may replace the form's
			    // reference to the globals.
			    Sensorfunctions sf = new Sensorfunctions(ref gv);
			    // The detected hardware type decides which array is searched and which layout is
			    // printed.
			    Sensorfunctions.SensortypeHw sthw = sf.FindSensor(gstSensor);

			    if (sthw == Sensorfunctions.SensortypeHw.BlueInOne)
			    {
				    BlueInOne bl1 = new BlueInOne();
				    // The index found here is also passed to GetBioGasName below, so the gas names
				    // come from the same entry.
				    int iSensor = BlueInOne.SearchBlueInOne(this.gv.gBlueInOne, this.gv.NO_OF_BLUEINONE, gstSensor);
				    bl1 = this.gv.gBlueInOne[iSensor]; //get array element at index i
				    // Each field is written as a label followed by its value and CRLF, appended
				    // with += after this first assignment.
				    richTextBox1.Text = $"Sensor {gstSensor}\r\n";
				    richTextBox1.Text += "Blue In One Sensor\r\n";
				    richTextBox1.Text += "Sensor ID: ";
				    richTextBox1.Text += bl1.Data.iSensorID.ToString() + "\r\n";
				    richTextBox1.Text += "Pressure Source: ";
				    richTextBox1.Text += bl1.Data.iPressureSource.ToString() + "\r\n";
				    richTextBox1.Text += "Buffer Size: ";
				    richTextBox1.Text += bl1.Data.iBufferSize.ToString() + "\r\n";
				    richTextBox1.Text += "Operation Hours: ";
				    richTextBox1.Text += bl1.Data.iOperationHours.ToString() + "\r\n";
				    richTextBox1.Text += "Last Factory Visit: ";
				    richTextBox1.Text += bl1.Data.iLastFactoryVisit.ToString() + "\r\n";
				    richTextBox1.Text += "Softsensor: ";

				    // Five slots for key version entries, filled by CheckVersion from the
				    // decrypted key string through the ref parameter.
				    keyelement[] BioKey = new keyelement[5];
				    Cryptokey.CheckVersion(bl1.Data.stDecryptedKey, ref BioKey);
				    // All five entries go on the Softsensor line as a run of "Type: version;"
				    // pairs with no separator between them, and a single CRLF follows after the
				    // loop.
				    foreach (keyelement _keyelement in BioKey)
				    {
					    richTextBox1.Text += $"{_keyelement.Type}: {_keyelement.iVersion};";
				    }
				    richTextBox1.Text += "\r\n";


				    // Channels 0 and 1 print the same fields in the same order; the gas name comes
				    // from GetBioGasName with the channel index rather than from the channel data.
				    richTextBox1.Text += "\r\nFirst Channel:\r\n";
				    richTextBox1.Text += "Sensor Result: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flSignalResult.ToString() + "\r\n";
				    richTextBox1.Text += "2 Point Calib Value: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].fl2PointCalibValue.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Lower Limit: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flAnalogLowerLimit.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Upper Limit: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flAnalogUpperLimit.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Slope: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flAnalogSlope.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Offset: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flAnalogOffset.ToString() + "\r\n";
				    richTextBox1.Text += "First Calibration Value: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].flValueFirstCalib.ToString() + "\r\n";
				    richTextBox1.Text += "Last 1pt Calibration at: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].iLast1PtCalib.ToString() + "\r\n";
				    richTextBox1.Text += "No of 1pt Calibrations: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].i1PtCalibCounter.ToString() + "\r\n";
				    richTextBox1.Text += "Last 2pt Calibration at: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].iLast2PtCalib.ToString() + "\r\n";
				    richTextBox1.Text += "No of 2pt Calibrations: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].i2PtCalibCounter.ToString() + "\r\n";
				    richTextBox1.Text += "Gas: ";
				    richTextBox1.Text += sf.GetBioGasName(iSensor, 0) + "\r\n";
				    richTextBox1.Text += "Worker: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].stWorker + "\r\n";
				    richTextBox1.Text += "1pt Korr Faktor: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].fl1PtKorr.ToString() + "\r\n";
				    richTextBox1.Text += "2pt Korr Faktor: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[0].fl2PtKorr.ToString() + "\r\n";

				    // Same field list as the first channel, read from index 1, with channel 1
				    // passed to GetBioGasName.
				    richTextBox1.Text += "\r\nSecond Channel:\r\n";
				    richTextBox1.Text += "Sensor Result: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flSignalResult.ToString() + "\r\n";
				    richTextBox1.Text += "2 Point Calib Value: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].fl2PointCalibValue.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Lower Limit: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flAnalogLowerLimit.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Upper Limit: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flAnalogUpperLimit.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Slope: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flAnalogSlope.ToString() + "\r\n";
				    richTextBox1.Text += "Analog Offset: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flAnalogOffset.ToString() + "\r\n";
				    richTextBox1.Text += "First Calibration Value: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].flValueFirstCalib.ToString() + "\r\n";
				    richTextBox1.Text += "Last 1pt Calibration at: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].iLast1PtCalib.ToString() + "\r\n";
				    richTextBox1.Text += "No of 1pt Calibrations: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].i1PtCalibCounter.ToString() + "\r\n";
				    richTextBox1.Text += "Last 2pt Calibration at: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].iLast2PtCalib.ToString() + "\r\n";
				    richTextBox1.Text += "No of 2pt Calibrations: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].i2PtCalibCounter.ToString() + "\r\n";
				    richTextBox1.Text += "Gas: ";
				    richTextBox1.Text += sf.GetBioGasName(iSensor, 1) + "\r\n";
				    richTextBox1.Text += "Worker: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].stWorker.ToString() + "\r\n";
				    richTextBox1.Text += "1pt Korr Faktor: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].fl1PtKorr.ToString() + "\r\n";
				    richTextBox1.Text += "2pt Korr Faktor: ";
				    richTextBox1.Text += bl1.Data.BlueChannel[1].fl2PtKorr.ToString() + "\r\n";
			    }
			    else if(sthw == Sensorfunctions.SensortypeHw.Single)
			    {
				    // This inner handler logs under its own message and rethrows, so the outer
				    // catch logs the same failure a second time as a warning.
				    try
				    {
					    SingleSensor sing = new SingleSensor();
					    // Single sensors are searched in gSinglesensor with the NO_OF_BLUESINGLE
					    // count; unlike BlueInOne, the fields sit directly on the entry and the
					    // gas comes from stGas.
					    int iSensor = SingleSensor.SearchEinzelSensor(this.gv.gSinglesensor, this.gv.NO_OF_BLUESINGLE, gstSensor);
					    sing = this.gv.gSinglesensor[iSensor]; //get array element at index i
					    richTextBox1.Text = $"Sensor {gstSensor}\r\n";
					    richTextBox1.Text += "Single-Sensor\r\n";
					    richTextBox1.Text += "Sensor ID: ";
					    richTextBox1.Text += sing.iSensorID.ToString() + "\r\n";
					    richTextBox1.Text += "Pressure Source: ";
					    richTextBox1.Text += sing.iPressureSource.ToString() + "\r\n";
					    richTextBox1.Text += "Buffer Size: ";
					    richTextBox1.Text += sing.iBufferSize.ToString() + "\r\n";
					    richTextBox1.Text += "Operation Hours: ";
					    richTextBox1.Text += sing.iOperationHours.ToString() + "\r\n";
					    richTextBox1.Text += "Last Factory Visit: ";
					    richTextBox1.Text += sing.iLastFactoryVisit.ToString() + "\r\n";
					    richTextBox1.Text += "Sensor Result: ";
					    richTextBox1.Text += sing.flSignalResult.ToString() + "\r\n";
					    richTextBox1.Text += "2 Point Calib Value: ";
					    richTextBox1.Text += sing.fl2PointCalibValue.ToString() + "\r\n";
					    richTextBox1.Text += "Analog Lower Limit: ";
					    richTextBox1.Text += sing.flAnalogLowerLimit.ToString() + "\r\n";
					    richTextBox1.Text += "Analog Upper Limit: ";
					    richTextBox1.Text += sing.flAnalogUpperLimit.ToString() + "\r\n";
					    richTextBox1.Text += "Analog Slope: ";
					    richTextBox1.Text += sing.flAnalogSlope.ToString() + "\r\n";
					    richTextBox1.Text += "Analog Offset: ";
					    richTextBox1.Text += sing.flAnalogOffset.ToString() + "\r\n";
					    richTextBox1.Text += "First Calibration Value: ";
					    richTextBox1.Text += sing.flValueFirstCalib.ToString() + "\r\n";
					    richTextBox1.Text += "Last 1pt Calibration at: ";
					    richTextBox1.Text += sing.iLast1PtCalib.ToString() + "\r\n";
					    richTextBox1.Text += "No of 1pt Calibrations: ";
					    richTextBox1.Text += sing.i1PtCalibCounter.ToString() + "\r\n";
					    richTextBox1.Text += "Last 2pt Calibration at: ";
					    richTextBox1.Text += sing.iLast2PtCalib.ToString() + "\r\n";
					    richTextBox1.Text += "No of 2pt Calibrations: ";
					    richTextBox1.Text += sing.i2PtCalibCounter.ToString() + "\r\n";
					    richTextBox1.Text += "Gas: ";
					    richTextBox1.Text += sing.stGas + "\r\n";
					    richTextBox1.Text += "Worker: ";
					    richTextBox1.Text += sing.stWorker + "\r\n";
					    richTextBox1.Text += "1pt Korr Faktor: ";
					    richTextBox1.Text += sing.fl1PtKorr.ToString() + "\r\n";
					    richTextBox1.Text += "2pt Korr Faktor: ";
					    richTextBox1.Text += sing.fl2PtKorr.ToString() + "\r\n";
				    }
				    catch (Exception ex)
				    {
					    Log.Information("Exception in  Sensorfunctions.Single", ex);
					    throw;
				    }
			    }
			    else if(sthw == Sensorfunctions.SensortypeHw.BlueVary)
			    {
				    // Same log-and-rethrow pattern as the single-sensor branch.
				    try
				    {
					    BlueVary bv = new BlueVary();
					    // This search takes the whole globals object instead of an array and a
					    // count.
					    int iSensor = BlueVary.SearchBlueVary(gv, this.gstSensor);
					    bv = this.gv.gBlueVary[iSensor]; //get array element at index i
					    richTextBox1.Text = $"Sensor {gstSensor}\r\n";
					    richTextBox1.Text += "BlueVary Sensor\r\n " + "\r\n";
					    // BlueVary output is a controller block (identity, communication settings,
					    // ambient readings) followed by one block per cartridge.
					    richTextBox1.Text += "Name in Fermenter: " + bv.Controller.stName + "\r\n";
					    richTextBox1.Text += "Fermenter: " + bv.Controller.stFermenter + "\r\n";
					    richTextBox1.Text += "Sensortype: " + bv.Controller.Sensortype + "\r\n" + "\r\n";

					    richTextBox1.Text += "Controller: \r\n";
					    richTextBox1.Text += "Sensor Name: " + bv.Controller.stSensorName + "\r\n";
					    richTextBox1.Text += "Serial Number: " + bv.Controller.stSerial + "\r\n";
					    richTextBox1.Text += "Sensor ID: " + bv.Controller.iID + "\r\n";
					    richTextBox1.Text += "State: " + bv.Controller.State + "\r\n";
					    richTextBox1.Text += "Operation Hours: " + bv.Controller.iOperationHours + "\r\n";
					    richTextBox1.Text += "SW Version: " + bv.Controller.stSWVersion + "\r\n";
					    // Helper expands the state bit field into one tab-indented line per
					    // recognised flag, which appears below this label.
					    richTextBox1.Text += "Sensor State: " + Helper.ConvertSensorStatesToString(bv.Controller.iSensorState) + "\r\n" + "\r\n";

					    richTextBox1.Text += "Modbus ID: " + bv.Controller.iModbusID + "\r\n";
					    richTextBox1.Text += "Modbus TCP State: " + bv.Controller.TCPModState + "\r\n";
					    richTextBox1.Text += "Modbus RTU State: " + bv.Controller.RTUModState + "\r\n";
					    richTextBox1.Text += "Serial Port: " + bv.Controller.stPort + "\r\n";
					    richTextBox1.Text += "Baudrate RS232: " + bv.Controller.iBaudrate232 + "\r\n";
					    richTextBox1.Text += "Baudrate RS485: " + bv.Controller.iBaudrate485 + "\r\n";
					    // Cast to the Parity enumeration so the member name is printed instead of
					    // the stored number; a number with no matching member still prints as
					    // digits.
					    richTextBox1.Text += "Parity RS485: " + (Parity)bv.Controller.iParity485 + "\r\n";

					    richTextBox1.Text += "Absolute Humidity: " + bv.Controller.flHumidityAbs + "\r\n";
					    richTextBox1.Text += "Relative Humidity: " + bv.Controller.flHumidityRel + "\r\n";
					    richTextBox1.Text += "Pressure: " + bv.Controller.flPressure + "\r\n";
					    richTextBox1.Text += "Temperature: " + bv.Controller.flTemperature + "\r\n";

					    // Prints cartridges 0 through 2, so Sensors needs at least three entries;
					    // a shorter array throws, and the outer catch keeps the text written so
					    // far.
					    for (int x = 0; x <= 2; x++)
					    {
						    richTextBox1.Text += "\r\n";
						    richTextBox1.Text += "Sensor Cartridge " + x + "\r\n";
						    richTextBox1.Text += "Sensor ID: " + bv.Sensors[x].iSensorID + "\r\n";
						    richTextBox1.Text += "Measured value: " + bv.Sensors[x].flSignalResult + "\r\n";
						    richTextBox1.Text += "Value at first calibration: " + bv.Sensors[x].flValueFirstCalib + "\r\n";
						    richTextBox1.Text += "Last one point calibration: " + bv.Sensors[x].iLast1PtCalib + "\r\n";
						    richTextBox1.Text += "No. of 1pt-calibrations: " + bv.Sensors[x].i1PtCalibCounter + "\r\n";
						    richTextBox1.Text += "Last two point calibration: " + bv.Sensors[x].iLast2PtCalib + "\r\n";
						    richTextBox1.Text += "No. of two point calibrations: " + bv.Sensors[x].i2PtCalibCounter + "\r\n";
						    richTextBox1.Text += "Gas: " + bv.Sensors[x].stGas + "\r\n";
						    richTextBox1.Text += "Calibrator: " + bv.Sensors[x].stWorker + "\r\n";
						    richTextBox1.Text += "1 Point Calibration value: " + bv.Sensors[x].fl1PtKorr + "\r\n";
						    richTextBox1.Text += "2 point calibration value: " + bv.Sensors[x].fl2PtKorr + "\r\n";
						    // iStatus is printed as the raw number, not expanded into flags like
						    // the controller state.
						    richTextBox1.Text += "State: " + bv.Sensors[x].iStatus + "\r\n";
						    richTextBox1.Text += "Operation Hours: " + bv.Sensors[x].iOperationHours + "\r\n";
						    richTextBox1.Text += "Remaining Hours: " + bv.Sensors[x].iRemainingHours + "\r\n";
					    }
				    }
				    catch (Exception ex)
				    {
					    Log.Information("Error in Details_Load BlueVary", ex);
					    throw;
				    }
			    }
		    }
		    catch (System.Exception f)
		    {
			    // Load failures are logged but neither shown nor rethrown, so the dialog opens
			    // with partial or empty text.
			    Log.Warning("Error in Details_Load", f);
		    }
	    }
        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Standard designer pattern: components are released only on an explicit Dispose call,
			// not from the finalizer path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
        {
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(313, 546);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // Details
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(313, 546);
            this.Controls.Add(this.richTextBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Details";
            this.Text = "Sensor Details";
            this.Load += new System.EventHandler(this.Details_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
