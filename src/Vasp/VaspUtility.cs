/*
 * Sets up and runs a VASP calculation in a directory, then wraps its outcome. VaspProblem holds
 * the structure, the option list and the groups for convergence, parallelization, output and
 * potentials. Run picks or clears a working directory, or falls back to a temporary one.
 * RunDirectory then writes POSCAR, POTCAR and INCAR, starts VASP through bash and mpiexec,
 * optionally compresses the outputs, and builds a VaspResult from the XML that VaspResult.ReadXml
 * returns. Prepare and Finalize are virtual, so subclasses can add options or post-process the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

using Atomic.Libraries;
using Atomic.Structures;
using Atomic.Vasp.Options;

namespace Atomic.Vasp
{
    [Serializable]
    public class ChargeDensity
    {
        #region Construction

        internal ChargeDensity(string data)
        {
            Data = data;
        }

        #endregion

        public string Data { get; private set; }
    }

    [Serializable]
    public class VaspConvergence
    {
        #region Construction

        internal VaspConvergence() {}

        #endregion

        /// <summary>
        /// A null setting is left out of the INCAR; Prepare maps these to PREC (the enum member
        /// name in upper case), ENCUT, EDIFF, NSW and NELM.
        /// </summary>
        public VaspPrecision? Precision { get; set; }
        public double? PlaneWaveCutOff { get; set; }
        public double? Energy { get; set; }
        public int? MaxIonicSteps { get; set; }
        public int? MaxElectronicSteps { get; set; }
    }

    [Serializable]
    public class VaspException : Exception
    {
        #region Construction
        
        public VaspException(int exitCode) : base(String.Format("VASP execution failed. Exit code: {0}", exitCode))
        {
            ExitCode = exitCode;
        }

        /// <summary>
        /// Reads the exception back from a job's result file (see <see cref="GetObjectData"/>).
        /// </summary>
        protected VaspException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ExitCode = info.GetInt32("ExitCode");
        }

        #endregion
        
        public int ExitCode { get; private set; }

        /// <summary>
        /// ExitCode is stored under the same key that the serialization constructor reads, so the
        /// two must change together.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ExitCode", ExitCode);
        }
    }

    [Serializable]
    public class VaspOutput
    {
        #region Construction

        /// <summary>
        /// By default console output is shown, LCHARG and LWAVE are written as .FALSE., and
        /// existing outputs are not overwritten. Compression stays false, so the Bzip2 choice only
        /// matters once Compression is turned on.
        /// </summary>
        internal VaspOutput()
        {
            PrintConsole = true;
            CompressionAlgorithm = VaspOutputCompressionAlgorithm.Bzip2;
            OverwriteMode = VaspOutputOverwriteMode.None;
            WaveFunctions = false;
            ChargeDensity = false;
        }

        #endregion

        public bool PrintConsole { get; set; }
        public bool? ChargeDensity { get; set; }
        public bool? WaveFunctions { get; set; }
        public bool Compression { get; set; }
        public VaspOutputCompressionAlgorithm CompressionAlgorithm { get; set; }
        public VaspOutputOverwriteMode OverwriteMode { get; set; }
    }

    [Serializable]
    public class VaspParallelization
    {
        #region Construction

        internal VaspParallelization() {}

        #endregion

        /// <summary>
        /// These are written as NPAR and NCORE when set.
        /// </summary>
        public int? Bands { get; set; }
        public int? CoresPerOrbital { get; set; }
    }

    [Serializable]
    public class VaspPotentials
    {
        #region Construction

        /// <summary>
        /// Uses VASP_PP_PATH when set, otherwise local/vasp/pot_GGA under the home directory; the
        /// other constructor throws if that directory is missing, so creating a VaspProblem fails
        /// when neither exists.
        /// </summary>
        public VaspPotentials() : this(new DirectoryInfo(
            Environment.GetEnvironmentVariable("VASP_PP_PATH") ??
                Path.Combine(AtomicEnvironment.HomeDirectory.FullName, "local/vasp/pot_GGA")
                )) {}

        public VaspPotentials(DirectoryInfo potentialsDirectory)
        {
            if (!Directory.Exists(potentialsDirectory.FullName))
                throw new ArgumentException("Directory specified for pseudopotentials doesn't exist.");

            PotentialsDirectory = potentialsDirectory;
        }

        #endregion

        public DirectoryInfo PotentialsDirectory { get; private set; }

        /// <summary>
        /// Returns the whole text of &lt;directory&gt;/&lt;Symbol&gt;/POTCAR; a spin-polarized atom
        /// is first unwrapped to its base atom, so it reads the same file as its plain element.
        /// </summary>
        public string Read(Atom atom)
        {
            var spinPolarizedAtom = atom as SpinPolarizedAtom;
            if (spinPolarizedAtom != null) 
                atom = spinPolarizedAtom.BaseAtom;

            string result;
            using (var reader = new StreamReader(Path.Combine(PotentialsDirectory.FullName, atom.Symbol, "POTCAR")))
            {
                result = reader.ReadToEnd();
                reader.Close();
            }
            return result;
        }
    }

    [Serializable]
    public class VaspProblem
    {
        #region Construction

        /// <summary>
        /// RandomSeed defaults to 1, so RANDOM_SEED is written unless it is set to null; Structure
        /// must be assigned before Run, because Prepare and WriteStructure read it.
        /// </summary>
        public VaspProblem()
        {
            Options = new VaspOptionCollection();

            Convergence = new VaspConvergence();
            Parallelization = new VaspParallelization();
            Output = new VaspOutput();
            Potentials = new VaspPotentials();
            RandomSeed = 1;
        }

        #endregion

        public Structure Structure { get; set; }
        public VaspOptionCollection Options { get; private set; }
        public VaspConvergence Convergence { get; private set; }
        public VaspParallelization Parallelization { get; private set; }
        public VaspOutput Output { get; private set; }
        public VaspPotentials Potentials { get; set; }
        public bool? SpinPolarized { get; set; }
        public int? RandomSeed { get; set; }
        public DirectoryInfo WorkingDirectory { get; set; }

        /// <summary>
        /// With a working directory, known VASP files are checked in plain, .gz and .bz2 form.
        /// OverwriteMode.None throws on the first one found, Overwrite deletes it, and any other
        /// mode leaves it in place. Without a working directory, the run uses a TempDirectory that
        /// is disposed once RunDirectory returns.
        /// </summary>
        public VaspResult Run()
        {
            if (WorkingDirectory != null)
            {
                if (!WorkingDirectory.Exists)
                {
                    WorkingDirectory.Create();
                }
                else
                {
                    // Check target directory for existing output files
                    var filenames = new [] { "CHG", "CHGCAR", "CONTCAR", "DOSCAR", "DYNMAT", "EIGENVAL", "IBZKPT",
                        "INCAR", "KPOINTS", "OSZICAR", "OUTCAR", "PCDAT", "POSCAR", "POTCAR", "WAVECAR", "XDATCAR", "vasprun.xml" };
                    foreach (var baseFilename in filenames)
                    {
                        // The .gz and .bz2 names match what CompressOutput leaves behind after an
                        // earlier compressed run.
                        foreach (var extension in new [] { "", ".gz", ".bz2" })
                        {
                            var file = WorkingDirectory.AddFile(baseFilename).AddFileExtension(extension);
                            if (file.Exists)
                            {
                                if (Output.OverwriteMode == VaspOutputOverwriteMode.None)
                                    throw new Exception("VASP output folder not empty.");

                                if (Output.OverwriteMode == VaspOutputOverwriteMode.Overwrite)
                                    file.Delete();
                            }
                        }
                    }
                }
                
                return RunDirectory(WorkingDirectory);
            }
            else
            {
                using (var temp = new TempDirectory())
                    return RunDirectory(temp.Directory);
            }
        }

        private VaspResult RunDirectory(DirectoryInfo directory)
        {
            // Works on a copy, so the tags that Prepare adds don't build up in Options across
            // repeated runs.
            var options = new VaspOptionCollection(Options);

            // Order matters here. Prepare writes POSCAR and POTCAR and appends its tags after the
            // user's options. WriteIncar then writes all of them, and VASP only starts once every
            // input file is in place.
            Prepare(directory, options);

            // Write INCAR inputs to `INCAR'
            WriteIncar(directory, options);

            // Run `vasp'
            RunVasp(directory);

            return Finalize(directory, VaspResult.ReadXml(directory));
        }

        #region Overridables

        /// <summary>
        /// Override this to write extra input files or add tags; call the base first so the
        /// structure, POTCAR and standard settings are still produced.
        /// </summary>
        protected virtual void Prepare(DirectoryInfo directory, VaspOptionCollection options)
        {
            WriteStructure(directory, options);

            options.Add("SYSTEM", Structure.Formula);
            // The enum member name is written in upper case, so a member named Accurate becomes
            // PREC = ACCURATE.
            if (Convergence.Precision != null) options.Add("PREC", Convergence.Precision.ToString().ToUpper());
            if (Convergence.PlaneWaveCutOff != null) options.Add("ENCUT", Convergence.PlaneWaveCutOff.Value);
            if (Convergence.Energy != null) options.Add("EDIFF", Convergence.Energy.Value);
            if (Convergence.MaxIonicSteps != null) options.Add("NSW", Convergence.MaxIonicSteps.Value);
            if (Convergence.MaxElectronicSteps != null) options.Add("NELM", Convergence.MaxElectronicSteps.Value);
            if (Parallelization.Bands != null) options.Add("NPAR", Parallelization.Bands.Value);
            if (Parallelization.CoresPerOrbital != null) options.Add("NCORE", Parallelization.CoresPerOrbital.Value);
            if (Output.ChargeDensity != null) options.Add("LCHARG", Output.ChargeDensity.Value);
            if (Output.WaveFunctions != null) options.Add("LWAVE", Output.WaveFunctions.Value);
            if (RandomSeed != null) options.Add("RANDOM_SEED", RandomSeed.Value);
        }

        /// <summary>
        /// Receives the XML that VaspResult.ReadXml returns after VASP exits and after any
        /// compression; override it to return a derived result.
        /// </summary>
        protected virtual VaspResult Finalize(DirectoryInfo directory, XmlDocument xml)
        {
            return new VaspResult(directory, xml);
        }

        #endregion
        #region Helpers
    
        /// <summary>
        /// Every option writes its tags into one shared VaspIncar in collection order, and the file
        /// is written once at the end.
        /// </summary>
        private void WriteIncar(DirectoryInfo directory, VaspOptionCollection options)
        {
            var incar = new VaspIncar();
            foreach (var option in options)
                option.Write(incar, directory);
            incar.Write(directory);
        }

        /// <summary>
        /// Vacancies and placeholders are rejected before any file is written, so a bad structure
        /// leaves the directory untouched.
        /// </summary>
        private void WriteStructure(DirectoryInfo directory, VaspOptionCollection options)
        {
            // Check for unsupported atoms
            foreach (var site in Structure.Sites)
            {
                if (site.Atom is VacancyAtom || site.Atom is PlaceholderAtom)
                    throw new ArgumentException("Vacancies and placeholders aren't supported by VASP.");
            }

            // Write POSCAR
            IEnumerable<Site> sortedSites;
            // VaspPoscar hands back the sites in the order it wrote them, and both POTCAR and
            // MAGMOM follow that order, so potentials and moments line up with POSCAR.
            VaspPoscar.Write(Structure, new FileInfo(Path.Combine(directory.FullName, "POSCAR")), out sortedSites);

            // Write POTCAR
            WritePotcar(directory, sortedSites);

            // Configure spin polarization
            bool sp = SpinPolarized ?? false;
            var moments = new List<double>();
            foreach (var site in sortedSites)
            {
                var atom = site.Atom as SpinPolarizedAtom;
                if (atom != null)
                {
                    // An explicit SpinPolarized of false conflicts with any spin-polarized atom,
                    // while null lets the structure switch polarization on.
                    if (SpinPolarized != null && !SpinPolarized.Value)
                        throw new ArgumentException("Spin-polarized calculation is disabled but required by the structure.");
                    sp = true;
                    moments.Add(atom.MagneticMoment);
                }
                else
                {
                    moments.Add(0.0);
                }
            }

            if (sp)
            {
                // Compactify identical runs
                var compactified = new List<string>();
                // Merges runs of equal adjacent moments. For example, [2, 2, 0, 0, 0, -1] becomes
                // "2*2 3*0 -1", while [1, 0, 1] stays "1 0 1". The "r" format keeps each double
                // round-trippable.
                while (moments.Count > 0)
                {
                    // Count equal instances
                    var value = moments[0];
                    var count = 1;
                    while (count < moments.Count && moments[count] == value) count++;

                    // For single instance no multiplier is needed
                    if (count == 1) compactified.Add(value.ToString("r", CultureInfo.InvariantCulture));
                    else compactified.Add(String.Format(CultureInfo.InvariantCulture, "{0}*{1:r}", count, value));

                    // Remove this run
                    moments.RemoveRange(0, count);
                }

                options.Add("ISPIN", "2");
                options.Add("MAGMOM", String.Join(" ", compactified));
            }
            else if (SpinPolarized != null)
            {
                // Reached only when SpinPolarized is false, because true already forces sp above,
                // so this always writes ISPIN 1.
                options.Add("ISPIN", (SpinPolarized.Value) ? "2" : "1");
            }
        }

        private void WritePotcar(DirectoryInfo directory, IEnumerable<Site> sortedSites)
        {
            // Each distinct atom's potential is written once, in the order atoms first appear in
            // sortedSites, so the POTCAR blocks follow POSCAR's atom order.
            var used = new HashSet<Atom>();
            using (var writer = new StreamWriter(Path.Combine(directory.FullName, "POTCAR")))
            {
                foreach (var site in sortedSites)
                {
                    var atom = site.Atom;
                    if (!used.Contains(atom))
                    {
                        writer.Write(Potentials.Read(atom));
                        used.Add(atom);
                    }
                }
                writer.Close();
            }
        }

        private void RunVasp(DirectoryInfo directory)
        {
            using var process = new Process();
            // Bash reads the launch commands from its standard input rather than from a script
            // file.
            process.StartInfo.FileName = "bash";
            process.StartInfo.WorkingDirectory = directory.FullName;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            if (!Output.PrintConsole)
            {
                // When console output is off, both streams are redirected and read asynchronously
                // with no handler. The text is thrown away, but the pipes never fill up and stall
                // VASP.
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
            }

            // Run VASP in Bash script
            process.Start();
            if (!Output.PrintConsole)
            {
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            // Write commands to input of Bash script
            var vaspScript = Environment.GetEnvironmentVariable("VASP_SCRIPT") ?? "vasp";
            // Without a PBS node file, mpiexec starts one rank per local logical processor; under
            // PBS, the ranks follow the machine file. VASP_SCRIPT overrides the command, which
            // defaults to vasp.
            process.StandardInput.WriteLine("if [ -z \"$PBS_NODEFILE\" ]; then");
            process.StandardInput.WriteLine("mpiexec -np {0} {1}", Environment.ProcessorCount, vaspScript);
            process.StandardInput.WriteLine("else");
            process.StandardInput.WriteLine("mpiexec --machinefile $PBS_NODEFILE {0}", vaspScript);
            process.StandardInput.WriteLine("fi");
            // exit $? passes mpiexec's status on as bash's exit code, so process.ExitCode reflects
            // VASP's result; closing stdin ends the script.
            process.StandardInput.WriteLine("exit $?");
            process.StandardInput.Close();

            // Wait for VASP to finish
            process.WaitForExit();

            // Compress output
            if (Output.Compression)
                CompressOutput(directory);

            // Verify exit code
            if (process.ExitCode == VaspExitCode.ErrorOutOfMemory)
                throw new VaspOutOfMemoryException();
            // Any non-zero code other than the out-of-memory one checked just above ends here.
            // Compression has already run by this point, so a failed run's files are compressed
            // too.
            if (process.ExitCode != 0)
                throw new VaspException(process.ExitCode);
        }

        private void CompressOutput(DirectoryInfo directory)
        {
            // Select compression algorithm
            string algorithm;
            // Any other algorithm value skips compression entirely.
            switch (Output.CompressionAlgorithm)
            {
                case VaspOutputCompressionAlgorithm.Gzip: algorithm = "gzip"; break;
                case VaspOutputCompressionAlgorithm.Bzip2: algorithm = "bzip2"; break;
                default: return;
            }

            // Compress applicable files
            var filenames = new [] { "CHG", "CHGCAR", "DYNMAT", "EIGENVAL", "OUTCAR", "POTCAR", "WAVECAR", "XDATCAR", "vasprun.xml" };
            // Only these larger outputs are compressed; files such as POSCAR, INCAR, KPOINTS,
            // CONTCAR and OSZICAR stay plain, and empty files are skipped.
            foreach (var filename in filenames)
            {
                var file = directory.AddFile(filename);
                if (file.Exists && file.Length > 0)
                {
                    using var process = new Process();
                    try
                    {
                        // gzip and bzip2 replace the file with its .gz or .bz2 version, which Run
                        // checks for later. If the tool fails to start, the error is swallowed and
                        // the file stays uncompressed.
                        process.StartInfo.FileName = algorithm;
                        process.StartInfo.Arguments = filename;
                        process.StartInfo.WorkingDirectory = directory.FullName;
                        process.StartInfo.UseShellExecute = false;
                        process.Start();
                        process.WaitForExit();
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion
    }
}
