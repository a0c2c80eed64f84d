/*
 * A thermal properties table from the harmonic phonon model that also carries the caller's
 * atoms-per-primitive-cell count, zero-point energy and high-temperature entropy, all fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using Atomic.Thermodynamics;

namespace Atomic.Phonons
{
	[Serializable]
	public class HarmonicModelThermalProperties : ThermalProperties
	{
		public HarmonicModelThermalProperties(int atomsPerPrimitiveCell, double zeroPointEnergy,
			double highTemperatureEntropy, IEnumerable<ThermalPropertiesEntry> entries)
			: base(entries)
		{
			AtomsPerPrimitiveCell = atomsPerPrimitiveCell;
			ZeroPointEnergy = zeroPointEnergy;
			HighTemperatureEntropy = highTemperatureEntropy;
		}

		public int AtomsPerPrimitiveCell { get; private set; }

		public double ZeroPointEnergy { get; private set; }

		public double HighTemperatureEntropy { get; private set; }
	}
}
