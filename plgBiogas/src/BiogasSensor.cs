using System;
using System.Collections.Generic;
using System.Linq;

namespace plgBiogas
{
	/// <summary>
	/// Holds the running state of one soft sensor. Every input setter ignores NaN, so a missing
	/// reading keeps the previous value.
	/// </summary>
	internal class BiogasSensor
	{
		#region Constructor

		public BiogasSensor()
		{
			Reset();
		}

		#endregion Constructor

		#region PublicProperties

		/// <summary>
		/// Read only when a buffer is created, so a change takes effect at the next Reset. Buffers
		/// hold at most this many samples plus the one being added before the oldest is dropped.
		/// </summary>
		public static int BufferLenght { get; set; } = 300;

		/// <summary>
		/// Headspace of the fermenter [l]
		/// </summary>
		public double Headspace
		{
			get
			{
				return headspace;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					headspace = value;
				}
			}
		}

		public double ProducedTotalVolume
		{
			get
			{
				return producedTotalVolume;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					// The first non-NaN volume becomes the zero point; all later volumes are
					// reported relative to it.
					if (double.IsNaN(producedVolumeAtStart))
					{
						// Set to an start-value. The volumeSensor is starting most likely with an unusally
						// high value, though.
						// You will have to reset the sensor to clear this value.
						producedVolumeAtStart = value;
					}
					// Reset the sensor, if the volume goes below the starting value
					if (producedVolumeAtStart > value)
					{
						Reset();
						return;
					}

					producedTotalVolume = value;
					ProducedStandardVolumeDry = value - producedVolumeAtStart;
					volumeBuffer.Enqueue(ProducedStandardVolumeDry);
				}
			}
		}

		/// <summary>
		/// Produced total volume of the biogas, with the GasConcentrationAverage corrected
		/// so it represents the dried biogas rather than the moist measurements the gas-sensors
		/// actually take [l]
		/// </summary>
		public double ProducedStandardVolumeDry
		{
			get;
			private set;
		}

		public double DryMatter
		{
			get
			{
				return dryMatter;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					dryMatter = value;
				}
			}
		}

		public double SampleVolume
		{
			get
			{
				return sampleVolume;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					sampleVolume = value;
				}
			}
		}

		public double Pressure
		{
			get
			{
				return pressure;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					pressure = value;
				}
			}
		}

		public double Temperature
		{
			get
			{
				return temperature;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					temperature = value;
				}
			}
		}

		/// <summary>
		/// Calculated from the temperature [Pa]
		/// </summary>
		private double SteamPressure
		{
			get
			{
				// This polynomial expression is mentioned in the text, but the coefficients are different:
				// https://en.wikipedia.org/wiki/Arden_Buck_equation again under polynomial expression
				// Original input is temperature in K, converted to degrees C.
				double tempInDegC = Temperature - 273.15;
				// The polynomial gives hPa (about 23.4 at 20 °C); * 100 turns it into Pa, the unit
				// of Pressure.
				return Polynom(TempFunctionCoefficients, tempInDegC) * 100;
			}
		}

		/// <summary>
		/// Concentration as measured. [Vol.%] is being converted to [Vol]
		/// </summary>
		public double GasConcentrationWet
		{
			get
			{
				return gasConcentrationWet;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					gasConcentrationWet = value;
					// The order matters: the dry value is buffered before the compensation reads
					// Last and Delta, and PressureStake uses the Pressure and Temperature set
					// earlier in the same update.
					dryConcentrationBuffer.Enqueue(value * PressureStake);

					// For some reason, if the gas-concentration rises too early, there is an evil feedback:
					//  - gas-concentration is constant
					//  - too short produced volume
					//  - GasConcentrationDryCompensated is increading because of feedback
					//  - too high concentration
					// Fix: If the produced volume does not change, use the last dry concentration
					if (volumeBuffer.Delta != 0)
					{
						GasConcentrationDryCompensated = dryConcentrationBuffer.Last +
														(dryConcentrationBuffer.Delta * (Headspace / volumeBuffer.Delta));
					}
					else
					{
						GasConcentrationDryCompensated = dryConcentrationBuffer.Last;
					}
				}
			}
		}

		private double GasConcentrationDryCompensated
		{
			get
			{
				return gasConcentrationDryCompensated;
			}

			set
			{
				if (!double.IsNaN(value))
				{
					gasConcentrationDryCompensated = value;
					if (volumeBuffer.Count > 0)
					{
						// Adds the volume change over the buffer window divided by the sample
						// count, weighted by the concentration. Example: 300 samples spanning 3 l
						// at 0.6 add 0.006 l per call.
						ProducedCertainGas += volumeBuffer.Delta * value / volumeBuffer.Count;
					}
				}
			}
		}

		/// <summary>
		/// Stake of Gas of the Pressure [].
		/// </summary>
		private double PressureStake
		{
			get
			{
				// Example: 101325 Pa and a steam pressure of 2339 Pa give about 1.0236. If
				// Pressure equals SteamPressure the result is infinite, and with Pressure 0 it is
				// NaN, which the setter then drops.
				return Pressure / (Pressure - SteamPressure);
			}
		}

		public double SpecificGasProduction
		{
			get;
			private set;
		}

		public double ProducedCertainGas
		{
			get
			{
				return producedCertainGas;
			}

			set
			{
				producedCertainGas = value;
				// A dry matter of zero reports 0 instead of dividing by zero.
				if (DryMatter != 0)
				{
					SpecificGasProduction = value / DryMatter;
				}
				else
				{
					SpecificGasProduction = 0;
				}
			}
		}

		#endregion PublicProperties

		#region PrivateFields

		private const double TempFunctionA0 = 6.090846164878;
		private const double TempFunctionA1 = 0.442244209986;
		private const double TempFunctionA2 = 0.014551619523;
		private const double TempFunctionA3 = 0.0002701131938711;
		private const double TempFunctionA4 = 2.551485088543e-06;
		private const double TempFunctionA5 = 3.003356708968e-08;

		private double headspace;
		private double producedTotalVolume;
		private double dryMatter;
		private double sampleVolume;
		private double pressure;
		private double temperature;
		private double gasConcentrationWet;
		private double gasConcentrationDryCompensated;
		private double producedCertainGas;

		private readonly List<double> TempFunctionCoefficients = new List<double>() { TempFunctionA0, TempFunctionA1, TempFunctionA2, TempFunctionA3, TempFunctionA4, TempFunctionA5 };

		private double producedVolumeAtStart = double.NaN;

		private RingBuffer dryConcentrationBuffer = new RingBuffer(BufferLenght);

		private RingBuffer volumeBuffer = new RingBuffer(BufferLenght);

		#endregion PrivateFields

		#region PublicMethods

		/// <summary>
		/// Clears inputs as well as totals, so the next call must supply every parameter again. The
		/// NaN start value makes the next volume reading the new zero point.
		/// </summary>
		public void Reset()
		{
			headspace = 0;
			producedTotalVolume = 0;
			ProducedStandardVolumeDry = 0;
			dryMatter = 0;
			sampleVolume = 0;
			pressure = 0;
			temperature = 0;
			gasConcentrationWet = 0;
			gasConcentrationDryCompensated = 0;
			producedCertainGas = 0;
			SpecificGasProduction = 0;
			producedVolumeAtStart = double.NaN;
			dryConcentrationBuffer = new RingBuffer(BufferLenght);
			volumeBuffer = new RingBuffer(BufferLenght);
		}

		#endregion PublicMethods

		#region PrivateMethods

		private static double Polynom(List<double> coefficients, double variable)
		{
			double answer = 0.0;
			// Coefficient i multiplies variable^i, so the list is in ascending order of power.
			for (int i = 0; i < coefficients.Count; i++)
			{
				answer += Math.Pow(variable, i) * coefficients.ElementAt(i);
			}
			return answer;
		}

		#endregion PrivateMethods
	}
}
