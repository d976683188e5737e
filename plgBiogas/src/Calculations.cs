/*
 * Connects the host's softsensor cycle to BiogasSensor. The host sets giSensor and calls
 * Initialize, then calls CalcFunction on each cycle. The static iSensor picks one BiogasSensor
 * from a map, so each softsensor index keeps its own buffers and start volume. On each cycle the
 * parameters are read by ParameterNames index, converted to litres, pascals and fractions, and
 * pushed into that sensor. Its results are then written back as floats by OutNames index. The
 * statics iSensor, v and gbSaveIntern are also read and written by ConfigWindow.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace plgBiogas
{
	public class Calculations : PluginInterface.IPlugin
	{
		// enum für Ausgabewerte
		public enum OutNames
		{
			/// <summary>
			/// These values index Softsensor.Values and must stay below NO_OF_VALUES and match the
			/// names set in GetSensorinfo.
			/// </summary>
			ProducedVolume = 0,
			ProducedCertainVolume = 1,
			SpecificGasProduction = 2
		}

		// enum für Parameter
		public enum ParameterNames
		{
			/// <summary>
			/// These values index Softsensor.Parameter and the ConfigWindow rows, so their order
			/// must match GetSensorinfo and stay below NO_OF_PARAMS.
			/// </summary>
			FermenterVolume = 0,
			ProducedStandardVolumeDry = 1,
			DryMatter = 2,
			SampleVolume = 3,
			GasConcentrationWet = 4,
			Pressure = 5,
			Temperature = 6
		}
		public static bool gbSaveIntern = false;
		public static bool gbInitIntern = false;

		public const int NO_OF_VALUES = 3;
		public const int NO_OF_PARAMS = 7;
		/// <summary>
		/// Static, so every plugin instance and ConfigWindow share one current index; a negative
		/// value means no softsensor slot is assigned yet.
		/// </summary>
		public static int iSensor;

		// Referenz auf globale variablen
		public static VeldaDor.Globalvars v;

		// liefert true wenn Einstellungen geändert wurden
		bool PluginInterface.IPlugin.gbSave
		{
			get
			{
				// Read-and-clear: a save set by ConfigWindow is reported to the first reader only,
				// and later reads return false until the next Set.
				bool returnValue = gbSaveIntern;
				gbSaveIntern = false;
				return returnValue;
			}
			set
			{
			}
		}

		// liefert Initialisierungsstatus
		bool PluginInterface.IPlugin.gbInit
		{
			get
			{
				return gbInitIntern;
			}
			set
			{
			}
		}

		// liefert die Sensornummer
		int PluginInterface.IPlugin.giSensor
		{
			get
			{
				return iSensor;
			}
			set
			{
				iSensor = value;
			}
		}

		// liefert die Globale Settings an BlueVis
		VeldaDor.Globalvars PluginInterface.IPlugin.gv
		{
			get
			{
				// The getter hands out a fresh Globalvars filled by Clone rather than the field v.
				VeldaDor.Globalvars myVar = new VeldaDor.Globalvars();
				VeldaDor.Globalvars.Clone(v, ref myVar);
				return myVar;
			}
			set
			{
				VeldaDor.Globalvars.Clone(value, ref v);
			}
		}

		private PluginInterface.IPluginHost lHost;

		PluginInterface.IPluginHost PluginInterface.IPlugin.Host
		{
			get
			{
				return lHost;
			}
			set
			{
				lHost = value;
			}
		}

		public System.Windows.Forms.Form myMainInterface;

		System.Windows.Forms.Form PluginInterface.IPlugin.ShowConfigWindow
		{
			get
			{
				return myMainInterface;
			}
		}

		/// <summary>
		/// Must run before ShowConfigWindow or Dispose are used, because myMainInterface is only
		/// created here.
		/// </summary>
		void PluginInterface.IPlugin.Initialize(ref VeldaDor.Globalvars v1, int iSens)
		{
			iSensor = iSens;
			v = v1;
			myMainInterface = new ConfigWindow(ref v1);
			gbInitIntern = true;
		}

		void PluginInterface.IPlugin.Dispose()
		{
			myMainInterface.Close();
		}

		void PluginInterface.IPlugin.GetSensorinfo(ref VeldaDor.Softsensor Sensor)
		{
			Sensor.Parameter[0].stName = "Fermenter Volume [l]";
			Sensor.Parameter[0].dfDefault = 1f;
			Sensor.Parameter[1].stName = "Flow [ml/min]";
			Sensor.Parameter[1].dfDefault = 0f;
			Sensor.Parameter[2].stName = "Dry matter [kg]";
			Sensor.Parameter[2].dfDefault = 1f;
			Sensor.Parameter[3].stName = "Sample Volume [l]";
			Sensor.Parameter[3].dfDefault = 1f;
			Sensor.Parameter[4].stName = "Concentration [Vol.%]";
			Sensor.Parameter[4].dfDefault = 0f;
			Sensor.Parameter[5].stName = "Pressure [bar]";
			Sensor.Parameter[5].dfDefault = 1.01325f;
			Sensor.Parameter[6].stName = "Temperature [K]";
			Sensor.Parameter[6].dfDefault = 273.15f + 20;

			Sensor.iParameter = NO_OF_PARAMS;

			Sensor.iValues = NO_OF_VALUES;
			Sensor.stType = "Biogas";

			Sensor.Values[0].stName = "Total produced volume";
			Sensor.Values[0].stUnit = "l";

			Sensor.Values[1].stName = "Certain produced volume";
			Sensor.Values[1].stUnit = "l";

			Sensor.Values[2].stName = "Specific gas production";
			Sensor.Values[2].stUnit = "l/kg";
		}

		private static ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<ILog<Calculations>>();

		/// <summary>
		/// One BiogasSensor per softsensor index, so running totals and buffers survive between
		/// cycles.
		/// </summary>
		private Dictionary<int, BiogasSensor> BiogasSensorMap = new Dictionary<int, BiogasSensor>();

		private void CheckISensorDependentProperties()
		{
			if (!BiogasSensorMap.ContainsKey(iSensor))
			{
				BiogasSensorMap.Add(iSensor, new BiogasSensor());
			}
		}

		void PluginInterface.IPlugin.CalcFunction(ref VeldaDor.Softsensor softsensor)
		{
			// This must come first, because Reset and both Update methods index the map directly
			// and would throw for a new index.
			CheckISensorDependentProperties();

			if (softsensor.bReset == true)
			{
				// bReset is cleared so the reset happens for one cycle only, and the zeroed
				// results are written out in that same cycle.
				Reset();
				softsensor.bReset = false;
				UpdateOutputValues(ref softsensor);
			}
			else
			{
				UpdateInputValues(softsensor);
				UpdateOutputValues(ref softsensor);
			}
		}

		private void Reset()
		{
			BiogasSensorMap[iSensor].Reset();
		}

		private void UpdateInputValues(VeldaDor.Softsensor softsensor)
		{
			try
			{
				BiogasSensor sensor = BiogasSensorMap[iSensor];
				// The headspace is the fermenter volume minus the sample volume, for example 10 l
				// - 1 l = 9 l.
				sensor.Headspace = softsensor.Parameter[(int)ParameterNames.FermenterVolume].dfParameter - softsensor.Parameter[(int)ParameterNames.SampleVolume].dfParameter;
				sensor.DryMatter = softsensor.Parameter[(int)ParameterNames.DryMatter].dfParameter;
				// Converts bar to Pa, for example 1.01325 bar becomes 101325 Pa, so it matches the
				// Pa that SteamPressure returns.
				sensor.Pressure = softsensor.Parameter[(int)ParameterNames.Pressure].dfParameter * 100000;
				sensor.Temperature = softsensor.Parameter[(int)ParameterNames.Temperature].dfParameter;
				// This is set before GasConcentrationWet because the concentration setter uses the
				// volume buffer's Delta, which should already include this cycle's volume.
				sensor.ProducedTotalVolume = softsensor.Parameter[(int)ParameterNames.ProducedStandardVolumeDry].dfParameter / 1000; // Convert ml to l
				sensor.GasConcentrationWet = softsensor.Parameter[(int)ParameterNames.GasConcentrationWet].dfParameter / 100; // Convert % to l
			}
			catch (Exception ex)
			{
				// A failure is only logged, and UpdateOutputValues still runs with whatever the
				// sensor holds.
				Log.Warning("Error in UpdateInputValues", ex);
			}
		}

		private void UpdateOutputValues(ref VeldaDor.Softsensor softsensor)
		{
			try
			{
				BiogasSensor sensor = BiogasSensorMap[iSensor];
				softsensor.Values[(int)OutNames.ProducedVolume].dfValue = Convert.ToSingle(sensor.ProducedStandardVolumeDry);
				softsensor.Values[(int)OutNames.ProducedCertainVolume].dfValue = Convert.ToSingle(sensor.ProducedCertainGas);
				softsensor.Values[(int)OutNames.SpecificGasProduction].dfValue = Convert.ToSingle(sensor.SpecificGasProduction);
			}
			catch (Exception ex)
			{
				Log.Warning("Error in UpdateOutputValues", ex);
			}
		}
	}
}
