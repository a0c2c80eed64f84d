/*
 * Builds a superstructure of a given structure by running the external fitfc program in a
 * temporary directory and reading back the structure it writes. The single-distance Generate
 * writes the input as str.out, runs fitfc with the given distance, waits for it to finish, and
 * then has Scan search the output folders for a generated str.out. The array overload repeats this
 * once per distance, so each distance gets its own temporary directory and its own fitfc run.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Atomic.Libraries;
using Atomic.Structures;
using System.Collections.Generic;

namespace Atomic.Interfaces.Atat
{
	public static class AtatSuperStructureGenerator
	{
		public static Structure Generate(Structure structure, double distance)
		{
			// Zero and negative distances are rejected before anything is written or any process
			// is started.
			if (distance <= 0)
			{
				throw new ArgumentException("Minimum distance must be positive.");
			}

			Structure result;
			using (var directory = new TempDirectory())
			{
				// fitfc runs with this directory as its working directory, so the relative str.out
				// in its arguments refers to this file.
				structure.Write(directory.Directory.AddFile("str.out"));

				var process = new Process();
				process.StartInfo.FileName = "fitfc";
				process.StartInfo.Arguments =
					string.Format(CultureInfo.InvariantCulture, "-si=str.out -sr=str.out -er={0:r} -nrr -ns=1 -ms=0 -dr=0 -sig=17", distance);
				process.StartInfo.WorkingDirectory = directory.Directory.FullName;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.Start();
				// Standard output is drained asynchronously while standard error is read to the
				// end on this thread, so a full output pipe cannot stall the child while it waits.
				process.BeginOutputReadLine();
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();

				// On a nonzero exit code the collected error text is thrown, Scan is skipped, and
				// the using block still disposes the temporary directory.
				if (process.ExitCode != 0)
					throw new Exception(string.Format("Running fitfc failed: {0}", error));

				result = Scan(directory.Directory);
			}
			return result;
		}

		public static Structure[] Generate(Structure structure, double[] distances)
		{
			var result = new List<Structure>();
			foreach (var d in distances)
			{
				result.Add(Generate(structure, d));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Returns the first subdirectory whose name starts with p+ and ends with _0, inside the
		/// first vol_ directory that has one, in the order GetDirectories lists them; throws if no
		/// such folder exists.
		/// </summary>
		private static Structure Scan(DirectoryInfo directory)
		{
			foreach (var vol in directory.GetDirectories())
			{
				if (vol.Name.StartsWith("vol_"))
				{
					foreach (var p in vol.GetDirectories())
					{
						if (p.Name.StartsWith("p+") && p.Name.EndsWith("_0"))
						{
							var rawStructure = Structure.Read(p.AddFile("str.out"));
							return new Structure(rawStructure.Basis, rawStructure.Lattice, rawStructure.Sites);
						}
					}
				}
			}
			throw new Exception("Couldn't find generated superstructure.");
		}
	}
}
