/*
 * Sets up a working directory for the external mmaps program and runs it through bash. The lattice
 * goes to lat.in, each known structure and its energy into a subdirectory "_i", and optional
 * per-size cluster counts into nbclusters.in. mmaps is then started with the maximum cluster size.
 * When GenerateStructures is set, the calling thread exchanges marker files with the directory: it
 * creates "ready", polls until the file is gone, then computes energies for numbered
 * subdirectories marked "wait" through the PrepareNextStructure event and the overridable
 * NextStructure, and writes "energy" or "error". Finally "stop" is created, the process is
 * awaited, and the directory is read back into an AutomaticClusterExpansion together with the
 * in-memory structures and energies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Atomic.Libraries;
using Atomic.Structures;
using Atomic.Vasp;

namespace Atomic.Clusters.Fitting
{
	[Serializable]
	public class AutomaticClusterExpansionFitter
	{
		/// <summary>
		/// Leaves Lattice null; it must be set before Fit, which writes it to lat.in.
		/// </summary>
		public AutomaticClusterExpansionFitter()
			: this(null)
		{
		}

		public AutomaticClusterExpansionFitter(Structure lattice)
		{
			Lattice = lattice;
			Structures = new List<Structure>();
			Energies = new Dictionary<Structure, double>();
			// Fit rejects any value above 6.
			MaxClusterSize = 4;
			ClustersPerSize = new Dictionary<int, int>();
			PrintConsole = true;
			GenerateStructures = false;
		}

		public AutomaticClusterExpansionFitter(Structure lattice, IEnumerable<Structure> structures, IDictionary<Structure, double> energies)
			: this(lattice)
		{
			// Both are copied. Every structure must be a key of the energies, because Fit looks up
			// Energies[structure].
			Structures = new List<Structure>(structures);
			Energies = new Dictionary<Structure, double>(energies);
		}

		/// <summary>
		/// Raised once for each structure requested during generation, before NextStructure
		/// computes an energy. A handler may set Cancel to end generation or Error to mark the
		/// structure as failed.
		/// </summary>
		public event EventHandler<AutomaticClusterExpansionNextStructureEventArgs> PrepareNextStructure;

		public AutomaticClusterExpansion Fit()
		{
			// A given working directory must be missing or empty and keeps the results afterwards.
			// Otherwise a temporary directory is used and disposed after the expansion has been
			// built inside the using block.
			if (WorkingDirectory != null)
			{
				if (!WorkingDirectory.Exists)
				{
					WorkingDirectory.Create();
				}
				else if (WorkingDirectory.GetDirectories().Length > 0 || WorkingDirectory.GetFiles().Length > 0)
				{
					throw new ArgumentException("Cluster expansion directory not empty.");
				}

				return Fit(WorkingDirectory);
			}
			else
			{
				using (var directory = new TempDirectory())
				{
					return Fit(directory.Directory);
				}
			}
		}

		private AutomaticClusterExpansion Fit(DirectoryInfo directory)
		{
			if (MaxClusterSize > 6)
			{
				throw new ArgumentException("Unsupported cluster size.");
			}

			Lattice.Write(directory.AddFile("lat.in"));

			if (Structures != null)
			{
				for (var i = 0; i < Structures.Count; i++)
				{
					// The leading underscore keeps these names from parsing as integers, so the
					// generation scan and the expansion loader skip them.
					var subdirectory = directory.AddDirectory("_" + i);
					subdirectory.Create();

					var structure = Structures[i];
					var energy = Energies[structure];

					structure.Write(subdirectory.AddFile("str.out"));
					// The "r" format writes the energy so that it parses back to the same double.
					File.WriteAllText(subdirectory.AddFile("energy").FullName, energy.ToString("r", CultureInfo.InvariantCulture));
				}
			}

			if (ClustersPerSize.Count > 0)
			{
				// Every requested size must lie between 2 and MaxClusterSize.
				foreach (var size in ClustersPerSize.Keys)
				{
					if (size < 2 || size > MaxClusterSize)
					{
						throw new ArgumentException("Invalid number of clusters requested.");
					}
				}

				// produce nbclusters.in
				using (var stream = new StreamWriter(directory.AddFile("nbclusters.in").FullName))
				{
					for (var i = 2; i <= MaxClusterSize; i++)
					{
						int count;

						if (!ClustersPerSize.TryGetValue(i, out count))
						{
							count = 0;
						}

						stream.WriteLine(count);
					}

					stream.Close();
				}
			}

			using var process = new Process();

			try
			{
				process.StartInfo.FileName = "bash";
				process.StartInfo.WorkingDirectory = directory.FullName;
				process.StartInfo.UseShellExecute = false;
				// The command goes to bash on standard input, and closing the input afterwards
				// lets bash end after that single command.
				process.StartInfo.RedirectStandardInput = true;

				if (!PrintConsole)
				{
					// Without console output, the output is redirected and read asynchronously
					// with no handler, so the lines are dropped while the pipe keeps draining.
					process.StartInfo.RedirectStandardOutput = true;
				}

				process.Start();

				if (!PrintConsole)
				{
					process.BeginOutputReadLine();
				}

				// stderr is merged into stdout, so both are hidden or shown together.
				process.StandardInput.WriteLine(String.Format("mmaps -d -t=1 -m={0:d} -sig=17 2>&1", MaxClusterSize));
				process.StandardInput.Close();

				if (GenerateStructures)
				{
					// Runs on this thread while mmaps runs, so Fit blocks until generation ends.
					Generate(directory);
				}

				// "stop" is created only after generation has finished, or straight away when not
				// generating, and only then does Fit wait for the process.
				directory.AddFile("stop").Create().Close();
				process.WaitForExit();

				if (process.ExitCode != 0)
				{
					throw new Exception("Failed running mmaps.");
				}
			}
			finally
			{
				// Kills the process if anything above threw before it exited, for example an
				// exception from Generate.
				if (!process.HasExited)
				{
					process.Kill();
				}
			}

			// load result
			return new AutomaticClusterExpansion(directory, Structures, Energies);
		}

		private void Generate(DirectoryInfo directory)
		{
			// Copies are used, so the Structures and Energies properties are not changed by
			// generation.
			var currentStructures = new List<Structure>(Structures);
			var currentEnergies = new Dictionary<Structure, double>(Energies);
			// Keyed by subdirectory number, so each numbered folder is handled at most once.
			var finishedEnergies = new Dictionary<int, double>();

			while (true)
			{
				// Creating "ready" hands control to the other side; the inner loop polls every 100
				// ms until the file has been removed.
				directory.AddFile("ready").Create().Close();

				while (true)
				{
					Thread.Sleep(100);

					if (directory.AddFile("ready").Exists)
					{
						continue;
					}

					bool noMore;
					// When nothing was processed and nothing cancelled, the inner loop keeps
					// scanning every 100 ms without creating "ready" again. A cancel leaves
					// Generate at once.
					var finished = ProcessNextStructure(directory, finishedEnergies, currentStructures, currentEnergies, out noMore);

					if (finished)
					{
						break;
					}
					else if (noMore)
					{
						return;
					}
				}

				if (directory.AddFile("stop").Exists)
				{
					break;
				}
			}
		}

		private bool ProcessNextStructure(DirectoryInfo directory, Dictionary<int, double> energies, List<Structure> currentStructures, Dictionary<Structure, double> currentEnergies, out bool stop)
		{
			stop = false;
			var processed = 0;

			foreach (var subdirectory in directory.GetDirectories())
			{
				int id;

				if (Int32.TryParse(subdirectory.Name, out id))
				{
					if (energies.ContainsKey(id))
					{
						continue;
					}

					if (subdirectory.AddFile("wait").Exists)
					{
						var structure = Structure.Read(subdirectory.AddFile("str.out"));
						// The structure is added before its energy is computed, so handlers see it
						// in CurrentStructures but not yet in CurrentEnergies.
						currentStructures.Add(structure);
						var energy = NextStructure(structure, subdirectory, currentStructures, currentEnergies, out stop);
						// A NaN energy is recorded as well, including on cancel.
						currentEnergies.Add(structure, energy);

						if (stop)
						{
							// On cancel, the folder keeps its "wait" marker and gets neither
							// "energy" nor "error".
							return false;
						}

						// A NaN or infinite energy produces an "error" marker instead of an energy
						// file.
						if (Double.IsNaN(energy) || Double.IsInfinity(energy))
						{
							subdirectory.AddFile("error").Create().Close();
						}
						else
						{
							File.WriteAllText(subdirectory.AddFile("energy").FullName, energy.ToString(CultureInfo.InvariantCulture));
						}

						energies.Add(id, energy);
						// "wait" is removed only after the result file has been written.
						subdirectory.AddFile("wait").Delete();
						processed++;
					}
				}
			}

			// True when at least one structure was handled in this scan.
			return processed > 0;
		}

		private double NextStructure(Structure structure, DirectoryInfo directory, List<Structure> currentStructures, Dictionary<Structure, double> currentEnergies, out bool stop)
		{
			var energy = Double.NaN;
			var e = new AutomaticClusterExpansionNextStructureEventArgs(structure, new ReadOnlyList<Structure>(currentStructures), new ReadOnlyDictionary<Structure, double>(currentEnergies)) { Directory = directory };

			if (PrepareNextStructure != null)
			{
				PrepareNextStructure(this, e);
			}

			// A handler that sets Cancel or Error beforehand skips the calculation. A
			// VaspException marks an error, and any other exception propagates out of Fit.
			if (!e.Cancel && !e.Error)
			{
				try
				{
					energy = NextStructure(e);
				}
				catch (VaspException)
				{
					e.Error = true;
				}
			}

			if (e.Error || e.Cancel)
			{
				energy = Double.NaN;
			}

			// Only Cancel stops generation; an error just yields NaN for this structure.
			stop = e.Cancel;
			return energy;
		}

		protected virtual double NextStructure(AutomaticClusterExpansionNextStructureEventArgs e)
		{
			// By default gives -10 per site, for example -40 for a 4-site structure; subclasses
			// override this to compute real energies.
			return e.Structure.Sites.Count * -10.0;
		}

		public Structure Lattice
		{
			get;
			set;
		}

		public List<Structure> Structures
		{
			get;
			private set;
		}

		public Dictionary<Structure, double> Energies
		{
			get;
			private set;
		}

		public Int32 MaxClusterSize
		{
			get;
			set;
		}

		public Dictionary<Int32, Int32> ClustersPerSize
		{
			get;
			private set;
		}

		/// <summary>
		/// Null means Fit works in a temporary directory.
		/// </summary>
		public DirectoryInfo WorkingDirectory
		{
			get;
			set;
		}

		public Boolean PrintConsole
		{
			get;
			set;
		}

		public Boolean GenerateStructures
		{
			get;
			set;
		}
	}
}
