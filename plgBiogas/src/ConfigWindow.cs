/*
 * Shows a WinForms dialog that binds each of the NO_OF_PARAMS parameters either to a constant or
 * to a sensor element. The row controls are built in the Load handler, not in InitializeComponent.
 * That handler fills the lists through RefreshSensorView and then loads the stored settings of
 * Calculations.v.gSoftsensor[iSensor]. When iSensor is negative, default values are shown instead.
 * The Set button claims a free softsensor slot if needed, writes each row back to that slot,
 * raises Calculations.gbSaveIntern so the host sees the change, and closes the window.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace plgBiogas
{
	public class ConfigWindow : Form
	{
		#region Fields

		/// <summary>
		/// Holds one row of controls per parameter; the row index equals the ParameterNames value.
		/// </summary>
		private struct ConfigFields
		{
			public Label lblName;
			public ComboBox cmbSensor;
			public ComboBox cmbValue;

			public TextBox txtValue;
			public Label lblsSensorData;
			public CheckBox chkSensor;
		}
		// Referenz auf globale Variablen

		internal VeldaDor.Globalvars gv;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button buttonSet;

		/// <summary>
		/// The controls in these rows are only created in CalculationsFormLoad, so
		/// RefreshSensorView and RefreshCheckbox must not run before it.
		/// </summary>
		private readonly ConfigFields[] configFields = new ConfigFields[Calculations.NO_OF_PARAMS];

		#endregion Fields

		#region Constructor

		// Konstruktor
		public ConfigWindow(ref VeldaDor.Globalvars v)
		{
			// gv is the Globalvars that the Sensorfunctions calls use to list sensors and their
			// elements.
			gv = v;

			InitializeComponent();
		}

		#endregion Constructor

		#region Properties

		private static ILog<ConfigWindow> Log { get; } = LogProvider.GetLogger().GetService<ILog<ConfigWindow>>();

		#endregion Properties

		#region Methods

		/// <summary>
		/// Refreshed Sensor View in combobox
		/// </summary>
		private void RefreshSensorView()
		{
			try
			{
				int i;
				// Each row gets the full sensor list and an empty value list. The value list is
				// filled only when a sensor is picked, in ComboSensorSelectedIndexChanged.
				for (i = 0; i < Calculations.NO_OF_PARAMS; i++)
				{
					ComboBox cboSensor = configFields[i].cmbSensor;
					ComboBox cmbValue = configFields[i].cmbValue;

					cboSensor.Items.Clear();
					cmbValue.Items.Clear();
					// sensoren einlesen
					VeldaDor.Sensorfunctions sensorfunction = new VeldaDor.Sensorfunctions(ref gv);
					string[] sensors = sensorfunction.ListSensors("");
					// alle sensoren einlesen
					if (sensors.Length > 0) cboSensor.Items.AddRange(sensors);
				}

				// Replaces the "Sensor i" placeholder labels set in CalculationsFormLoad.
				configFields[(int)Calculations.ParameterNames.FermenterVolume].lblName.Text = "Fermenter Volume [l]";
				configFields[(int)Calculations.ParameterNames.ProducedStandardVolumeDry].lblName.Text = "Produced Volume [ml]";
				configFields[(int)Calculations.ParameterNames.DryMatter].lblName.Text = "Dry matter [kg]";
				configFields[(int)Calculations.ParameterNames.SampleVolume].lblName.Text = "Sample Volume [l]";
				configFields[(int)Calculations.ParameterNames.GasConcentrationWet].lblName.Text = "Concentration [Vol.%]";
				configFields[(int)Calculations.ParameterNames.Pressure].lblName.Text = "Pressure [bar]";
				configFields[(int)Calculations.ParameterNames.Temperature].lblName.Text = "Temperature [K]";

				// print Values if invalid sensor is chosen
				if (Calculations.iSensor < 0)
				{
					configFields[(int)Calculations.ParameterNames.FermenterVolume].txtValue.Text = (1.0).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.FermenterVolume].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.ProducedStandardVolumeDry].txtValue.Text = (0).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.ProducedStandardVolumeDry].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.DryMatter].txtValue.Text = (1).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.DryMatter].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.SampleVolume].txtValue.Text = (1).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.SampleVolume].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.GasConcentrationWet].txtValue.Text = (0).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.GasConcentrationWet].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.Pressure].txtValue.Text = ((float)1.01325).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.Pressure].chkSensor.Checked = false;

					configFields[(int)Calculations.ParameterNames.Temperature].txtValue.Text = (273.15 + 20).ToString(CultureInfo.InvariantCulture);
					configFields[(int)Calculations.ParameterNames.Temperature].chkSensor.Checked = false;
				}
				// disable comboboxes if constant is checked
				RefreshCheckbox();
			}
			catch (Exception ex)
			{
				Log.Warning("Error in RefreshSensorView", ex);
			}
		}

		private void RefreshCheckbox()
		{
			for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
			{
				// Checked means a constant: only the text box can be edited. Unchecked means a
				// sensor binding: only the two combo boxes can be edited.
				if (configFields[i].chkSensor.Checked == true)
				{
					configFields[i].txtValue.Enabled = true;
					configFields[i].cmbSensor.Enabled = false;
					configFields[i].cmbValue.Enabled = false;
				}
				else
				{
					configFields[i].txtValue.Enabled = false;
					configFields[i].cmbSensor.Enabled = true;
					configFields[i].cmbValue.Enabled = true;
				}
			}
		}

		private void CalculationsFormLoad(object sender, EventArgs e)
		{
			try
			{
				int i, yPos;
				for (i = 0; i < Calculations.NO_OF_PARAMS; i++)
				{
					// Rows are 30 pixels apart, so row 0 sits at y = 30 and row 6 at y = 210.
					yPos = i * 30 + 30;
					configFields[i].cmbSensor = new ComboBox();
					configFields[i].cmbValue = new ComboBox();
					configFields[i].lblName = new Label();
					configFields[i].lblsSensorData = new Label();
					configFields[i].chkSensor = new CheckBox();
					configFields[i].txtValue = new TextBox();

					configFields[i].lblName.Location = new Point(15, yPos);
					configFields[i].lblName.Text = "Sensor " + i;
					configFields[i].lblName.Size = new Size(150, 13);
					configFields[i].cmbSensor.Location = new Point(170, yPos);
					configFields[i].cmbSensor.Size = new Size(100, 13);
					// The trailing row index in this name is parsed back in
					// ComboSensorSelectedIndexChanged, so the "comboSensor" prefix must stay
					// exactly as it is.
					configFields[i].cmbSensor.Name = "comboSensor" + i;

					configFields[i].cmbValue.Location = new Point(280, yPos);
					configFields[i].cmbValue.Size = new Size(100, 13);
					configFields[i].cmbValue.Name = "comboValue" + i;

					configFields[i].lblsSensorData = new Label() { Location = new Point(400, yPos), Text = "---", Size = new Size(100, 13) };

					configFields[i].chkSensor.Location = new Point(500, yPos);
					configFields[i].chkSensor.Name = "chkConstant" + i;
					configFields[i].chkSensor.Checked = false;
					// The handlers are attached before the stored settings are loaded, so setting
					// Checked below also updates which controls are enabled.
					configFields[i].chkSensor.CheckedChanged += CheckboxCheckedChanged;
					configFields[i].chkSensor.Text = "Constant";
					configFields[i].txtValue.Location = new Point(600, yPos);
					configFields[i].txtValue.Size = new Size(100, 13);
					configFields[i].cmbSensor.SelectedIndexChanged += ComboSensorSelectedIndexChanged;
					Controls.Add(configFields[i].cmbSensor);
					Controls.Add(configFields[i].cmbValue);
					Controls.Add(configFields[i].lblName);
					Controls.Add(configFields[i].lblsSensorData);
					Controls.Add(configFields[i].txtValue);
					Controls.Add(configFields[i].chkSensor);
				}

				// Runs before the stored settings are loaded, so the stored values replace the
				// defaults and the list contents it sets up.
				RefreshSensorView();
				if (Calculations.iSensor >= 0)
				{
					for (int j = 0; j < Calculations.NO_OF_PARAMS; j++)
					{
						// Constant parameters restore the check box and the number. Variable ones
						// restore their sensor binding.
						if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[j].Type == VeldaDor.Parametertype.Constant)
						{
							configFields[j].chkSensor.Checked = true;
							configFields[j].txtValue.Text = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[j].dfParameter.ToString(CultureInfo.InvariantCulture);
						}
						else
						{
							// split string
							string[] sSlipped = (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[j].stSensor).Split('.');
							// stSensor holds "sensor.element", for example "A.B" splits into "A"
							// and "B". Without a dot, sSlipped[1] throws, the catch below logs it,
							// and the remaining rows stay unloaded. The sensor is set first
							// because a matching text selects that item, and its handler clears
							// and refills cmbValue; cmbValue is set after that.
							configFields[j].cmbSensor.Text = sSlipped[0];
							configFields[j].cmbValue.Text = sSlipped[1];
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Error in CalculationsFormLoad ,invalid sensor type", ex);
			}
		}

		private void ComboSensorSelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cmbSensor = (ComboBox)sender;

			// Gets the row from the control name, for example "comboSensor3" gives row 3.
			int combonum = Convert.ToInt16(cmbSensor.Name.Remove(0, "comboSensor".Length));
			ComboBox cmbValue = configFields[combonum].cmbValue;

			cmbValue.Items.Clear();
			// Lists the elements of the chosen sensor. If there are none, a message box appears
			// and the value list stays empty.
			using (VeldaDor.Sensorfunctions sensorfunction = new VeldaDor.Sensorfunctions(ref gv))
			{
				string[] sensorElements = sensorfunction.ListSensorElements(cmbSensor.Text, "", null);

				if (sensorElements.Length > 0) cmbValue.Items.AddRange(sensorElements);
				else MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
			}
		}

		private void CheckboxCheckedChanged(object sender, EventArgs e)
		{
			RefreshCheckbox();
		}

		private void ButtonSetClick(object sender, EventArgs e)
		{
			if (Calculations.iSensor < 0)
			{
				// Claims a free softsensor slot. If the result is still outside 0 to
				// NO_OF_SOFTSENSOREN - 1, nothing is saved, but the window still closes.
				Calculations.iSensor = VeldaDor.Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
			}
			// save parameters if there is any sensor free
			if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
			{
				Calculations.v.gSoftsensor[Calculations.iSensor].iParameter = Calculations.NO_OF_PARAMS;
				Calculations.v.gSoftsensor[Calculations.iSensor].iValues = Calculations.NO_OF_VALUES;
				for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
				{
					try
					{
						// The binding text is written for every row, constant or not; rows with
						// empty combo boxes store ".".
						Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor = configFields[i].cmbSensor.Text + "." + configFields[i].cmbValue.Text;
						if (configFields[i].chkSensor.Checked == true)
						{
							// Parsing uses the invariant culture, so "1.5" works and "1,5" fails.
							// On failure the row keeps its old value and Type, but its stSensor
							// has already been overwritten; the other rows are still saved.
							float myFloat = Single.Parse(configFields[i].txtValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
							Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].dfParameter = myFloat;
							Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = VeldaDor.Parametertype.Constant;
						}
						else
						{
							Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = VeldaDor.Parametertype.Variable;
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show($"Invalid Value {i}");
						Log.Warning($"Invalid Value {i}", ex);
					}
				}
				// The host sees this as true on its next read of gbSave, which then clears it
				// again.
				Calculations.gbSaveIntern = true;
			}
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates only the Set button and the form settings. The parameter rows are added later,
		/// in CalculationsFormLoad.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigWindow));
			this.buttonSet = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// buttonSet
			this.buttonSet.Location = new System.Drawing.Point(695, 442);
			this.buttonSet.Name = "buttonSet";
			this.buttonSet.Size = new System.Drawing.Size(75, 23);
			this.buttonSet.TabIndex = 39;
			this.buttonSet.Text = "&Set";
			this.buttonSet.UseVisualStyleBackColor = true;
			this.buttonSet.Click += new System.EventHandler(this.ButtonSetClick);
			// ConfigWindow
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(782, 477);
			this.Controls.Add(this.buttonSet);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigWindow";
			this.Text = "Biogas Calculation";
			this.Load += new System.EventHandler(this.CalculationsFormLoad);
			this.ResumeLayout(false);
		}

		#endregion Methods
	}
}
