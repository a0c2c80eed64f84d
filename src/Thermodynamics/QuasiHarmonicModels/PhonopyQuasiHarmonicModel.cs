/*
 * Holds volume entries, each pairing a volume and an energy with harmonic thermal properties, and
 * exchanges them with phonopy-qha through files. Read and Write use e-v.dat plus one
 * thermal_properties.yaml file per volume, with suffixes centred on zero. Generate writes these
 * into a temporary directory, runs phonopy-qha there and parses volume-temperature.dat into a
 * PhonopyThermalExpansion. The ThermalExpansion property calls Generate on first access and caches
 * the result in a private field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Atomic.Libraries;
using Atomic.Phonons;

namespace Atomic.Thermodynamics.QuasiHarmonicModels
{
	[Serializable]
	public class PhonopyQuasiHarmonicModel
	{
		public PhonopyQuasiHarmonicModel(params QuasiHarmonicModelVolumeEntry[] volumeEntries)
			: this((IEnumerable<QuasiHarmonicModelVolumeEntry>)volumeEntries)
		{
		}

		public PhonopyQuasiHarmonicModel(IEnumerable<QuasiHarmonicModelVolumeEntry> volumeEntries)
		{
			VolumeEntries = new ReadOnlyList<QuasiHarmonicModelVolumeEntry>(
				volumeEntries,
				delegate (QuasiHarmonicModelVolumeEntry e1, QuasiHarmonicModelVolumeEntry e2)
				{
					return e1.Volume.CompareTo(e2.Volume);
				});
		}

		public static PhonopyQuasiHarmonicModel Read(DirectoryInfo directory)
		{
			List<QuasiHarmonicModelVolumeEntry> volumeEntries = new List<QuasiHarmonicModelVolumeEntry>();

			string[] lines = File.ReadAllLines(directory.AddFile("e-v.dat").FullName);
			// c centres the file suffixes on zero. With 5 lines, c is 2 and i runs from -2 to 2
			// over indices 0 to 4; with 4 lines, c is 1 and i runs from -1 to 2.
			int c = (lines.Length - 1) / 2;
			for (int i = -c; i < lines.Length - c; i++)
			{
				string line = lines[c + i];
				// Runs of spaces are collapsed so that Split(' ') yields volume and then energy as
				// the first two fields.
				while (line.Contains("  "))
					line = line.Replace("  ", " ");

				double volume = Double.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture);
				double energy = Double.Parse(line.Split(' ')[1], CultureInfo.InvariantCulture);

				// Every e-v.dat line needs a matching thermal_properties.yaml-i file, otherwise
				// opening it throws.
				HarmonicModelThermalProperties thermalProperties =
					ReadThermalProperties(directory.AddFile("thermal_properties.yaml-" + i.ToString()));

				volumeEntries.Add(new QuasiHarmonicModelVolumeEntry(volume, energy, thermalProperties));
			}

			return new PhonopyQuasiHarmonicModel(volumeEntries);
		}

		public void Write(DirectoryInfo directory)
		{
			using (StreamWriter sw = new StreamWriter(directory.AddFile("e-v.dat").FullName))
			{
				// Suffixes follow the same numbering from -c as Read and Generate, so phonopy-qha
				// pairs each e-v.dat line with its thermal file.
				int c = (VolumeEntries.Count - 1) / 2;
				int i = -c;
				foreach (QuasiHarmonicModelVolumeEntry volumeEntry in VolumeEntries)
				{
					sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6}", volumeEntry.Volume, volumeEntry.Energy));

					WriteThermalProperties(volumeEntry.ThermalProperties,
						directory.AddFile("thermal_properties.yaml-" + i.ToString()));
					i++;
				}
				sw.Close();
			}
		}

		public void Generate()
		{
			int c = (VolumeEntries.Count - 1) / 2;

			List<string> thermalFiles = new List<string>();
			for (int i = -c; i < VolumeEntries.Count - c; i++)
				thermalFiles.Add("thermal_properties.yaml-" + i.ToString());

			using (TempDirectory directory = new TempDirectory())
			{
				Write(directory.Directory);

				using Process process = new Process();
				process.StartInfo.FileName = "phonopy-qha";
				process.StartInfo.Arguments = String.Format("e-v.dat {0} --sparse=50", String.Join(" ", thermalFiles));
				process.StartInfo.WorkingDirectory = directory.Directory.FullName;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.Start();
				// Standard output is drained asynchronously while standard error is read to the
				// end. Neither pipe can then fill up and stall the child before WaitForExit.
				process.BeginOutputReadLine();
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();

				// A non-zero exit code raises an exception that carries the tool's standard error
				// text.
				if (process.ExitCode != 0)
					throw new Exception(String.Format("Running phonopy-qha failed: {0}",
						error));

				// This is read before the TempDirectory is disposed at the end of the block.
				this.thermalExpansion = ReadThermalExpansion(directory.Directory);
			}
		}

		private PhonopyThermalExpansion ReadThermalExpansion(DirectoryInfo directory)
		{
			double cubeRootVolumeAt300K = Double.NaN;
			List<PhonopyThermalExpansionEntry> volumeEntries = new List<PhonopyThermalExpansionEntry>();
			IEnumerable<string> lines = File.ReadLines(directory.AddFile("volume-temperature.dat").FullName);
			foreach (string l in lines)
			{
				string line = l.Trim();
				while (line.Contains("  "))
					line = line.Replace("  ", " ");

				double temperature = Double.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture);
				double volume = Double.Parse(line.Split(' ')[1], CultureInfo.InvariantCulture);
				volumeEntries.Add(new PhonopyThermalExpansionEntry(temperature, volume, Double.NaN));

				// An exact comparison picks the 300 K row. If no such row exists, the reference
				// stays NaN and every relative expansion becomes NaN.
				if (temperature == 300)
				{
					cubeRootVolumeAt300K = Math.Pow(volume, 1.0 / 3.0);
				}
			}

			for (int i = 0; i < volumeEntries.Count; i++)
			{
				// The relative linear expansion is the cube-root volume ratio to 300 K minus one.
				// For example, a volume of 1.030301 against 1 at 300 K gives 0.01.
				volumeEntries[i] = new PhonopyThermalExpansionEntry(
					volumeEntries[i].Temperature,
					volumeEntries[i].Volume,
					Math.Pow(volumeEntries[i].Volume, 1.0 / 3.0) / cubeRootVolumeAt300K - 1.0);
			}

			return new PhonopyThermalExpansion(volumeEntries);
		}

		public static HarmonicModelThermalProperties ReadThermalProperties(FileInfo file)
		{
			// kjmol converts kJ/mol to eV, and jko converts J/K/mol to eV/K. So 10 kJ/mol becomes
			// 0.103641 eV, and 1000 J/K/mol becomes 0.0103641 eV/K.
			const double kjmol = 0.0103641; // kJ/mol to eV.
			const double jko = 0.001 * kjmol;

			int atomsPerPrimitiveCell = 0;
			double zeroPointEnergy = 0.0;
			double highTemperatureEntropy = 0.0;
			List<ThermalPropertiesEntry> entries = new List<ThermalPropertiesEntry>();
			List<string> lines = new List<string>(File.ReadLines(file.FullName));
			// Header pass: reads natom, zero_point_energy and high_T_entropy until the
			// thermal_properties line. That line is left in the list for the next loop to drop,
			// and any missing key keeps the value zero.
			while (lines.Count > 0)
			{
				string line = lines[0];
				if (line.StartsWith("natom:"))
					atomsPerPrimitiveCell = Int32.Parse(line.Split(':')[1].Trim());
				if (line.StartsWith("zero_point_energy:"))
					zeroPointEnergy = kjmol * Double.Parse(line.Split(':')[1].Trim(), CultureInfo.InvariantCulture);
				if (line.StartsWith("high_T_entropy:"))
					highTemperatureEntropy = jko * Double.Parse(line.Split(':')[1].Trim(), CultureInfo.InvariantCulture);
				if (line.StartsWith("thermal_properties:"))
					break;

				lines.RemoveAt(0);
			}

			while (lines.Count > 0)
			{
				string line = lines[0];
				// Each entry is read by position: the three lines after the temperature are taken
				// as free energy, entropy and heat capacity whatever their keys. All four lines
				// are then removed by RemoveRange together with the RemoveAt below.
				if (line.StartsWith("- temperature:"))
				{
					double temperature = Double.Parse(line.Split(':')[1].Trim(), CultureInfo.InvariantCulture);
					double helmholtzFreeEnergy = kjmol * Double.Parse(lines[1].Split(':')[1].Trim(), CultureInfo.InvariantCulture);
					double entropy = jko * Double.Parse(lines[2].Split(':')[1].Trim(), CultureInfo.InvariantCulture);
					double heatCapacity = jko * Double.Parse(lines[3].Split(':')[1].Trim(), CultureInfo.InvariantCulture);
					entries.Add(new ThermalPropertiesEntry(temperature, helmholtzFreeEnergy, entropy, heatCapacity));
					lines.RemoveRange(0, 3);
				}

				lines.RemoveAt(0);
			}

			return new HarmonicModelThermalProperties(
				atomsPerPrimitiveCell,
				zeroPointEnergy,
				highTemperatureEntropy, entries);
		}

		public static void WriteThermalProperties(HarmonicModelThermalProperties thermalProperties, FileInfo file)
		{
			const double kjmol = 0.0103641; // kJ/mol to eV.
			const double jko = 0.001 * kjmol;

			// Writes the layout that ReadThermalProperties parses, dividing by the same constants
			// to turn eV values back into kJ/mol and J/K/mol.
			using (StreamWriter sw = new StreamWriter(file.FullName))
			{
				sw.WriteLine("# Thermal properties / unit cell (natom)");
				sw.WriteLine();
				sw.WriteLine("unit:");
				sw.WriteLine("  temperature:   K");
				sw.WriteLine("  free_energy:   kJ/mol");
				sw.WriteLine("  entropy:       J/K/mol");
				sw.WriteLine("  heat_capacity: J/K/mol");
				sw.WriteLine();
				sw.WriteLine("natom: {0}", thermalProperties.AtomsPerPrimitiveCell);
				sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "zero_point_energy: {0:f7}", thermalProperties.ZeroPointEnergy / kjmol));
				sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "high_T_entropy: {0:f7}", thermalProperties.HighTemperatureEntropy / jko));
				sw.WriteLine();
				sw.WriteLine("thermal_properties:");
				foreach (ThermalPropertiesEntry e in thermalProperties.Entries)
				{
					// Each entry writes four lines in the order the reader expects by position,
					// followed by a blank line.
					sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "- temperature: {0:f7}", e.Temperature));
					sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "  free_energy: {0:f7}", e.FreeEnergy / kjmol));
					sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "  entropy: {0:f7}", e.Entropy / jko));
					sw.WriteLine(String.Format(CultureInfo.InvariantCulture, "  heat_capacity: {0:f7}", e.HeatCapacity / jko));
					sw.WriteLine();
				}

				sw.Close();
			}
		}

		public ReadOnlyList<QuasiHarmonicModelVolumeEntry> VolumeEntries { get; private set; }

		public PhonopyThermalExpansion ThermalExpansion
		{
			get
			{
				// The first access runs phonopy-qha, so it needs the executable to be findable and
				// may throw.
				if (this.thermalExpansion == null)
					Generate();
				return this.thermalExpansion;
			}
		}

		private PhonopyThermalExpansion thermalExpansion = null;
	}
}
