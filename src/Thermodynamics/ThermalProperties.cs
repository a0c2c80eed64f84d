/*
 * A table of free energy, entropy and heat capacity against temperature, with each quantity also
 * offered as a linear interpolation over temperature. Each interpolation function is built on
 * first access from Entries and cached in a non-serialized field, so after deserialization it is
 * null and gets rebuilt on next use.
 */
using System;
using System.Collections.Generic;
using Atomic.Thermodynamics.Electrons;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries;
using Atomic.Thermodynamics;
using Atomic.Libraries.Mathematics;

namespace Atomic.Thermodynamics
{
	[Serializable]
	public class ThermalProperties
	{
		[NonSerialized]
		private Function freeEnergyFunction;
		[NonSerialized]
		private Function entropyFunction;
		[NonSerialized]
		private Function heatCapacityFunction;

		public ThermalProperties(IEnumerable<ThermalPropertiesEntry> entries)
		{
			// The entries go to ReadOnlyList together with a comparison on temperature.
			Entries = new ReadOnlyList<ThermalPropertiesEntry>(entries, (e1, e2) =>
				e1.Temperature.CompareTo(e2.Temperature));
		}

		public ReadOnlyList<ThermalPropertiesEntry> Entries { get; private set; }

		public Function FreeEnergyFunction
		{
			get
			{
				// The (temperature, free energy) pairs of Entries become the interpolation nodes,
				// and the two getters below follow the same pattern for entropy and heat capacity.
				if (freeEnergyFunction == null)
				{
					freeEnergyFunction = new LinearInterpolationFunction(new List<ThermalPropertiesEntry>(Entries).ConvertAll<IPoint>(e =>
						new PlaneVector(e.Temperature, e.FreeEnergy)));
				}
				return freeEnergyFunction;
			}
		}
		public Function EntropyFunction
		{
			get
			{
				if (entropyFunction == null)
				{
					entropyFunction = new LinearInterpolationFunction(new List<ThermalPropertiesEntry>(Entries).ConvertAll<IPoint>(e =>
						new PlaneVector(e.Temperature, e.Entropy)));
				}
				return entropyFunction;
			}
		}
		public Function HeatCapacityFunction
		{
			get
			{
				if (heatCapacityFunction == null)
				{
					heatCapacityFunction = new LinearInterpolationFunction(new List<ThermalPropertiesEntry>(Entries).ConvertAll<IPoint>(e =>
						new PlaneVector(e.Temperature, e.HeatCapacity)));
				}
				return heatCapacityFunction;
			}
		}
	}
}
