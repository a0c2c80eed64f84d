/*
 * Immutable row pairing a temperature with the cell volume and its relative linear expansion. The
 * reader first sets the expansion to NaN and fills it in later.
 */
using System;

namespace Atomic.Thermodynamics.QuasiHarmonicModels
{
    [Serializable]
	public class PhonopyThermalExpansionEntry
	{
		public PhonopyThermalExpansionEntry(double temperature, double volume, double relativeLinearExpansion)
		{
			Temperature = temperature;
			Volume = volume;
			RelativeLinearExpansion = relativeLinearExpansion;
		}

		public double Temperature { get; private set; }

		public double Volume { get; private set; }

		public double RelativeLinearExpansion { get; private set; }
	}
}
