/*
 * Holds the three raw files Yphon produces for a dispersion alongside the branches. It can write
 * these files out under fixed names, or plot them with gnuplot from a temporary directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting;
using Atomic.Structures;
using Atomic.Phonons;

namespace Atomic.Interfaces.Yphon
{
    /// <summary>
    /// Represents the phonon dispersion output by the Yphon code.
    /// </summary>
    [Serializable]
    public class YphonPhononDispersion : PhononDispersion
    {        
        /// <summary>
        /// These contents are written as vdis.out, vdis.plt and vline.dat by Write.
        /// </summary>
        RawDataFile dataFile;
        RawDataFile plotFile;
        RawDataFile vlineFile;

        public YphonPhononDispersion(IEnumerable<PhononDispersionBranch> bands, RawDataFile dataFile, RawDataFile plotFile, RawDataFile vlineFile) : base(bands)
        {
            this.dataFile = dataFile;
            this.plotFile = plotFile;
            this.vlineFile = vlineFile;
        }
        /// <summary>
        /// Uses gnuplot to plot the output from Yphon.
        /// </summary>
        public void YphonPlot()
        {
            using (TempDirectory directory = new TempDirectory())
            {
                // gnuplot is started in this directory with the relative name vdis.plt, so the
                // script and its data files must be written here first.
                this.Write(directory.Directory);

                Process process = new Process();
                process.StartInfo.FileName = "gnuplot";
                process.StartInfo.Arguments = "vdis.plt";
                process.StartInfo.WorkingDirectory = directory.Directory.FullName;

                process.Start();
                process.WaitForExit();

                // A nonzero gnuplot exit code raises an exception, and the temporary directory is
                // still disposed.
                if (process.ExitCode != 0)
                {
                    throw new Exception("Running gnuplot failed.");
                }
            }
        }
        /// <summary>
        /// Writes the output to files in the given directory.
        /// </summary>
        public void Write(DirectoryInfo directory)
        {
            this.dataFile.Write(directory.AddFile("vdis.out"));
            this.plotFile.Write(directory.AddFile("vdis.plt"));
            this.vlineFile.Write(directory.AddFile("vline.dat"));       
        }
    }
}
