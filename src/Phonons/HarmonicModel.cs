/*
 * Computes harmonic phonon free energy, entropy and heat capacity from a phonon density of states
 * at temperatures 2, 4, …, 2000, which gives 1000 entries. For each temperature, Integrate applies
 * the trapezoid rule over the density points. Generate wraps the results in
 * HarmonicModelThermalProperties, taking the free energy at 2 as zero-point energy and the entropy
 * at 2000 as high-temperature entropy.
 */
using System;
using System.Collections.Generic;
using Atomic.Thermodynamics;

namespace Atomic.Phonons
{
	public static class HarmonicModel
	{
		public static HarmonicModelThermalProperties Generate(PhononStateDensity stateDensity, int atomsPerPrimitiveCell)
		{
			var entries = new List<ThermalPropertiesEntry>();
			for (var t = 2; t <= 2000; t += 2)
			{
				double f, cv, s;
				Integrate(stateDensity.Points, t, out f, out cv, out s);
				entries.Add(new ThermalPropertiesEntry(t, f, s, cv));
			}
			return new HarmonicModelThermalProperties(atomsPerPrimitiveCell, entries[0].FreeEnergy, entries[entries.Count - 1].Entropy, entries);
		}

		/// <summary>
		/// Points must come in ascending frequency order, otherwise the interval widths de turn
		/// negative.
		/// </summary>
		private static void Integrate(IEnumerable<PhononStateDensityPoint> points, double t, out double f, out double cv, out double s)
		{
			const double hBar = 6.5821192815E-16;
			const double kb = 8.617332478E-05;

			f = 0;
			cv = 0;
			s = 0;

			var prevFrequency = 0.0;
			var prevFreeEnergyTerm = 0.0;
			var prevHeatCapacityTerm = 0.0;
			var prevEntropyTerm = 0.0;

			foreach (var p in points)
			{
				// Frequency is scaled by 1E12 and 2π to an angular frequency, and the density is
				// divided by the same factor, so n times the omega step keeps the density's
				// normalization.
				var omega = 2 * Math.PI * p.Frequency * 1E+12;
				var n = p.Density / (2 * Math.PI * 1E+12);

				// x = ħω/(2 k_B T), with ħ in eV·s and k_B in eV/K, which makes x dimensionless.
				var x = hBar * omega / (2 * kb * t);
				var sinh = Math.Sinh(x);
				var xOverSinh = x / sinh;
				var log2Sinh = Math.Log(2 * sinh);

				// The integrands are ln(2 sinh x) for free energy, (x/sinh x)² for heat capacity,
				// and x coth x − ln(2 sinh x) for entropy.
				var freeEnergyTerm = n * log2Sinh;
				var heatCapacityTerm = n * xOverSinh * xOverSinh;
				var entropyTerm = n * (x / Math.Tanh(x) - log2Sinh);

				// The first point only seeds the previous values. A point with zero or negative
				// frequency also adds no interval, which keeps its x = 0 terms (0/0 and log 0) out
				// of the sums.
				if (prevFrequency > 0)
				{
					// Trapezoid rule: half the interval width times the sum of the two end values.
					var de = 0.5 * (omega - prevFrequency);
					f += de * (freeEnergyTerm + prevFreeEnergyTerm);
					cv += de * (heatCapacityTerm + prevHeatCapacityTerm);
					s += de * (entropyTerm + prevEntropyTerm);
				}

				prevFrequency = omega;
				prevFreeEnergyTerm = freeEnergyTerm;
				prevHeatCapacityTerm = heatCapacityTerm;
				prevEntropyTerm = entropyTerm;
			}

			// Free energy is scaled by k_B·T, and entropy and heat capacity by k_B, which turns
			// the sums into eV and eV/K.
			f *= kb * t;
			cv *= kb;
			s *= kb;
		}
	}
}
