/*
 * Models a crystal cell as an immutable value: a basis, a lattice and an ordered list of sites,
 * each an atom at a position. The constructor derives the reciprocal lattice, volume, formula and
 * space group once. Every editing method (Add, Remove, Transform, Repeat, Scale) builds and
 * returns a new Structure instead of changing this one. Formula strings expand into one atom per
 * unit, paired by index with a position list. Equality compares the lattice and the site sequence
 * with a lazily cached hash, and VacancyAtom marks an empty site.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;

using Atomic.Structures;
using Atomic.Interfaces;
using Atomic.Interfaces.Atat;
using Atomic.Structures.Symmetries;
using Atomic.Phonons;
using Atomic.Vasp;

#endregion

namespace Atomic.Structures
{
    [Serializable]
    [DebuggerDisplay("{Formula}")]
    public class Structure
    {
        #region Constructors

        public Structure(Lattice lattice, params Site[] sites) : this(lattice, (IEnumerable<Site>)sites) { }

        /// <summary>
        /// Passes the lattice as the basis too, so positions are expressed in the cell's own
        /// vectors; editing methods that call this overload drop any separate Basis.
        /// </summary>
        public Structure(Lattice lattice, IEnumerable<Site> sites) : this(lattice, lattice, sites) { }

        public Structure(Basis basis, Lattice lattice, params Site[] sites) : this(basis, lattice, (IEnumerable<Site>)sites) { }

        public Structure(Basis basis, Lattice lattice, IEnumerable<Site> sites)
        {
            // Any null argument throws before a property is set; an empty site list is allowed,
            // and the factory methods without atoms produce one.
            if (basis == null || lattice == null || sites == null) { throw new ArgumentNullException(); }
            Basis = basis;
            Lattice = lattice;
            // Derived values are computed once here and never refreshed, which holds because every
            // setter is private and editing methods build new instances.
            ReciprocalLattice = lattice.ReciprocalLattice;
            Volume = lattice.Volume;
            Sites = new ReadOnlyList<Site>(sites);
            // Must come after the Sites assignment because BuildFormula reads Sites; with no order
            // given, elements appear in order of first appearance.
            Formula = BuildFormula();
            // Runs last so the instance handed to SpaceGroup already has every other property set.
            SpaceGroup = new SpaceGroup(this);
        }

        /// <summary>
        /// Both sequences are copied into arrays and paired by index, with the lattice as the basis
        /// of every position; unequal lengths throw ArgumentException.
        /// </summary>
        public Structure(Lattice lattice, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions) : this(lattice, CreateCellAtoms(lattice, new List<Atom>(atoms).ToArray(), new List<SpaceVector>(positions).ToArray())) { }

        /// <summary>
        /// The formula supplies the atoms in order, so positions must match it one for one: "Fe2O3"
        /// expands to Fe, Fe, O, O, O and needs five positions in that order.
        /// </summary>
        public Structure(Lattice lattice, String formula, params SpaceVector[] positions) : this(lattice, ParseFormula(formula), positions) { }

        private static Atom[] ParseFormula(String formula)
        {
            var atoms = new List<Atom>();

            // Consumes the formula from the left, one element-and-count token per pass; an empty
            // string yields an empty array.
            while (formula.Length > 0)
            {

                // A token is a capital letter, any lowercase letters, then an optional count with
                // no leading zero; spaces, parentheses, a count of 0 or a leading digit fail the
                // anchored match and throw.
                var match = Regex.Match(formula, "^([A-Z][a-z]*)([1-9][0-9]*)?");

                if (!match.Success) { throw new ArgumentException("Unrecognized or invalid chemical formula."); }

                var symbol = match.Groups[1].Value;

                // A missing count means one, e.g. in "H2O" the first pass reads H twice and the
                // second reads O once; a count beyond Int32 range makes Int32.Parse throw
                // OverflowException.
                var count = !match.Groups[2].Success ? 1 : Int32.Parse(match.Groups[2].Value);

                for (int i = 0; i < count; i++) { atoms.Add(Atom.Parse(symbol)); }

                // Each match is at least one character long, so every pass shortens the string and
                // the loop ends.
                formula = formula.Substring(match.Length);
            }

            return atoms.ToArray();
        }

        private static Site[] CreateCellAtoms(Basis basis, Atom[] atoms, SpaceVector[] positions)
        {
            // The atom count sets the expected length, and each site pairs atoms[i] with
            // positions[i] expressed in the given basis.
            if (positions == null) { throw new ArgumentNullException(); }
            
            var count = atoms.Length;

            if (positions.Length != count) { throw new ArgumentException("Number of atoms and positions disagree."); }

            var sites = new Site[count];

            for (int i = 0; i < count; i++) { sites[i] = new Site(atoms[i], new Position(basis, positions[i])); }

            return sites;
        }

        #endregion

        #region Read/Write

        /// <summary>
        /// All reading and writing goes through AtatStructure, so the text format is ATAT's; the
        /// parameterless Write returns that text as a string.
        /// </summary>
        public static Structure Read(FileInfo file)
        {
            return AtatStructure.Read(file);
        }

        public static Structure Read(TextReader reader)
        {
            return AtatStructure.Read(reader);
        }

        public void Write(FileInfo file)
        {
            AtatStructure.Write(this, file);
        }

        public void Write(TextWriter writer)
        {
            AtatStructure.Write(this, writer);
        }

        public String Write()
        {
            return AtatStructure.Write(this);
        }

        #endregion

        #region Show

        /// <summary>
        /// Every overload funnels here, so a set of structures reaches Vesta.ShowStructure in a
        /// single call.
        /// </summary>
        public static void Show(IEnumerable<Structure> structures)
        {
            Vesta.ShowStructure(structures);
        }

        public static void Show(params Structure[] structures)
        {
            Show(structures.AsEnumerable());
        }

        public void Show()
        {
            Show(new Structure[] { this });
        }

        #endregion

        #region Add/Remove Atoms

        /// <summary>
        /// Returns a new structure with the site appended last; this instance is unchanged, and the
        /// result takes the lattice as its basis.
        /// </summary>
        public Structure Add(Site site)
        {
            var sites = new List<Site>(Sites);
            sites.Add(site);
            return new Structure(Lattice, sites);
        }

        public Structure Add(Atom atom, Position position)
        {
            return Add(new Site(atom, position));
        }

        /// <summary>
        /// Here and in the next overload, coordinates are read in the lattice vectors, not in
        /// Basis.
        /// </summary>
        public Structure Add(Atom atom, SpaceVector coordinates)
        {
            return Add(atom, new Position(Lattice, coordinates));
        }

        public Structure Add(Atom atom, Double x, Double y, Double z)
        {
            return Add(atom, new Position(Lattice, x, y, z));
        }

        /// <summary>
        /// Keeps the sites for which match is false, in their original order; a predicate that
        /// matches nothing returns the same sites in a new structure.
        /// </summary>
        public Structure Remove(Predicate<Site> match)
        {
            return new Structure(Lattice,
                new List<Site>(Sites).FindAll(site => !match(site)));
        }

        /// <summary>
        /// Drops sites for which site.Atom == atom, then replaces every remaining PlaceholderAtom
        /// by the result of its own Remove(atom); other atoms pass through unchanged.
        /// </summary>
        public Structure Remove(Atom atom)
        {
            return Remove(site => site.Atom == atom)
                .Transform(a => a is PlaceholderAtom ? ((PlaceholderAtom)a).Remove(atom) : a);
        }

        /// <summary>
        /// Vacancies are found by type, so any atom that is a VacancyAtom or derives from it is
        /// removed.
        /// </summary>
        public Structure RemoveVacancies()
        {
            return Remove(site => site.Atom is VacancyAtom);
        }

        /// <summary>
        /// The transform runs once per site and the result keeps site order, with the lattice as
        /// basis; the two overloads below rebuild each Site and keep the untouched half.
        /// </summary>
        public Structure Transform(Func<Site, Site> transform)
        {
            return new Structure(Lattice, new List<Site>(Sites).ConvertAll(site => transform(site)));
        }

        public Structure Transform(Func<Atom, Atom> transform)
        {
            return Transform(site => new Site(transform(site.Atom), site.Position));
        }

        public Structure Transform(Func<Position, Position> transform)
        {
            return Transform(site => new Site(site.Atom, transform(site.Position)));
        }

        #endregion

        #region Repeat

        public Structure Repeat(Int32 n1, Int32 n2, Int32 n3)
        {
            if (n1 < 1 || n2 < 1 || n3 < 1)
            {
                throw new ArgumentException("Can only repeat a cell by a positive integer multiple.");
            }

            // The lattice vectors are written in Basis coordinates so they can be scaled and added
            // to site coordinates in the same frame.
            var lA = Basis.Decompose(Lattice.A).Coordinates;
            var lB = Basis.Decompose(Lattice.B).Coordinates;
            var lC = Basis.Decompose(Lattice.C).Coordinates;

            // Each lattice vector is multiplied by its repeat count; e.g. Repeat(2, 1, 3) gives
            // vectors 2A, B and 3C and a cell with six times the volume.
            var lattice = Lattice.Parse(Basis, n1 * lA, n2 * lB, n3 * lC);

            var sites = new List<Site>();

            // Places one copy of every site per offset i*A + j*B + k*C, so N sites yield
            // n1*n2*n3*N sites, ordered by i, then j, then k, then the original site order.
            for (int i = 0; i < n1; i++)
            {
                for (int j = 0; j < n2; j++)
                {
                    for (int k = 0; k < n3; k++)
                    {
                        foreach (var site in Sites)
                        {
                            var coords = Basis.Decompose(site.Position).Coordinates;
                            sites.Add(new Site(site.Atom, new Position(Basis, coords + (i * lA) + (j * lB) + (k * lC))));
                        }
                    }
                }
            }

            // Unlike the editing methods, the result keeps this structure's Basis alongside the
            // enlarged lattice.
            return new Structure(Basis, lattice, sites);
        }

        #endregion

        #region Scale

        /// <summary><para>Scale the basis of the unit cell by a multiplicative factor.</para>
        /// <para>The positions of the atoms in the cell are preserved in fractional coordinates.</para></summary>
        /// <param name="scaling">Scaling factor.</param>
        /// <returns>The structure with the unit cell scaled.</returns>
        public Structure Scale(Double scaling)
        {
            // Lattice coordinates taken in the old basis are reused unchanged in the scaled basis,
            // so the lattice changes exactly as the basis does.
            var A = Basis.Decompose(Lattice.A).Coordinates;
            var B = Basis.Decompose(Lattice.B).Coordinates;
            var C = Basis.Decompose(Lattice.C).Coordinates;

            var basis = Basis.Scale(scaling);
            var lattice = Lattice.Parse(basis, A, B, C);

            var sites = new List<Site>();

            foreach (var site in Sites)
            {
                // Site coordinates are decomposed in the old basis and rebuilt in the new one,
                // which keeps them fixed relative to the lattice vectors.
                var coords = Basis.Decompose(site.Position).Coordinates;
                sites.Add(new Site(site.Atom, new Position(basis, coords)));
            }

            return new Structure(basis, lattice, sites);
        }

        /// <summary><para>Scale the volume of the unit cell by a multiplicative factor.</para>
        /// <para>The basis vectors are scaled by the cubic root of the given scaling.</para>
        /// <para>The positions of the atoms in the cell are preserved in fractional coordinates.</para></summary>
        /// <param name="scaling">Volume scaling factor.</param>
        /// <returns>The structure with the volume of the unit cell scaled.</returns>
        public Structure ScaleVolume(Double scaling)
        {
            // E.g. a volume factor of 8 becomes Scale(2); a negative factor makes Math.Pow return
            // NaN, which is then passed on as the scaling.
            return Scale(Math.Pow(scaling, 1d / 3d));
        }

        #endregion

        #region Transformations to other accessory structures (e.g. SpinPolatrized, etc.)

        public Structure SpinUnpolarize()
        {
            // Maps every atom through its own SpinUnpolarize and leaves positions alone; the
            // result uses the lattice as basis.
            return Transform(atom => atom.SpinUnpolarize());
        }

        #endregion

        #region Placeholder Filling

        /// <summary>
        /// <para>Enumerates the structures that resolve the placeholder atoms of this structure, using ATAT.</para>
        /// </summary>
        /// <returns>Enumeration of structures.</returns>
        public IEnumerable<Structure> FillPlaceholders()
        {
            return AtatStructureGenerator.Generate(this);
        }

        #endregion

        #region Build chemical formula

        /// <summary>
        /// <para>i.e. "A3B2".</para>
        /// </summary>
        /// <returns>The chemical formula of the cell.</returns>
        public String BuildFormula(params Atom[] order)
        {
            // Atoms given in order come first, in that order; atoms not listed follow in order of
            // first appearance among the sites.
            var unit = new List<Atom>(order);

            var composition = new Dictionary<Atom, Int32>();

            foreach (var site in Sites)
            {
                if (site == null) { continue; }

                var atom = site.Atom;

                // The list lookup and the dictionary both rely on Atom equality, so equal atoms on
                // different sites are counted together.
                if (!unit.Contains(atom)) { unit.Add(atom); }

                if (!composition.ContainsKey(atom))
                {
                    composition.Add(atom, 0);
                }

                composition[atom]++;
            }

            var formula = new StringBuilder();

            foreach (var atom in unit)
            {
                if (composition.ContainsKey(atom))
                {
                    var symbol = atom.Symbol;

                    // Placeholder and spin-polarized symbols are wrapped in parentheses before the
                    // count is appended.
                    if (atom is PlaceholderAtom || atom is SpinPolarizedAtom)
                    {
                        symbol = "(" + symbol + ")";
                    }

                    // A count of one is left implicit: sites Fe, O, O, Fe, O give "Fe2O3", or
                    // "O3Fe2" when O is passed in order.
                    if (composition[atom] > 1)
                    {
                        symbol += composition[atom];
                    }

                    formula.Append(symbol);

                    // Removing the entry after writing means an atom repeated in order is written
                    // only once; atoms in order that no site holds are skipped.
                    composition.Remove(atom);
                }
            }

            return formula.ToString();
        }

        #endregion

        #region Equality

        /// <summary>
        /// <para>Equality based on the lattice and the sites of the cell.</para>
        /// </summary>
        /// <param name="other">The comparison structure.</param>
        /// <returns>Whether the structures are identical.</returns>
        public virtual Boolean Equals(Structure other)
        {
            // A VaspStructure on the other side decides through its own Equals.
            if (ReferenceEquals(other, null)) { return false; }

            if (other is VaspStructure) { return other.Equals(this); }

            // Compares the lattice and the sites as an ordered array, together with both cached
            // hash fields, which may still be 0 when GetHashCode has not yet run.
            return EqualityHelper.Equals(this, other,
                new Object[] { Lattice, new List<Site>(Sites).ToArray() }, new Object[] { other.Lattice, new List<Site>(other.Sites).ToArray() },
                hashCode, other.hashCode);
        }

        public override Boolean Equals(Object other)
        {
            return Equals(other as Structure);
        }

        /// <summary>
        /// Two null references are equal, and null never equals a structure; otherwise the virtual
        /// Equals decides, so a VaspStructure on the left uses its override.
        /// </summary>
        public static Boolean operator ==(Structure structure1, Structure structure2)
        {
            if (ReferenceEquals(structure1, null))
            {
                if (ReferenceEquals(structure2, null)) { return true; }
                else { return false; }
            }

            return structure1.Equals(structure2);
        }

        public static Boolean operator !=(Structure structure1, Structure structure2)
        {
            return !(structure1 == structure2);
        }

        /// <summary>
        /// Zero means not yet computed; NonSerialized makes a deserialized copy start at 0 and
        /// recompute, and a hash that truly is 0 is recomputed on every call.
        /// </summary>
        [NonSerialized]
        private Int32 hashCode;

        public override Int32 GetHashCode()
        {
            if (hashCode == 0) { hashCode = EqualityHelper.HashCode(Lattice, new List<Site>(Sites).ToArray()); }
            return hashCode;
        }

        #endregion

        #region Common Structure Constructors

        /// <summary>
        /// Each lattice family has three factories: an empty cell, explicit atoms with positions,
        /// and a formula with positions, and all of them end in the lattice constructor.
        /// </summary>
        public static Structure CreateSimpleCubicStructure(Double a)
        {
            return CreateSimpleCubicStructure(a, new Atom[] { }, new SpaceVector[] { });
        }

        public static Structure CreateSimpleCubicStructure(Double a, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions)
        {
            return new Structure(new SimpleCubicLattice(a), atoms, positions);
        }

        public static Structure CreateSimpleCubicStructure(Double a, String formula, params SpaceVector[] positions)
        {
            return CreateSimpleCubicStructure(a, ParseFormula(formula), positions);
        }

        public static Structure CreateFaceCenteredCubicStructure(Double a)
        {
            return CreateFaceCenteredCubicStructure(a, new Atom[] { }, new SpaceVector[] { });
        }

        public static Structure CreateFaceCenteredCubicStructure(Double a, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions)
        {
            return new Structure(new FaceCenteredCubicLattice(a), atoms, positions);
        }

        public static Structure CreateFaceCenteredCubicStructure(Double a, String formula, params SpaceVector[] positions)
        {
            return CreateFaceCenteredCubicStructure(a, ParseFormula(formula), positions);
        }

        public static Structure CreateBodyCenteredCubicStructure(Double a)
        {
            return CreateBodyCenteredCubicStructure(a, new Atom[] { }, new SpaceVector[] { });
        }

        public static Structure CreateBodyCenteredCubicStructure(Double a, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions)
        {
            return new Structure(new BodyCenteredCubicLattice(a), atoms, positions);
        }

        public static Structure CreateBodyCenteredCubicStructure(Double a, String formula, params SpaceVector[] positions)
        {
            return CreateBodyCenteredCubicStructure(a, ParseFormula(formula), positions);
        }

        public static Structure CreateHexagonalStructure(Double a)
        {
            return CreateHexagonalStructure(a, new Atom[] { }, new SpaceVector[] { });
        }

        public static Structure CreateHexagonalStructure(Double a, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions)
        {
            // Without an explicit c, c is a times the fixed ratio written in the call; e.g. a = 3
            // gives c of about 4.899.
            return CreateHexagonalStructure(a, a * 1.632993161855452, atoms, positions);
        }

        public static Structure CreateHexagonalStructure(Double a, String formula, params SpaceVector[] positions)
        {
            return CreateHexagonalStructure(a, ParseFormula(formula), positions);
        }

        public static Structure CreateHexagonalStructure(Double a, Double c)
        {
            return CreateHexagonalStructure(a, c, new Atom[] { }, new SpaceVector[] { });
        }

        public static Structure CreateHexagonalStructure(Double a, Double c, IEnumerable<Atom> atoms, IEnumerable<SpaceVector> positions)
        {
            return new Structure(new HexagonalLattice(a, c), atoms, positions);
        }

        public static Structure CreateHexagonalStructure(Double a, Double c, String formula, params SpaceVector[] positions)
        {
            return CreateHexagonalStructure(a, c, ParseFormula(formula), positions);
        }

        #endregion

        #region Properties

        /// <summary>
        /// <para>With respect to some wider coordinate system.</para>
        /// <para>Can be a unit cell within an alloy supercell (i.e. in the basis vectors of the supercell).</para>
        /// </summary>
        public Basis Basis { get; private set; }

        /// <summary>
        /// <para>Basis vectors of the unit cell.</para>
        /// </summary>
        public Lattice Lattice { get; private set; }

        /// <summary>
        /// <para>Reciprocal basis vectors of the unit cell.</para>
        /// </summary>
        public Lattice ReciprocalLattice { get; private set; }

        /// <summary>
        /// <para>Volume of the unit cell.</para>
        /// </summary>
        public Double Volume { get; private set; }

        /// <summary>
        /// <para>Sites with atoms and respective positions.</para>
        /// </summary>
        public ReadOnlyList<Site> Sites { get; private set; }

        /// <summary>
        /// <para>Chemical formula i.e. H3PO4.</para>
        /// </summary>
        public String Formula { get; private set; }

        /// <summary>
        /// Built in the constructor from the finished instance and kept for its lifetime.
        /// </summary>
        public SpaceGroup SpaceGroup { get; private set; }

        #endregion
    }

    [Serializable]
    [DebuggerDisplay("{Symbol}")]
    public class VacancyAtom : Atom
    {
        #region Constructors

        public VacancyAtom() { }

        #endregion

        #region Equality

        /// <summary>
        /// Any two objects of exactly this runtime type are equal; a subclass instance is not,
        /// since GetType must match.
        /// </summary>
        public override Boolean Equals(Atom other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            else if (ReferenceEquals(this, other)) { return true; }
            else if (GetType() != other.GetType()) { return false; }

            return true;
        }

        public override Int32 GetHashCode()
        {
            // A constant hash agrees with the equality above, where every instance equals every
            // other.
            return 85752;
        }

        #endregion

        #region Properties

        public override String Symbol { get { return "Vac"; } }

        /// <summary>
        /// Vacancies have no atomic number, so code that reads Number must check for VacancyAtom
        /// first or catch NotSupportedException.
        /// </summary>
        public override Int32 Number { get { throw new NotSupportedException(); } }

        /// <summary>
        /// With zero mass, a vacancy adds nothing to a summed mass; ElectronConfiguration below
        /// returns null, so callers must handle null.
        /// </summary>
        public override Double Mass { get { return 0; } }

        public override String ElectronConfiguration { get { return null; } }
        
        #endregion
    }
}
