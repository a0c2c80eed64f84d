/*
 * Writes each structure as a numbered POSCAR file in a temporary directory, then runs VESTA on all
 * files together and blocks until it exits, throwing if the exit code is nonzero.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System;
using Atomic.Libraries;
using Atomic.Structures;
using Atomic.Vasp;

namespace Atomic.Interfaces
{
	/// <summary>
	/// Interface for Vesta.
	/// </summary>
	public static class Vesta
	{
		/// <summary>
		/// Opens the given structures in Vesta.
		/// </summary>
		public static void ShowStructure(Structure structure)
		{
			ShowStructure(new[] { structure });
		}
		
		/// <summary>
		/// Opens the given structures in Vesta.
		/// </summary>
		public static void ShowStructure(IEnumerable<Structure> structures)
		{
			List<string> fileNames = new List<string>();
			
			using (TempDirectory tempDirectory = new TempDirectory())
			{
				// Write structures to temporary files
				int count = 1;
				foreach (var structure in structures)
				{
					// Files are named 1.vasp, 2.vasp and so on, in enumeration order.
					FileInfo file = new FileInfo(Path.Combine(tempDirectory.Directory.FullName, count + ".vasp"));
					VaspPoscar.Write(structure, file);
					fileNames.Add(file.FullName);
					count++;
				}
	
				// Start process
				using Process process = new Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.FileName = "VESTA";
				process.StartInfo.WorkingDirectory = tempDirectory.Directory.FullName;
				// Each path is quoted so paths containing spaces stay single arguments.
				process.StartInfo.Arguments = string.Join(" ", fileNames.Select(fileName => "\"" + fileName + "\""));
				process.Start();
				// Reading the redirected error stream asynchronously drains it, so VESTA cannot
				// stall on a full pipe.
				process.BeginErrorReadLine();
				// Waiting inside the using block keeps the temporary files present until VESTA has
				// exited.
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new Exception("Failed running VESTA. Make sure it's installed and added to PATH.");
			}
		}
	}
}
