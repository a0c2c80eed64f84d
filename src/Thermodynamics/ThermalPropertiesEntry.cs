/*
 * One row of a thermal properties table: a temperature with its free energy, entropy and heat
 * capacity, all fixed at construction. The constructor order is free energy, entropy, heat
 * capacity, which the (f, s, cv) argument order used by both callers matches.
 */
using System;

namespace Atomic.Thermodynamics
{
	[Serializable]
	public class ThermalPropertiesEntry
	{
		public ThermalPropertiesEntry(double temperature, double freeEnergy, double entropy, double heatCapacity)
		{
			Temperature = temperature;
			FreeEnergy = freeEnergy;
			Entropy = entropy;
			HeatCapacity = heatCapacity;
		}

		public double Temperature { get; private set; }
		public double FreeEnergy { get; private set; }
		public double Entropy { get; private set; }
		public double HeatCapacity { get; private set; }
	}
}
