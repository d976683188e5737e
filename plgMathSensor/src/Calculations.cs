/*
 * Implements a host plugin whose sensor evaluates a stored formula over 32 parameters and writes
 * the result as its single output value. Initialize stores the global data and sensor index in
 * static fields that CalcFunction reads, so it must run first. Because these fields are static,
 * every instance shares one sensor index and data reference.
 */
using System;
using System.Windows.Forms;
using VeldaDor;
using Bestcode.MathParser;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace plgMathSensor
{
	#region Plugin

	public class Calculations : PluginInterface.IPlugin
	{
		#region Plugin Interface Implementation

		/// <summary>
		/// Reference to the plugin host
		/// </summary>
		PluginInterface.IPluginHost lHost;

		#region Properties
		/// <summary>
		/// Form to configure the plugin
		/// </summary>
		public Form ShowConfigWindow { get; private set; }

		#endregion


		void PluginInterface.IPlugin.Initialize(ref Globalvars v1, int itempSensor)
		{
			v = v1;
			ShowConfigWindow = new CalculationsForm(ref v1);
			iSensor = itempSensor;
			gbInitIntern = true;
		}
		void PluginInterface.IPlugin.Dispose()
		{
			ShowConfigWindow.Close();
		}

		/// <inheritdoc cref="Softsensor.giSensor"/>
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
		/// <inheritdoc cref="Softsensor.gv"/>
		Globalvars PluginInterface.IPlugin.gv
		{
			set
			{
				// Copies the incoming data into the shared field rather than keeping the caller's
				// object.
				Globalvars.Clone(value, ref v);
			}
			get
			{
				// Hands out a fresh copy, so callers cannot change the plugin's data through the
				// returned object.
				Globalvars v1 = new Globalvars();
				Globalvars.Clone(v, ref v1);
				return v1;
			}
		}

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
		/// <inheritdoc cref="Softsensor.gbSave"/>
		bool PluginInterface.IPlugin.gbSave
		{
			get
			{
				lock (SaveLock)
				{
					// Read-and-clear: a pending save is reported to only one reader, and later
					// reads return false until it is set again.
					bool Return1 = gbSaveIntern;
					gbSaveIntern = false;
					Log.Verbose($"Get gbSave = {Return1}");
					return Return1;
				}
			}
			set
			{
				lock (SaveLock)
				{
					gbSaveIntern = value;
				}
				Log.Verbose($"Set gbSave {gbSaveIntern} :: value={value}");
			}
		}


		/// <inheritdoc cref="Softsensor.gbInit"/>
		bool PluginInterface.IPlugin.gbInit { get => gbInitIntern; set => gbInitIntern = value; }

		void PluginInterface.IPlugin.GetSensorinfo(ref Softsensor Sensor)
		{
			Log.Verbose("GetSensorinfo");
			// Declares all 32 parameters as Parameter0 to Parameter31, each defaulting to 1.0.
			for (int i=0;i<32;i++)
			{
				Sensor.Parameter[i].stName = "Parameter"+ i.ToString();
				Sensor.Parameter[i].dfDefault = 1.0f;
			}
			Sensor.iValues = 1;
			Sensor.Values[0].stName = "Output"; 
			Sensor.stType = "Math Sensor";
		}

		void PluginInterface.IPlugin.CalcFunction(ref Softsensor Outvalues)
		{
			// A new parser on each call, so variables and expressions never carry over between
			// evaluations.
			MathParser p = new MathParser();
			for (int i = 0; i < 32; i++)
			{
				string ParName = "";
				ParName += (ParameterNames)i;
				p.CreateVar(ParName, v.gSoftsensor[iSensor].Parameter[i].dfParameter);
			}
			p.Expression = CalculationsForm.ReadFormula(v.gSoftsensor[iSensor].stFormula);
			try
			{
				Outvalues.Values[0].dfValue = Convert.ToSingle(p.Evaluate());
			}
			catch(Exception exc) 
			{
				Log.Warning($"Parsing Error:", exc);
			}

			// Runs after evaluation, so a reset zeroes the just-computed output too; clearing the
			// flag makes it act once.
			if (Outvalues.bReset == true)
			{
				Outvalues.bReset = false;
				for (int i = 0; i < Softsensor.NO_OF_VALUES; i++)
				{
					Outvalues.Values[i].dfValue = 0.0f;
					Outvalues.CalcValues[i] = 0;
					Outvalues.Values[i].dfValue = 0;
				}
			}
		}
		#endregion
		/// <summary>
		/// Instance of the sensor
		/// </summary>
		internal static int iSensor;
		/// <summary>
		/// Reference to the global Settings/Data
		/// </summary>
		internal static Globalvars v;

		#region Hostevents

		private static readonly object SaveLock = new object();

		internal static bool gbSaveIntern;
		private static bool gbInitIntern;


		private static ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<ILog<Calculations>>();

		#endregion
	}

	#endregion
}
