/*
 * Immutable record grouping one volume with an energy and a HarmonicModelThermalProperties
 * instance, all set once by the constructor.
 */
using System;
using Atomic.Phonons;
using Atomic.Structures;

namespace Atomic.Thermodynamics.QuasiHarmonicModels
{
	[Serializable]
	public class QuasiHarmonicModelVolumeEntry
	{
		public QuasiHarmonicModelVolumeEntry(double volume, double energy, HarmonicModelThermalProperties thermalProperties)
		{
			this.Volume = volume;
			this.Energy = energy;
			this.ThermalProperties = thermalProperties;
		}

		public double Volume { get; private set; }
		public double Energy { get; private set; }
		public HarmonicModelThermalProperties ThermalProperties { get; private set; }
	}
}
