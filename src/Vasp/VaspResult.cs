/*
 * Builds one result object from a finished VASP run directory by reading its output files in a
 * fixed order. OUTCAR is read first for the Fermi level and for any primitive lattice and cell
 * count it reports. Those values drive the primitive-cell search on the CONTCAR structure, which
 * falls back to the structures in vasprun.xml. Energy comes from vasprun.xml when that file is
 * present and from the last OSZICAR line otherwise; the magnetic moment always comes from OSZICAR.
 * Every file is opened through TryReadOutputFile, which also accepts .bz2 and .gz copies; CONTCAR,
 * OUTCAR, OSZICAR and CHG must be present, and the rest are optional.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Atomic.Thermodynamics.Electrons;

#endregion

namespace Atomic.Vasp
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class VaspResult
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VaspResult"/> class.
        /// </summary>
        /// <param name="directory"></param>
        public VaspResult(DirectoryInfo directory)
            : this(directory, ReadXml(directory))
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="xml"></param>
        internal VaspResult(DirectoryInfo directory, XmlDocument xml)
        {
            // ReadOutcar must run first: it yields the primitive lattice and cell count that
            // BuildStructure needs, and it sets FermiEnergy, which ReadElectronicStateDensity
            // later passes on.
            Lattice outcarPrimitiveLattice;
            int outcarPrimitiveCells;
            ReadOutcar(directory, out outcarPrimitiveLattice, out outcarPrimitiveCells);

            // FinalStructure must exist before the energy and magnetism readers run, because they
            // divide by its site count.
            BuildStructure(directory, xml, outcarPrimitiveLattice, outcarPrimitiveCells);

            ReadPoscar(directory);
            ReadVasprun(xml);
            // OSZICAR supplies the energy only when vasprun.xml was not found; otherwise the value
            // already set by ReadVasprun stays.
            ReadOszicar(directory, xml == null);
            ReadChargeDensity(directory);
            ReadElectronicStateDensity(directory);
        }

        #endregion

        #region View Structure

        /// <summary>
        /// With no vasprun.xml the energy is left for ReadOszicar to fill.
        /// </summary>
        private void ReadVasprun(XmlDocument xml)
        {
            if (xml == null)
                return;

            // The following can be used to read a static or relaxation calculation.
            Parse(xml["modeling"]);
        }

        /// <summary>
        /// Sets FinalStructure from CONTCAR and attaches a primitive structure when one can be
        /// found. The CONTCAR structure is tried first. If that fails and vasprun.xml is available,
        /// the final and then the initial positions from it are tried, and the first one that
        /// reduces also becomes the full structure. If every attempt fails, FinalStructure keeps
        /// the CONTCAR cell with a null PrimitiveStructure.
        /// </summary>
        private void BuildStructure(DirectoryInfo directory, XmlDocument xml, Lattice outcarPrimitiveLattice, int outcarPrimitiveCells)
        {
            // The following produces a structure that is represented in the lattice frame, not the physical information frame.
            Structure fullStructure;
            using (TextReader file = ReadOutputFile(directory.AddFile("CONTCAR")))
                fullStructure = VaspPoscar.Read(file);

            // Determine the primitive structure.
            Structure primitiveStructure = BuildPrimitiveStructure(fullStructure, outcarPrimitiveLattice, outcarPrimitiveCells);
            // The XML fallback runs only when the CONTCAR attempt gave no primitive structure.
            if ((primitiveStructure == null) && (xml != null))
            {
                // Final positions are preferred, and the loop stops at the first success.
                foreach (string tag in new string[] { "finalpos", "initialpos" })
                {
                    // The following produces a structure that is represented in the physical information frame.
                    Structure xmlStructure = ParseStructure(xml["modeling"].FindNode("structure", tag), xml["modeling"]["atominfo"]);
                    primitiveStructure = BuildPrimitiveStructure(xmlStructure, outcarPrimitiveLattice, outcarPrimitiveCells);
                    if ((primitiveStructure != null))
                    {
                        // The XML structure replaces the CONTCAR one so that the full cell and its
                        // primitive reduction come from the same positions and frame.
                        fullStructure = xmlStructure;
                        break;
                    }
                }
            }

            FinalStructure = new VaspStructure(fullStructure.Basis, fullStructure.Lattice, fullStructure.Sites, primitiveStructure);
        }

        /// <summary>
        /// Reduces a structure to its primitive cell by dropping every site that repeats an earlier
        /// site of the same atom under a translation of primitiveLattice. It returns null when no
        /// lattice or cell count is known. It also returns null when the number of kept sites times
        /// primitiveCells differs from the total. For example, 8 sites with primitiveCells = 4 must
        /// leave exactly 2 unique sites.
        /// </summary>
        private Structure BuildPrimitiveStructure(Structure structure, Lattice primitiveLattice, int primitiveCells)
        {
            // The following does not follow if the POSCAR values do not exactly match POTCAR.  For example, ISIF=4 induced a mismatch.
            if (primitiveCells == 1)
                primitiveLattice = structure.Lattice;

            // A cell count of zero means OUTCAR reported nothing, so no reduction is tried; with a
            // count of 1 the structure's own lattice was substituted above.
            if (primitiveCells > 0 && primitiveLattice != null)
            {
                // Physical distance below which two positions count as the same once whole lattice
                // translations are removed.
                const double tolerance = 1.0E-4;
                List<Site> sites = new List<Site>();
                foreach (Site site in structure.Sites)
                {
                    Atom atom1 = site.Atom;
                    SpaceVector offset1 = site.Position.PhysicalCoordinates;

                    // Find if any previous site is symmetrically equivalent.
                    bool match = false;
                    // Each site is compared only against sites already kept, so the first site of
                    // each equivalent set survives, and the order of structure.Sites decides which
                    // one that is.
                    foreach (Site site2 in sites)
                    {
                        Atom atom2 = site2.Atom;
                        SpaceVector offset2 = site2.Position.PhysicalCoordinates;

                        // Only sites of the same atom can be merged.
                        if (atom1 != atom2)
                            continue;

                        // Find proper lattice translations to match offset2 with offset1.
                        SpaceVector diff = primitiveLattice.Decompose(new Position(offset1 - offset2)).Coordinates;
                        // The difference is expressed in primitive-lattice coordinates, each
                        // component has its nearest integer removed, and the remainder is mapped
                        // back to a physical length. For example, (1.00002, -0.99999, 2.0) leaves
                        // (0.00002, 0.00001, 0) before mapping, which is a match if its physical
                        // norm is under the tolerance.
                        if (SpaceVector.Norm(primitiveLattice.PhysicalMap * new SpaceVector(diff[0] - Math.Round(diff[0]), diff[1] - Math.Round(diff[1]), diff[2] - Math.Round(diff[2]))) < tolerance)
                        {
                            match = true;
                            break;
                        }
                    }

                    // Keep this site.
                    if (!match)
                        sites.Add(site);
                }

                // Number of unique sites must equal the provided number of primitive cells.
                if (sites.Count * primitiveCells == structure.Sites.Count)
                    return new Structure(primitiveLattice, sites);
            }

            // Also reached when the counts disagree, which happens when the OUTCAR lattice does
            // not fit these positions.
            return null;
        }

        /// <summary>
        /// POSCAR is optional; without it InitialStructure stays null.
        /// </summary>
        private void ReadPoscar(DirectoryInfo directory)
        {
            using (TextReader file = TryReadOutputFile(directory.AddFile("POSCAR")))
            {
                if (file == null)
                    return;

                InitialStructure = VaspPoscar.Read(file);
            }
        }

        #endregion

        #region Energy and Magnetism

        /// <summary>
        /// Reads the last line of OSZICAR. The magnetic moment is the first token after "mag=", or
        /// 0 when that line has none. When asked for, the energy is the first token after "E0=".
        /// Both per-atom values divide by the full FinalStructure site count, not the primitive
        /// one.
        /// </summary>
        private void ReadOszicar(DirectoryInfo directory, bool readEnergy)
        {
            // Interpret last line of OSZICAR.

            string lastLine = null;
            using (TextReader file = ReadOutputFile(directory.AddFile("OSZICAR")))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                    lastLine = line;
            }

            // Reads magnetization.
            if (lastLine.Contains("mag="))
            {
                // Example: a last line ending in "mag=     2.0001" is cut after the marker and
                // trimmed to "2.0001"; with 2 sites, MagneticMomentPerAtom is then 1.00005.
                MagneticMoment = double.Parse(lastLine.Substring(lastLine.IndexOf("mag=") + 4).TrimStart(' ').Split(' ')[0], CultureInfo.InvariantCulture);
                MagneticMomentPerAtom = MagneticMoment / this.FinalStructure.Sites.Count;
            }
            else
            {
                MagneticMoment = 0;
                MagneticMomentPerAtom = 0;
            }

            // Reads E0 (more readily available than e_fr_energy / e_0_energy from vasprun.xml).
            if (readEnergy)
            {
                // Parsed the same way as the moment, with the invariant culture so that a dot is
                // always the decimal separator.
                PotentialEnergy = double.Parse(lastLine.Substring(lastLine.IndexOf("E0=") + 3).TrimStart(' ').Split(' ')[0], CultureInfo.InvariantCulture);
                PotentialEnergyPerAtom = PotentialEnergy / this.FinalStructure.Sites.Count;
            }
        }

        /// <summary>
        /// Gets the potential energy.
        /// </summary>
        /// <value>The potential energy.</value>
        public double PotentialEnergy { get; private set; }

        /// <summary>
        /// Gets the potential energy per atom.
        /// </summary>
        /// <value>The potential energy per atom.</value>
        public double PotentialEnergyPerAtom { get; private set; }

        /// <summary>
        /// Gets the magnetic moment.
        /// </summary>
        /// <value>The magnetic moment.</value>
        public double MagneticMoment { get; private set; }

        /// <summary>
        /// Gets the magnetic moment per atom.
        /// </summary>
        /// <value>The magnetic moment per atom.</value>
        public double MagneticMomentPerAtom { get; private set; }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <value>The initial structure.</value>
        public Structure InitialStructure { get; private set; }

        /// <summary>
        /// Gets the final structure.
        /// </summary>
        /// <value>The final structure.</value>
        public VaspStructure FinalStructure { get; private set; }

        /// <summary>
        /// Gets the fermi energy.
        /// </summary>
        /// <value>The fermi energy.</value>
        public double FermiEnergy { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="outcarPrimitiveLattice"></param>
        /// <param name="outcarPrimitiveCells"></param>
        private void ReadOutcar(DirectoryInfo directory, out Lattice outcarPrimitiveLattice, out int outcarPrimitiveCells)
        {
            // These defaults mean there is no primitive information, and BuildPrimitiveStructure
            // treats a null lattice or zero cells as nothing to reduce.
            outcarPrimitiveLattice = null;
            outcarPrimitiveCells = 0;

            List<string> lines = new List<string>();
            // The whole file is buffered so the symmetry block can be scanned forward from its
            // header line.
            using (TextReader file = ReadOutputFile(directory.AddFile("OUTCAR")))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                    lines.Add(line);
            }

            // Later matches overwrite earlier ones, so the last E-fermi line and the last reported
            // symmetry values decide the results. For the sample E-fermi line, the text after the
            // first colon is trimmed and cut at the first space, which gives -0.2277.
            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
            {
                string line = lines[lineIndex];

                // E-fermi :  -0.2277   XC(G=0):  -8.6319  alpha+bet :  -2.3008
                if (line.Contains("E-fermi"))
                    FermiEnergy = double.Parse(line.Split(':')[1].Trim().Split(' ')[0], CultureInfo.InvariantCulture);

                // The following is only printed when very high symmetry restraints are set for VASP, such as ISIF=2 with no partial occupations.
                //Reading ... POSCAR ...
                //vflat = a1 x a2
                //
                //
                //
                //
                //   Analysis of symmetry for initial positions (statically)
                //   ================================================
                //   Routine SETGRP: Setting up the symmetry group for a
                //   grid based on the displacements used for the input
                //   structure.
                //   Subroutine PRICEL returns Market cell.
                //   Found  1 space group operations (whereof  1 operations were pure point operations)
                //   from the pure point group
                //   and found  0 operations due to lattice vectors.
                //   This gives a total of  1 space group operations in the cartesian frame
                //
                //   Analysis of symmetry for initial positions (statically)
                //   ========================================
                //   The static configuration of the atoms has the point symmetry 
                //   Routine SETGRP: Setting up the symmetry group for a
                //   grid based on the displacements used for the input
                //   structure.
                //   Subroutine IBZKPT returns following result:
                //   Automatic generation of k-mesh.
                //   Distance between k-points is  0.00828
                //   Found   8 space group operations (whereof   8 operations were pure point operations)
                //   from the pure point group
                //   and found   0 operations due to fractional translations and rotations
                //   and found  16 operations which reverse the magnetic moments
                //   and found  16 operations due to time inversion
                //   giving a total of  16 space group operations

                // The print logic for the following prints twice with ISIF=2, so long as that information is necessary (sometimes it's not).
                if (line.Contains("Analysis of symmetry for initial positions (statically)"))
                {
                    // Starts two lines past the header, skipping its underline, and scans until
                    // the next line starting with "===", which ends the block.
                    for (int i = lineIndex + 2; i < lines.Count; i++)
                    {
                        if (lines[i].StartsWith("==="))
                            break;

                        // vflat =        0.00000        4.21173        4.21173         -12.6351909725
                        // a1 =        0.00000        4.21173        4.21173    ( =       11.89757046)
                        // a2 =        4.21173        0.00000        4.21173    ( =       11.89757046)
                        // a3 =        4.21173        4.21173        0.00000    ( =       11.89757046)
                        if (lines[i].Contains("A1 ="))
                        {
                            // The matching line and the two lines after it hold the three vectors,
                            // and each vector is parsed from the text between that line's first
                            // pair of parentheses.
                            SpaceVector[] vectors = new SpaceVector[3];
                            for (int j = 0; j < 3; j++)
                            {
                                string temp = lines[i + j];
                                vectors[j] = AtomicEnvironment.ParseSpaceVector(temp.Substring(temp.IndexOf("(") + 1, temp.IndexOf(")") - temp.IndexOf("(") - 1));
                            }
                            outcarPrimitiveLattice = Lattice.Parse(vectors[0], vectors[1], vectors[2]);
                        }

                        // The leading integer of this line is the number of primitive cells making
                        // up the supercell.
                        if (lines[i].Contains("primitive cells build up your supercell"))
                            outcarPrimitiveCells = int.Parse(lines[i].Trim().Split(' ')[0]);

                        // Original cell was already a primitive cell.
                        if (lines[i].Contains("Original cell was already a primitive cell"))
                            outcarPrimitiveCells = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the charge density.
        /// </summary>
        /// <value>The charge density.</value>
        public ChargeDensity ChargeDensity { get; private set; }

        /// <summary>
        /// CHG is required, and its whole text goes to ChargeDensity.
        /// </summary>
        private void ReadChargeDensity(DirectoryInfo directory)
        {
            using (TextReader file = ReadOutputFile(directory.AddFile("CHG")))
            {
                string text = file.ReadToEnd();
                if (text != null)
                    ChargeDensity = new ChargeDensity(text);
            }
        }

        /// <summary>
        /// Gets the electronic state density.
        /// </summary>
        /// <value>The electronic state density.</value>
        public ElectronicStateDensity ElectronicStateDensity { get; private set; }

        // Experimental -- may need to replace the above.
        /// <summary>
        /// Gets the electronic state density NEW.
        /// </summary>
        /// <value>The electronic state density NEW.</value>
        public ElectronicStateDensityNEW ElectronicStateDensityNEW { get; private set; }

        /// <summary>
        /// Builds both density forms from the same DOSCAR, using the Fermi level read from OUTCAR.
        /// The existence and size check looks only at the plain DOSCAR, so a run with only a
        /// compressed copy leaves both properties null.
        /// </summary>
        private void ReadElectronicStateDensity(DirectoryInfo directory)
        {
            // When VASP is stopped abruptly (e.g. scancel), this file can exist but be empty.
            FileInfo vaspDosFile = directory.AddFile("DOSCAR");
            if (!vaspDosFile.Exists || vaspDosFile.Length == 0)
                return;

            ElectronicStateDensity = new ElectronicStateDensity(FermiEnergy, vaspDosFile);

            using (TextReader file = TryReadOutputFile(directory.AddFile("DOSCAR")))
            {
                if (file == null)
                    return;

                // The newer parser also needs the site count of the full final cell.
                ElectronicStateDensityNEW = ElectronicStateDensityNEW.Parse(FermiEnergy, FinalStructure.Sites.Count, file);
            }
        }

        #region Parsing XML

        /// <summary>
        /// Takes the e_wo_entrp entry under the last calculation element of the modeling root; the
        /// per-atom value uses the site count of the full cell.
        /// </summary>
        private void Parse(XmlNode modelingNode)
        {
            XmlNodeList calculationNodes = modelingNode.SelectNodes("calculation");
            PotentialEnergy = calculationNodes[calculationNodes.Count - 1]["energy"].FindNode("i", "e_wo_entrp").ToDouble();
            PotentialEnergyPerAtom = PotentialEnergy / this.FinalStructure.Sites.Count;
        }

        /// <summary>
        /// Builds a structure from a vasprun.xml structure element, taking the lattice from its
        /// basis. Atoms are assigned to the positions in order from the atomtypes set, where each
        /// row gives a count and then an element name. A row with count 2 for H and a row with
        /// count 1 for O expand to H, H, O, which are paired with the first three positions.
        /// Leftover atoms throw, and more positions than atoms fail at atoms[0].
        /// </summary>
        private Structure ParseStructure(XmlNode structureNode, XmlNode atomNode)
        {
            Lattice lattice = ParseLattice(structureNode["crystal"].FindNode("varray", "basis"));

            List<Atom> atoms = new List<Atom>();
            foreach (XmlNode setNode in atomNode.FindNode("array", "atomtypes")["set"])
            {
                int atomCount = int.Parse(setNode.ChildNodes[0].InnerText);
                Atom atom = Atom.Parse(setNode.ChildNodes[1].InnerText.Trim());
                for (int i = 0; i < atomCount; i++)
                    atoms.Add(atom);
            }

            List<Site> sites = new List<Site>();
            foreach (XmlNode node in structureNode.FindNode("varray", "positions"))
            {
                sites.Add(new Site(atoms[0], new Position(lattice, node.ToVector3())));
                atoms.RemoveAt(0);
            }

            if (atoms.Count != 0)
                throw new Exception();

            return new Structure(lattice, sites);
        }

        private Lattice ParseLattice(XmlNode basisNode)
        {
            return Lattice.Parse(basisNode.ChildNodes[0].ToVector3(), basisNode.ChildNodes[1].ToVector3(), basisNode.ChildNodes[2].ToVector3());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public static TextReader ReadOutputFile(FileInfo file)
        {
            // Uses the same lookup as TryReadOutputFile, but a file that is not found or cannot be
            // decompressed is an error.
            TextReader reader = TryReadOutputFile(file);
            if (reader == null)
                throw new FileNotFoundException();

            return reader;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public static TextReader TryReadOutputFile(FileInfo file)
        {
            // Looks for the file as given, then with .bz2, then with .gz, and returns a reader
            // over the first one found. Compressed files are expanded by the external bzcat or
            // zcat tool and held fully in memory as a string. A nonzero exit code gives null, as
            // does finding nothing. The caller owns the returned reader and must dispose it.
            if (file.Exists)
                return new StreamReader(file.FullName);

            // Treat compressed files.
            if (file.AddFileExtension(".bz2").Exists)
            {
                using Process process = new Process();
                process.StartInfo.FileName = "bzcat";
                process.StartInfo.Arguments = "\"" + file.AddFileExtension(".bz2").FullName + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                // Output is read to the end before WaitForExit, so a large file cannot stall the
                // tool on a full pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    return null;

                return new StringReader(output);
            }

            if (file.AddFileExtension(".gz").Exists)
            {
                using Process process = new Process();
                process.StartInfo.FileName = "zcat";
                process.StartInfo.Arguments = "\"" + file.AddFileExtension(".gz").FullName + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    return null;

                return new StringReader(output);
            }

            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static XmlDocument ReadXml(DirectoryInfo directory)
        {
            // Returns null when no vasprun.xml exists in any form; the constructor takes that as
            // the signal to read the energy from OSZICAR.
            using (TextReader reader = TryReadOutputFile(directory.AddFile("vasprun.xml")))
            {
                if (reader == null)
                    return null;

                XmlDocument xml = new XmlDocument();
                xml.Load(reader);
                return xml;
            }
        }

        #endregion
    }
}
