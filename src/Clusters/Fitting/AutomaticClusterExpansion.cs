/*
 * Loads a fitted cluster expansion from a working directory. The terms come from clusters.out,
 * read against the lattice in lat.in and paired line by line with the coefficients in eci.out. The
 * constructor then fills the fitted structures and energies, taking them from numbered
 * subdirectories unless both were passed in, reads per-atom reference energies from atoms.out and
 * ref_energy.out, and reads the score and text from maps.log and fit.out when these exist.
 * ExpandEnergy adds the reference energy per lattice site to the base expansion. Read loads an
 * existing directory, and Fit runs the fitter with console output turned off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics.Statistics;
using Atomic.Structures;

namespace Atomic.Clusters.Fitting
{
	[Serializable]
	public class AutomaticClusterExpansion : ClusterExpansion
	{
		internal AutomaticClusterExpansion(DirectoryInfo directory, List<Structure> fittedStructures, Dictionary<Structure, double> fittedEnergies)
			: base(null, LoadExpansionTerms(directory))
		{
			// If either argument is null, both are rebuilt from disk and any non-null one is
			// ignored.
			if (fittedStructures == null || fittedEnergies == null)
			{
				fittedStructures = new List<Structure>();
				fittedEnergies = new Dictionary<Structure, double>();

				foreach (var subdirectory in directory.GetDirectories())
				{
					int id;

					// Structures still waiting or in error have no energy and are not fitted.
					if (Int32.TryParse(subdirectory.Name, out id) && subdirectory.AddFile("energy").Exists)
					{
						var structure = Structure.Read(subdirectory.AddFile("str.out"));
						var energy = Double.Parse(File.ReadAllText(subdirectory.AddFile("energy").FullName), CultureInfo.InvariantCulture);

						fittedStructures.Add(structure);
						// Adding the same structure key twice throws.
						fittedEnergies.Add(structure, energy);
					}
				}
			}

			FittedStructures = new ReadOnlyList<Structure>(fittedStructures);
			FittedEnergies = new ReadOnlyDictionary<Structure, double>(fittedEnergies);

			{
				// reference energies
				var referenceEnergies = new Dictionary<Atom, double>();
				var atomStrings = File.ReadAllLines(directory.AddFile("atoms.out").FullName);
				var energyStrings = File.ReadAllLines(directory.AddFile("ref_energy.out").FullName);

				// The two files are paired by line. ref_energy.out needs at least as many lines as
				// atoms.out, and a repeated atom throws on Add.
				for (var i = 0; i < atomStrings.Length; i++)
				{
					var atom = Atom.Parse(atomStrings[i]);
					var energy = Double.Parse(energyStrings[i], CultureInfo.InvariantCulture);

					referenceEnergies.Add(atom, energy);
				}

				ReferenceEnergies = new ReadOnlyDictionary<Atom, double>(referenceEnergies);

				// other
				if (File.Exists(directory.AddFile("maps.log").FullName))
				{
					foreach (var line in File.ReadLines(directory.AddFile("maps.log").FullName))
					{
						// Takes the text after the first colon, so "Crossvalidation score: 0.0123"
						// gives 0.0123. A later matching line overwrites an earlier one, and with
						// no matching line the score stays 0.
						if (line.StartsWith("Crossvalidation score:"))
						{
							CrossValidationScore = Double.Parse(line.Split(':')[1].Trim(), CultureInfo.InvariantCulture);
						}
					}

					LogOutput = File.ReadAllText(directory.AddFile("maps.log").FullName);
				}

				if (File.Exists(directory.AddFile("fit.out").FullName))
				{
					FittingOutput = File.ReadAllText(directory.AddFile("fit.out").FullName);
				}
			}
		}

		private static Structure LoadLattice(DirectoryInfo directory)
		{
			return Structure.Read(directory.AddFile("lat.in"));
		}

		/// <summary>
		/// Runs lazily as an iterator, so lat.in, eci.out and clusters.out are read only when the
		/// returned terms are enumerated.
		/// </summary>
		private static IEnumerable<ClusterExpansionTerm> LoadExpansionTerms(DirectoryInfo directory)
		{
			var lattice = LoadLattice(directory);
			var eci = File.ReadAllLines(directory.AddFile("eci.out").FullName);
			var i = 0;
			var finder = new ClusterFinder(lattice);

			foreach (var cluster in finder.Read(directory.AddFile("clusters.out")))
			{
				// The i-th coefficient line goes with the i-th cluster read; if there are fewer
				// coefficient lines than clusters, the index runs past the array and throws.
				yield return new ClusterExpansionTerm(cluster, Double.Parse(eci[i++], CultureInfo.InvariantCulture));
			}
		}

		public static AutomaticClusterExpansion Read(DirectoryInfo directory)
		{
			return new AutomaticClusterExpansion(directory, null, null);
		}

		public static AutomaticClusterExpansion Fit(Structure lattice, IEnumerable<Structure> structures, IDictionary<Structure, double> energies)
		{
			var fitter = new AutomaticClusterExpansionFitter(lattice, structures, energies);
			fitter.PrintConsole = false;

			return fitter.Fit();
		}

		public override double ExpandEnergy(Structure structure, ClusterFunctionEvaluator evaluator)
		{
			var reference = ReferenceEnergy(structure);
			var expanded = base.ExpandEnergy(structure, evaluator);

			return reference + expanded;
		}

		public double ReferenceEnergy(Structure structure)
		{
			var reference = 0.0;
			
			foreach (var site in structure.Sites)
			{
				reference += ReferenceEnergies[site.Atom];
			}

			// The sum of the reference energies of all sites is divided by the number of lattice
			// sites. Example: 4 sites at -2.0 each on a 2-site lattice give -8/2 = -4.
			return reference / Lattice.Sites.Count;
		}

		public ReadOnlyList<Structure> FittedStructures
		{
			get;
			private set;
		}

		public ReadOnlyDictionary<Structure, double> FittedEnergies
		{
			get;
			private set;
		}

		public ReadOnlyDictionary<Atom, double> ReferenceEnergies
		{
			get;
			private set;
		}

		public double CrossValidationScore
		{
			get;
			private set;
		}

		public String LogOutput
		{
			get;
			private set;
		}

		public String FittingOutput
		{
			get;
			private set;
		}
	}
}
