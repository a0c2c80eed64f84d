/*
 * Drives the external phonopy program to turn a VASP linear response result into either a phonon
 * density of states or a phonon dispersion. Each public entry point creates a temporary directory
 * and writes three files there: a phonopy configuration file, a FORCE_CONSTANTS file, and the
 * primitive cell as POSCAR-unitcell. It then runs phonopy in that directory and parses its output
 * file before the directory is disposed. Both configuration writers share WriteBaseConfiguration,
 * which takes the supercell matrix and the masses from the same primitive structure that is
 * written as the unit cell, so site order and masses line up. A nonzero phonopy exit code becomes
 * an exception carrying phonopy's standard error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Phonons;
using Atomic.Structures;
using Atomic.Vasp;
using Atomic.Vasp.LinearResponse;

namespace Atomic.Interfaces.Phonopy
{
    /// <summary>
    /// Class defining functions related to phonopy phonons.
    /// </summary>
    public static class PhonopyPhonon
    {
        /// <summary>
        /// Creates a phonon state density, given a vasp linear response result.
        /// </summary>
        /// <param name="result">Vasp linear response result.</param>
        /// <returns>Phonon state density.</returns>
        public static PhononStateDensity CreateStateDensity(VaspLinearResponseResult result)
        {
            // Uses a 51 × 51 × 51 mesh when none is given.
            return CreateStateDensity(result, 51);
        }
        /// <summary>
        /// Creates a phonon state density, given a vasp linear response result.
        /// </summary>
        /// <param name="result">Vasp linear response result.</param>
        /// <param name="mesh">Brillouin zone integration mesh size.</param>
        /// <returns>Phonon state density.</returns>
        public static PhononStateDensity CreateStateDensity(VaspLinearResponseResult result, int mesh)
        {
            VaspStructure structure = result.FinalStructure;

            // Every file phonopy reads or writes lives in this temporary directory, so all parsing
            // must finish inside the using block.
            using (TempDirectory directory = new TempDirectory())
            {
                PhonopyPhonon.WriteStateDensityConfiguration(result.FinalStructure, mesh, directory.Directory);
                PhonopyPhonon.WriteForceConstants(result, directory.Directory);

                // This is the -c cell of the phonopy call below; DIM in pdos.conf relates it to
                // the final structure whose force constants are written.
                VaspPoscar.Write(structure.PrimitiveStructure, directory.Directory.AddFile("POSCAR-unitcell"));

                Process process = new Process();
                process.StartInfo.FileName = "phonopy";
                process.StartInfo.Arguments = string.Format("--dos -c POSCAR-unitcell pdos.conf");
                process.StartInfo.WorkingDirectory = directory.Directory.FullName;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;

                process.Start();
                // Standard output is drained asynchronously and ignored while standard error is
                // read to the end, so neither pipe can fill and stall phonopy; WaitForExit then
                // makes ExitCode valid.
                process.BeginOutputReadLine();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    throw new Exception(string.Format("Failed running phonopy. Error message: {0}", error.Trim()));
                }

                // Reads total_dos.dat, the file the --dos run leaves in the working directory.
                return ParseStateDensity(directory.Directory);
            }
        }
        /// <summary>
        /// Creates a phonon dispersion given a vasp linear response result and some points in reciprocal space.
        /// </summary>
        /// <param name="result">Vasp linear response result.</param>
        /// <param name="points">Reciprocal space points.</param>
        /// <returns>Phonon dispersion.</returns>
        public static PhononDispersion CreateDispersion(VaspLinearResponseResult result, IEnumerable<SpaceVector> points)
        {
            // Copies the sequence into an array so the same points, in the same order, feed both
            // the BAND line and the symmetry points of the returned dispersion.
            return CreateDispersion(result, new List<SpaceVector>(points).ToArray());
        }
        /// <summary>
        /// Creates a phonon dispersion given a vasp linear response result and some points in reciprocal space.
        /// </summary>
        /// <param name="result">Vasp linear response result.</param>
        /// <param name="points">Reciprocal space points.</param>
        /// <returns>Phonon dispersion.</returns>
        private static PhononDispersion CreateDispersion(VaspLinearResponseResult result, SpaceVector[] points)
        {
            VaspStructure structure = result.FinalStructure;

            using (TempDirectory directory = new TempDirectory())
            {
                WriteDispersionConfiguration(structure, points, directory.Directory);
                WriteForceConstants(result, directory.Directory);

                VaspPoscar.Write(structure.PrimitiveStructure, directory.Directory.AddFile("POSCAR-unitcell"));

                Process process = new Process();
                process.StartInfo.FileName = "phonopy";
                // Without --dos the run uses band.conf, and ParseDispersion afterwards reads
                // band.yaml from the same directory.
                process.StartInfo.Arguments = string.Format("-c POSCAR-unitcell band.conf");
                process.StartInfo.WorkingDirectory = directory.Directory.FullName;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;

                process.Start();
                process.BeginOutputReadLine();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    throw new Exception(string.Format("Failed running phonopy. Error message: {0}", error.Trim()));
                }

                return ParseDispersion(result, directory.Directory, points);
            }
        }

        private static void WriteStateDensityConfiguration(VaspStructure structure, int mesh, DirectoryInfo directory)
        {
            using (StreamWriter writer = new StreamWriter(directory.AddFile("pdos.conf").FullName))
            {
                PhonopyPhonon.WriteBaseConfiguration(structure, writer);
                // Uses a Gamma-centred mesh with the same count along each axis; for example, mesh
                // 51 gives "MP = 51 51 51".
                writer.WriteLine("MP = {0} {0} {0}", mesh);
                writer.WriteLine("GAMMA_CENTER = .TRUE.");
            }
        }
        private static void WriteDispersionConfiguration(VaspStructure structure, SpaceVector[] points, DirectoryInfo directory)
        {
            using (StreamWriter writer = new StreamWriter(directory.AddFile("band.conf").FullName))
            {
                PhonopyPhonon.WriteBaseConfiguration(structure, writer);
                writer.Write("BAND = ");
                // Points are written on one line with invariant culture and separated by two
                // spaces; for example, two points give "BAND = 0 0 0  0.5 0 0".
                for (int index = 0; index < points.Length; index++)
                {
                    if (index > 0)
                    {
                        writer.Write("  ");
                    }
                    writer.Write(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", points[index].X, points[index].Y, points[index].Z));
                }
                writer.WriteLine();
                // Each band segment between consecutive points is sampled with 101 points.
                writer.WriteLine("BAND_POINTS = 101");
            }
        }
        private static void WriteBaseConfiguration(VaspStructure structure, StreamWriter writer)
        {
            // Expresses the final structure's lattice in coordinates of its primitive lattice,
            // which gives the supercell matrix written as DIM.
            SpaceMatrix map = structure.PrimitiveStructure.Lattice.InversePhysicalMap * structure.Lattice.PhysicalMap;

            writer.Write("DIM =");
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    writer.Write(" ");
                }
                for (int j = 0; j < 3; j++)
                {
                    double d = map[i, j];
                    // Each entry must lie within 1e-4 of an integer; otherwise the final lattice
                    // is not an integer multiple of the primitive one and no DIM can describe it.
                    if (Math.Abs(d - Math.Round(d)) > 0.0001)
                    {
                        throw new Exception("Invalid scaling of primitive lattice; numbers must be integers.");
                    }
                    // The nine integers are written row by row; a structure twice its primitive
                    // cell along each axis gives "DIM = 2 0 0  0 2 0  0 0 2".
                    writer.Write(" {0}", (int)Math.Round(d));
                }
            }
            writer.WriteLine();

            writer.Write("MASS =");
            // One mass per primitive site, in the same order as the sites written to
            // POSCAR-unitcell.
            foreach (Site site in structure.PrimitiveStructure.Sites)
            {
                writer.Write(string.Format(CultureInfo.InvariantCulture, " {0}", site.Atom.Mass));
            }
            writer.WriteLine();

            // Tells phonopy to read the FORCE_CONSTANTS file written by WriteForceConstants.
            writer.WriteLine("FORCE_CONSTANTS = READ");
        }
        private static void WriteForceConstants(VaspLinearResponseResult result, DirectoryInfo directory)
        {
            using (StreamWriter writer = new StreamWriter(directory.AddFile("FORCE_CONSTANTS").FullName))
            {
                // n is the count of atoms the force constants span, and the file holds n × n
                // blocks.
                int n = result.ForceConstants.Count;

                writer.WriteLine("{0}", n);
                for (int index1 = 0; index1 < n; index1++)
                {
                    for (int index2 = 0; index2 < n; index2++)
                    {
                        // Each block is a header of 1-based atom indices followed by three rows of
                        // three values; for n = 2 the headers run 1 1, 1 2, 2 1, 2 2.
                        writer.WriteLine("{0} {1}", index1 + 1, index2 + 1);
                        for (int alpha = 0; alpha < 3; alpha++)
                        {
                            for (int beta = 0; beta < 3; beta++)
                            {
                                // Invariant culture keeps a period as the decimal separator
                                // regardless of locale.
                                writer.Write(string.Format(CultureInfo.InvariantCulture, " {0}", result.ForceConstants[index1, index2][alpha, beta]));
                            }
                            writer.WriteLine();
                        }
                    }
                }
            }
        }

        private static PhononStateDensity ParseStateDensity(DirectoryInfo directory)
        {
            List<PhononStateDensityPoint> points = new List<PhononStateDensityPoint>();
            using (StreamReader reader = new StreamReader(directory.AddFile("total_dos.dat").FullName))
            {
                // skip first line
                reader.ReadLine();

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    //some trimming of white space
                    line = line.Trim();
                    // Collapses runs of spaces so that Split(' ') yields the columns; for example,
                    // "1.0    0.5" becomes "1.0 0.5".
                    while (line.Contains("  "))
                    {
                        line = line.Replace("  ", " ");
                    }

                    double frequency = double.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture);
                    double value = double.Parse(line.Split(' ')[1], CultureInfo.InvariantCulture);

                    // Leading rows with zero density are dropped until the first nonzero value;
                    // after that, zeros are kept, so values 0, 0, 0.2, 0 keep the last two.
                    if (value != 0.0 || points.Count > 0)
                    {
                        points.Add(new PhononStateDensityPoint(frequency, value));
                    }
                }
            }

            return new PhononStateDensity(points);
        }

        private static PhononDispersion ParseDispersion(VaspLinearResponseResult result, DirectoryInfo directory, SpaceVector[] symmetryPoints)
        {
            // There are three branches per primitive site, and each q-point in band.yaml must
            // supply exactly this many frequencies before its points are stored.
            int bandNumber = 3 * result.FinalStructure.PrimitiveStructure.Sites.Count;
            List<List<PhononDispersionPoint>> points = new List<List<PhononDispersionPoint>>();
            for (int index = 0; index < bandNumber; index++)
            {
                points.Add(new List<PhononDispersionPoint>());
            }

            using (StreamReader reader = new StreamReader(directory.AddFile("band.yaml").FullName))
            {
                // Holds the state of the q-point being read, which is reset after each complete
                // set of frequencies.
                SpaceVector qPosition = null;
                double distance = double.NaN;
                List<double> frequencies = new List<double>();

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains("q-position:"))
                    {
                        // Parses the text between the square brackets of the q-position line.
                        qPosition = AtomicEnvironment.ParseSpaceVector(line.Substring(line.IndexOf("[") + 1, line.IndexOf("]") - line.IndexOf("[") - 1));
                    }
                    if (line.Contains("distance:"))
                    {
                        distance = double.Parse(line.Substring(line.IndexOf(":") + 1).Trim(), CultureInfo.InvariantCulture);
                    }
                    if (line.Contains("frequency:"))
                    {
                        // A frequency line that arrives before any q-position line is rejected.
                        if (qPosition == null)
                        {
                            throw new Exception("Unexcepted number of frequencies.");
                        }

                        frequencies.Add(double.Parse(line.Substring(line.IndexOf(":") + 1).Trim(), CultureInfo.InvariantCulture));
                    }

                    // Once a full set arrives, the frequency at position index goes to branch
                    // index, so branch membership follows the order in which frequencies are
                    // listed at each q-point.
                    if (frequencies.Count == bandNumber)
                    {
                        for (int index = 0; index < bandNumber; index++)
                        {
                            // The q-position is kept as a Position on the primitive lattice,
                            // together with its distance along the path.
                            points[index].Add(new PhononDispersionPoint(new Position(result.FinalStructure.PrimitiveStructure.Lattice, qPosition), distance, frequencies[index]));
                        }

                        qPosition = null;
                        distance = double.NaN;
                        frequencies.Clear();
                    }
                }
            }

            List<PhononDispersionBranch> branches = new List<PhononDispersionBranch>();
            for (int index = 0; index < bandNumber; index++)
            {
                branches.Add(new PhononDispersionBranch(points[index]));
            }
            // The symmetry points are passed through unchanged.
            return new PhononDispersion(branches, symmetryPoints);
        }
    }
}
