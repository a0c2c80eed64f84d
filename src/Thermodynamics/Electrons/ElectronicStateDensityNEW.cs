/*
 * Holds an electronic density of states as points ordered by an energy comparison, optionally
 * split into spin-up and spin-down parts, and derives electronic free energy, entropy and heat
 * capacity over a range of temperatures. Parse reads whitespace-separated columns after six header
 * lines and shifts the energies so the given Fermi energy becomes zero. The interpolation
 * functions and the per-atom table are built on first access and cached in non-serialized fields.
 * ThermalPropertiesCreator samples the interpolated density on a fixed energy grid, finds the
 * chemical potential at each temperature by bisection, and integrates from there.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Atomic.Libraries;
using Atomic.Libraries.Plotting.Functions;
using System.Globalization;
using Atomic.Libraries.Mathematics;
using Atomic.Thermodynamics;
using System.Linq;

namespace Atomic.Thermodynamics.Electrons
{
	[Serializable]
	public class ElectronicStateDensityNEW
	{
		/// <summary>
		/// Atom count that ThermalPropertiesPerAtom divides the totals by.
		/// </summary>
		private int atoms;

		private ThermalProperties thermalProperties;
		[NonSerialized]
		private ThermalProperties thermalPropertiesPerAtom;

		[NonSerialized]
		private Function stateDensityFunction;
		[NonSerialized]
		private Function integratedStateDensityFunction;

		public ElectronicStateDensityNEW(IEnumerable<ElectronicStateDensityPoint> points, int atoms)
		{
			this.atoms = atoms;

			Points = new ReadOnlyList<ElectronicStateDensityPoint>(points, (p1, p2) =>
				p1.Energy.CompareTo(p2.Energy));
		}

		/// <summary>
		/// The spin-polarized constructor keeps the points twice: once as plain points carrying the
		/// summed densities, and once as spin-polarized points. It also builds separate spin-up and
		/// spin-down densities from the per-spin columns, with the same atom count.
		/// </summary>
		public ElectronicStateDensityNEW(IEnumerable<ElectronicStateDensitySpinPolarizedPoint> points, int atoms)
			: this((IEnumerable<ElectronicStateDensityPoint>)points, atoms)
		{
			SpinPolarizedPoints = new ReadOnlyList<ElectronicStateDensitySpinPolarizedPoint>(points, (p1, p2) =>
				p1.Energy.CompareTo(p2.Energy));
			SpinUpStateDensity = new ElectronicStateDensityNEW(new List<ElectronicStateDensitySpinPolarizedPoint>(points).ConvertAll<ElectronicStateDensityPoint>(p =>
				new ElectronicStateDensityPoint(p.Energy, p.SpinUpDensity, p.IntegratedSpinUpDensity)), atoms);
			SpinDownStateDensity = new ElectronicStateDensityNEW(new List<ElectronicStateDensitySpinPolarizedPoint>(points).ConvertAll<ElectronicStateDensityPoint>(p =>
				new ElectronicStateDensityPoint(p.Energy, p.SpinDownDensity, p.IntegratedSpinDownDensity)), atoms);
		}

		public static ElectronicStateDensityNEW Parse(double fermiEnergy, int atoms, TextReader reader)
		{
			var points = new List<ElectronicStateDensityPoint>();

			for (var i = 0; i < 6; i++)
			{
				reader.ReadLine();
			}

			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				// Runs of spaces are collapsed so that Split(' ') yields one entry per column.
				while (line.Contains("  "))
				{
					line = line.Replace("  ", " ");
				}

				var entries = line.Split(' ');
				// Three columns are energy, density and integrated density, and five columns carry
				// separate up and down densities with their integrals. Any other count, including
				// an empty line (which splits into one entry), throws NotSupportedException.
				if (entries.Length == 3) // state densities are equal
				{
					var energy = double.Parse(entries[0], CultureInfo.InvariantCulture) - fermiEnergy;
					var density = double.Parse(entries[1], CultureInfo.InvariantCulture);
					var integratedDensity = double.Parse(entries[2], CultureInfo.InvariantCulture);
					points.Add(new ElectronicStateDensityPoint(energy, density, integratedDensity));
				}
				else if (entries.Length == 5)
				{
					var energy = double.Parse(entries[0], CultureInfo.InvariantCulture) - fermiEnergy;
					var spinUpDensity = double.Parse(entries[1], CultureInfo.InvariantCulture);
					var spinDownDensity = double.Parse(entries[2], CultureInfo.InvariantCulture);
					var integratedSpinUpDensity = double.Parse(entries[3], CultureInfo.InvariantCulture);
					var integratedSpinDownDensity = double.Parse(entries[4], CultureInfo.InvariantCulture);
					points.Add(new ElectronicStateDensitySpinPolarizedPoint(energy, spinUpDensity, spinDownDensity,
						integratedSpinUpDensity, integratedSpinDownDensity));
				}
				else throw new NotSupportedException();
			}

			// The first point decides the spin mode, and every point must then be spin-polarized,
			// or the cast throws.
			if (points.Count > 0 && points[0] is ElectronicStateDensitySpinPolarizedPoint)
				return new ElectronicStateDensityNEW(points.ConvertAll(p => (ElectronicStateDensitySpinPolarizedPoint)p), atoms);
			return new ElectronicStateDensityNEW(points, atoms);
		}

		public ReadOnlyList<ElectronicStateDensityPoint> Points { get; private set; }
		public ReadOnlyList<ElectronicStateDensitySpinPolarizedPoint> SpinPolarizedPoints { get; private set; }
		public ElectronicStateDensityNEW SpinUpStateDensity { get; private set; }
		public ElectronicStateDensityNEW SpinDownStateDensity { get; private set; }


		public Function StateDensityFunction
		{
			get
			{
				if (stateDensityFunction == null)
				{
					stateDensityFunction = new LinearInterpolationFunction(new List<ElectronicStateDensityPoint>(Points).ConvertAll<IPoint>(p =>
						new PlaneVector(p.Energy, p.Density)));
				}
				return stateDensityFunction;
			}
		}

		public Function IntegratedStateDensityFunction
		{
			get
			{
				if (integratedStateDensityFunction == null)
				{
					integratedStateDensityFunction = new LinearInterpolationFunction(new List<ElectronicStateDensityPoint>(Points).ConvertAll<IPoint>(p =>
						new PlaneVector(p.Energy, p.IntegratedDensity)));
				}
				return integratedStateDensityFunction;
			}
		}

		public ThermalProperties ThermalProperties
		{
			get
			{
				if (thermalProperties == null)
				{
					thermalProperties = CreateThermalProperties();
				}
				return thermalProperties;
			}
		}

		public ThermalProperties ThermalPropertiesPerAtom
		{
			get
			{
				if (thermalPropertiesPerAtom == null)
				{
					// Divides free energy, entropy and heat capacity by the atom count and leaves
					// temperature unchanged; with 4 atoms, F = −0.8 becomes −0.2.
					thermalPropertiesPerAtom = new ThermalProperties(
						new List<ThermalPropertiesEntry>(ThermalProperties.Entries).ConvertAll<ThermalPropertiesEntry>(e =>
							new ThermalPropertiesEntry(e.Temperature, e.FreeEnergy / this.atoms, e.Entropy / this.atoms, e.HeatCapacity / this.atoms)));
				}
				return thermalPropertiesPerAtom;
			}
		}

		/// <summary>
		/// Default table of 20 temperatures starting at 100 with a step of 100, so 100 to 2000.
		/// </summary>
		public ThermalProperties CreateThermalProperties()
		{
			return CreateThermalProperties(100.0, 100, 20);
		}

		public ThermalProperties CreateThermalProperties(double t0, double delta, int n)
		{
			return new ThermalPropertiesCreator(StateDensityFunction).Generate(t0, delta, n);
		}

		[Serializable]
		private class ThermalPropertiesCreator
		{
			private IFunction densityFunction;
			private int n;
			private double e1;
			private double e2;
			private double de;
			private double[] energies;
			private double[] densities;

			/// <summary>
			/// The energy grid is fixed whatever the input points are: 12505 samples spaced de ≈
			/// 0.00257 from e1, the last one a step short of e2.
			/// </summary>
			public ThermalPropertiesCreator(IFunction densityFunction)
			{
				this.densityFunction = densityFunction;

				this.n = 12505;
				this.e1 = -20.21425944;
				this.e2 = 11.92309043;
				this.de = (e2 - e1) / n;

				this.energies = new double[n];
				this.densities = new double[n];

				for (var i = 0; i < n; i++)
				{
					var energy = e1 + i * de;
					energies[i] = energy;
					densities[i] = densityFunction.Value(energy);
				}
			}

			/// <summary>
			/// Produces n temperatures t0, t0 + delta, and so on; this n parameter hides the
			/// grid-size field only inside this method.
			/// </summary>
			public ThermalProperties Generate(double t0, double delta, int n)
			{
				var entries = new List<ThermalPropertiesEntry>();
				for (var i = 0; i < n; i++)
				{
					var t = t0 + i * delta;
					double f, s, cv;
					Compute(t, out f, out s, out cv);
					entries.Add(new ThermalPropertiesEntry(t, f, s, cv));
				}
				return new ThermalProperties(entries);
			}

			/// <summary>
			/// U is the sum of E·f(E)·g(E)·de over the grid minus the same sum with a sharp cutoff
			/// at the chemical potential. Entropy and heat capacity are integrated over a window of
			/// ±20 kT around that potential, sampling the interpolated density directly, and then F
			/// = U − T·S.
			/// </summary>
			private void Compute(double t, out double f, out double s, out double cv)
			{
				var fermiLevel = FindFermiLevel(t);

				const double k = 8.617385692256675E-5;

				var A = 0.0;
				var electrons = 0.0;

				int i;
				for (i = 0; i < n; i++)
				{
					var energy = energies[i];

					var fermi = FermiDistribution(energy, t, fermiLevel);
					var density = densities[i];

					A += energy * fermi * density * de;

					if (energy < fermiLevel)
						electrons += energy * density * de;
				}

				var U = A - electrons;

				// At 100 K, kT ≈ 0.00862, so the window is about ±0.172 wide, with 200 steps of ≈
				// 0.00172; because the loop stops before i = 200, the upper end e1 is never
				// sampled.
				var e1 = fermiLevel + 20 * k * t;
				var e2 = fermiLevel - 20 * k * t;
				var step = (e1 - e2) / 200;

				s = 0.0;
				cv = 0.0;

				for (i = 0; i < 200; i++)
				{
					var energy = e2 + step * i;
					var fermi = FermiDistribution(energy, t, fermiLevel);
					// Entropy is −k times the density-weighted integral of f ln f + (1 − f) ln(1 −
					// f).
					var p = densityFunction.Value(energy) * (fermi * Math.Log(fermi) + (1 - fermi) * Math.Log(1 - fermi));
					s -= k * p * step;

					// Since f(1 − f) = e^x·f², this integrand equals g(E)·(E − μ)²·f(1 −
					// f)/(k·T²).
					cv += densityFunction.Value(energy) * Math.Exp((energy - fermiLevel) / (k * t)) *
						  Math.Pow(fermi * (energy - fermiLevel) / t, 2) / k * step;
				}

				f = U - t * s;
			}

			/// <summary>
			/// Fermi–Dirac occupation, which is 0.5 at e = mu. When the exponent overflows to
			/// infinity for large (e − mu)/kT, the result goes to 0.
			/// </summary>
			private double FermiDistribution(double e, double t, double mu)
			{
				const double kb = 8.617385692256675E-5;
				return 1 / (Math.Exp((e - mu) / (kb * t)) + 1);
			}

			/// <summary>
			/// The reference count n0 is the occupied integral at μ = 0 and 0.5 K, which is the
			/// zero-temperature count for energies measured from the Fermi energy, as Parse sets
			/// them. Bisection then searches [−0.6, 0.9] for the μ that keeps the count at n0 at
			/// temperature t.
			/// </summary>
			private double FindFermiLevel(double t)
			{
				var n0 = FindDensityIntegral(0, 0.5);
				return RootFinder.Bisection(
					x => FindDensityIntegral(x, t) - n0,
					-0.6, 0.9, 20);
			}

			/// <summary>
			/// Trapezoid integral of f·g over the grid; prev starts at 0, so the first interval
			/// adds half of the first sample times de.
			/// </summary>
			private double FindDensityIntegral(double mu, double t)
			{
				var integral = 0.0;
				var prev = 0.0;
				for (var i = 0; i < n; i++)
				{
					var energy = energies[i];
					var fermi = FermiDistribution(energy, t, mu);
					var current = fermi * densities[i];
					integral += 0.5 * (current + prev) * de;
					prev = current;
				}
				return integral;
			}
		}
	}
}
