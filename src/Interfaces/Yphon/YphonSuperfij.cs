/*
 * Produces Yphon harmonic constants by running the vasp_fij script in bash on copies of a
 * directory's CONTCAR and OUTCAR, after first checking that awk is GNU Awk. The resulting
 * superfij.out is wrapped as raw data and can be written back under the same name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Atomic.Libraries;

namespace Atomic.Interfaces.Yphon
{
    /// <summary>
    /// Represents the harmonic constants output by Yphon.
    /// </summary>
    [Serializable]
    public class YphonSuperfij : RawDataFile
    {
        // private since private instantiations create these objects
        private YphonSuperfij(FileInfo file) : base(file) { } 
        /// <summary>
        /// Writes the output to a file in the given directory.
        /// </summary>
        /// <param name="directory">Directory to write the output to.</param>
        public void Write(DirectoryInfo directory) 
        {
            this.Write(directory.AddFile("superfij.out"));
        }
        /// <summary>
        /// Generates harmonic constants for a structure.
        /// </summary>
        /// <param name="directory">Directory containing obtained structures containing harmonic constants.</param>
        /// <returns>Yphon harmonic constants.</returns>
        public static YphonSuperfij Generate(DirectoryInfo directory) 
        {
            CheckAwkVersion();

            using (TempDirectory tempDirectory = new TempDirectory())
            {
                foreach (string file in new string[] { "CONTCAR", "OUTCAR" })
                {
                    // Only these two files are copied into the temporary directory; a missing
                    // source file makes CopyTo throw.
                    directory.AddFile(file).CopyTo(tempDirectory.Directory.AddFile(file).FullName);
                }

                using Process process = new Process();
                process.StartInfo.FileName = "bash";
                process.StartInfo.WorkingDirectory = tempDirectory.Directory.FullName;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Commands reach bash on standard input; the exported variable applies to vasp_fij
                // and its children, and "exit $?" makes bash's exit code that of vasp_fij.
                process.StandardInput.WriteLine("export _POSIX2_VERSION=199209");
                process.StandardInput.WriteLine("vasp_fij");
                process.StandardInput.WriteLine("exit $?");
                // Closing standard input signals that no more commands follow.
                process.StandardInput.Close();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    // Failure is reported as null rather than as an exception, so callers must
                    // check the result.
                    return null;
                }
                else
                {
                    return new YphonSuperfij(tempDirectory.Directory.AddFile("superfij.out"));
                }
            }
        }

        private static void CheckAwkVersion()
        {
            using Process process = new Process();
            process.StartInfo.FileName = "awk";
            process.StartInfo.Arguments = "-W version";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            process.Start();
            process.WaitForExit();

            // The output is read after exit; the version text must name GNU Awk and must not
            // mention mawk, and a nonzero exit also throws.
            string version = process.StandardOutput.ReadToEnd();

            if (process.ExitCode != 0 || version.Contains("mawk") || !version.Contains("GNU Awk"))
            {
                throw new Exception("GNU gawk must be used.");
            }
        }
    }
}
