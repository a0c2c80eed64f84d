using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Atomic.Libraries;
using Atomic.Structures;
using Atomic.Vasp;

namespace Atomic.Interfaces.Phonopy
{
    /// <summary>
    /// Generates some displaced structures of a structure for use with an electronic structure code.
    /// </summary>
    [Serializable]
    public class PhonopyDisplacementGenerator
    {
        private PhonopyDisplacementGenerator(RawDataFile disp, Structure superStructure, IEnumerable<Structure> displacedStructures)
        {
            this.SuperStructure = superStructure;
            this.DisplacedStructures = new ReadOnlyList<Structure>(displacedStructures);
        }

        /// <summary>
        /// Generates some displaced structures of a structure for use with an electronic structure code.
        /// </summary>
        /// <param name="structure">Structure to create a superstructure of.</param>
        /// <param name="n1">Number of repetitions in the direction of the first structure lattice vector.</param>
        /// <param name="n2">Number of repetitions in the direction of the second structure lattice vector.</param>
        /// <param name="n3">Number of repetitions in the direction of the third structure lattice vector.</param>
        /// <returns>Phonopy displacement generator representing </returns>
        public static PhonopyDisplacementGenerator Generate(Structure structure, int n1, int n2, int n3)
        {
            return Generate(structure, n1, n2, n3, 0.01);
        }
        /// <summary>
        /// Generates some displaced structures of a structure for use with an electronic structure code.
        /// </summary>
        /// <param name="structure">Structure to create a superstructure of.</param>
        /// <param name="n1">Number of repetitions in the direction of the first structure lattice vector.</param>
        /// <param name="n2">Number of repetitions in the direction of the second structure lattice vector.</param>
        /// <param name="n3">Number of repetitions in the direction of the third structure lattice vector.</param>
        /// <param name="displacement">Displacement amplitude to use.</param>
        public static PhonopyDisplacementGenerator Generate(Structure structure, int n1, int n2, int n3, double displacement)
        {
            if (n1 < 1 || n2 < 1 || n3 < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            using (TempDirectory directory = new TempDirectory())
            {
                VaspPoscar.Write(structure, directory.Directory.AddFile("POSCAR"));

                Process process = new Process();
                process.StartInfo.FileName = "phonopy";
                process.StartInfo.Arguments = string.Format(CultureInfo.InvariantCulture, "-d --dim=\"{0} {1} {2}\" --amplitude={3:r}", n1, n2, n3, displacement);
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
                    throw new Exception(string.Format("Running fitfc failed: {0}", error));
                }

                List<Structure> displacedStructures = new List<Structure>();
                foreach (FileInfo file in directory.Directory.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal))
                {
                    if (file.Name.StartsWith("POSCAR-"))
                    {
                        displacedStructures.Add(VaspPoscar.Read(file));
                    }
                }

                return new PhonopyDisplacementGenerator(new RawDataFile(directory.Directory.AddFile("phonopy_disp.yaml")), VaspPoscar.Read(directory.Directory.AddFile("SPOSCAR")), displacedStructures);
            }
        }

        /// <summary>
        /// Superstructure.
        /// </summary>
        public Structure SuperStructure { get; private set; }
        /// <summary>
        /// A collection of displaced structures.
        /// </summary>
        public ReadOnlyList<Structure> DisplacedStructures { get; private set; }
    }
}
