/*
 * Computes symmetry data for a Structure through three spglib entry points: symmetry operations,
 * the international number and symbol, and a primitive cell. Each query flattens the lattice and
 * sites into the arrays spglib takes, calls the native function and rebuilds managed objects from
 * the filled buffers. Results are computed on first property access and cached in fields, and
 * Number and Symbol share one call. Structures without sites return before any native call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries;
using System.Collections;

namespace Atomic.Structures.Symmetries
{
	/// <summary>
	/// The wrapper around the spglib C library computing the space group properties
	/// of atomic structures.
	/// </summary>
	[Serializable]
	public class SpaceGroup
	{
		private Structure structure;
		private double precision;
		private ReadOnlyList<SpaceGroupSymmetryOperation> symmetryOperations;
		private string symbol;
		private int number;

		[DllImport("symspg")]
		private static extern int spg_get_symmetry(
			[Out] int[] rotations,
			[Out] double[] translations,
			int size,
			[In] double[] lattice,
			[In] double[] positions,
			[In] int[] types,
			int atoms,
			double precision);

		[DllImport("symspg")]
		private static extern int spg_get_international(
			[Out] sbyte[] symbol,
			[In] double[] lattice,
			[In] double[] positions,
			[In] int[] types,
			int atoms,
			double precision);

		[DllImport("symspg")]
		private static extern int spg_find_primitive(
			[Out] double[] lattice,
			[Out] double[] positions,
			[In] int[] types,
			int atoms,
			double precision);

		public SpaceGroup(Structure structure)
			: this(structure, 1e-5)
		{
		}

		public SpaceGroup(Structure structure, double precision)
		{
			this.structure = structure;
			this.precision = precision;
		}

		/// <summary>
		/// Row i holds the i-th Cartesian coordinate of A, B and C, so the lattice vectors form the
		/// columns of the row-major 3 by 3 matrix.
		/// </summary>
		private static double[] TransformLattice(Lattice lattice)
		{
			return new double[] { 
					lattice.A.PhysicalCoordinates[0], 
					lattice.B.PhysicalCoordinates[0], 
					lattice.C.PhysicalCoordinates[0], 
					lattice.A.PhysicalCoordinates[1], 
					lattice.B.PhysicalCoordinates[1], 
					lattice.C.PhysicalCoordinates[1], 
					lattice.A.PhysicalCoordinates[2], 
					lattice.B.PhysicalCoordinates[2], 
					lattice.C.PhysicalCoordinates[2] };
		}

		/// <summary>
		/// Overload for callers that don't need to map type numbers back to atoms.
		/// </summary>
		private static int TransformSites(Lattice lattice, IEnumerable<Site> sites, out double[] positions, out int[] types)
		{
			Dictionary<int, Atom> dummy;

			return TransformSites(lattice, sites, out positions, out types, out dummy);
		}

		/// <summary>
		/// Type numbers start at 1 in first-seen order: for sites Fe, O, Fe the types are 1, 2, 1,
		/// and reverseTypes maps 1 to Fe and 2 to O. Positions hold three coordinates per site, and
		/// the return value is the site count.
		/// </summary>
		private static int TransformSites(Lattice lattice, IEnumerable<Site> sites, out double[] positions, out int[] types, out Dictionary<int, Atom> reverseTypes)
		{
			List<double> coordinates = new List<double>();
			List<int> typeList = new List<int>();
			Dictionary<Atom, int> atomTypes = new Dictionary<Atom, int>();
			reverseTypes = new Dictionary<int, Atom>();

			int count = 0;

			foreach (Site site in sites)
			{
				// Coordinates relative to the lattice vectors are passed, not Cartesian ones.
				SpaceVector c = lattice.Decompose(site.Position).Coordinates;
				coordinates.Add(c[0]);
				coordinates.Add(c[1]);
				coordinates.Add(c[2]);

				if (!atomTypes.ContainsKey(site.Atom))
				{
					int i = atomTypes.Count + 1;
					atomTypes.Add(site.Atom, i);
					reverseTypes.Add(i, site.Atom);
				}

				typeList.Add(atomTypes[site.Atom]);

				count++;
			}

			positions = coordinates.ToArray();
			types = typeList.ToArray();

			return count;
		}

		private static IEnumerable<SpaceGroupSymmetryOperation> SpgGetSymmetry(Structure structure, double precision)
		{
			if (structure.Sites.Count == 0)
			{
				// There are no symmetry operations if the structure has no sites.
				return new SpaceGroupSymmetryOperation[0];
			}

			double[] lattice = TransformLattice(structure.Lattice);

			double[] positions;
			int[] types;
			int atoms = TransformSites(structure.Lattice, structure.Sites, out positions, out types);

			// The buffers have room for 480 operations: 4320 rotation entries and 1440 translation
			// entries.
			int maxSymOp = 48 * 10;
			int[] rotations = new int[3 * 3 * maxSymOp];
			double[] translations = new double[3 * maxSymOp];

			// The result is used as the number of filled operations.
			int symOps = spg_get_symmetry(rotations, translations, maxSymOp, lattice, positions, types, atoms, precision);

			List<SpaceGroupSymmetryOperation> ops = new List<SpaceGroupSymmetryOperation>();

			for (int i = 0; i < symOps; i++)
			{
				double[,] rotation = new double[3, 3];
				double[] translation = new double[3];

				for (int j = 0; j < 3; j++)
				{
					for (int k = 0; k < 3; k++)
					{
						// Operation i, row j, column k sits at (i*3+j)*3+k; for example i = 1, j =
						// 2, k = 0 reads index 15.
						rotation[j, k] = rotations[(i * 3 + j) * 3 + k];
					}

					translation[j] = translations[i * 3 + j];
				}

				ops.Add(new SpaceGroupSymmetryOperation(structure.Lattice, new SpaceMatrix(rotation), new SpaceVector(translation)));
			}

			return ops;
		}

		private static void SpgGetInternational(Structure structure, double precision, out int number, out string symbol)
		{
			if (structure.Sites.Count == 0)
			{
				// There is no relevant international number nor symbol if the structure has no sites.
				number = 0;
				symbol = null;
				return;
			}

			double[] lattice = TransformLattice(structure.Lattice);

			double[] positions;
			int[] types;
			int atoms = TransformSites(structure.Lattice, structure.Sites, out positions, out types);

			// The symbol comes back as NUL-terminated bytes in an 11-byte buffer. Reading stops at
			// the first zero or at the end of the buffer, and surrounding spaces are trimmed.
			sbyte[] symbols = new sbyte[11];

			number = spg_get_international(symbols, lattice, positions, types, atoms, precision);

			symbol = "";

			foreach (sbyte ch in symbols)
			{
				if (ch == 0)
				{
					break;
				}

				symbol += (char)ch;
			}

			symbol = symbol.Trim();
		}

		private static Structure SpgFindPrimitive(Structure structure, double precision)
		{
			if (structure.Sites.Count == 0)
			{
				// With no sites the same structure instance is returned, not a copy.
				return structure;
			}

			double[] lattice = TransformLattice(structure.Lattice);

			double[] positions;
			int[] types;
			Dictionary<int, Atom> reverseTypes;

			int atoms = TransformSites(structure.Lattice, structure.Sites, out positions, out types, out reverseTypes);

			// The call overwrites lattice and positions in place and returns n, the primitive site
			// count; only the first n positions and types are read back.
			int n = spg_find_primitive(lattice, positions, types, atoms, precision);

			Lattice resultLattice = new Lattice(
				Basis.StandardBasis,
				new SpaceVector(lattice[0], lattice[1], lattice[2]),
				new SpaceVector(lattice[3], lattice[4], lattice[5]),
				new SpaceVector(lattice[6], lattice[7], lattice[8]));

			List<Site> sites = new List<Site>();

			for (int i = 0; i < n; i++)
			{
				// reverseTypes turns each type number back into the original Atom object.
				sites.Add(new Site(
					reverseTypes[types[i]],
					new Position(resultLattice, positions[3 * i], positions[3 * i + 1], positions[3 * i + 2])));
			}
			
			return new Structure(resultLattice, sites);
		}

		public ReadOnlyList<SpaceGroupSymmetryOperation> SymmetryOperations
		{
			get
			{
				// Computed once per instance; later reads return the cached list.
				if (this.symmetryOperations == null)
				{
					this.symmetryOperations = new ReadOnlyList<SpaceGroupSymmetryOperation>(SpgGetSymmetry(this.structure, this.precision));
				}

				return this.symmetryOperations;
			}
		}

		public int Number
		{
			get
			{
				// A null symbol marks the pair as not yet computed, so Number and Symbol both
				// trigger the same call. With no sites the symbol stays null, so the check repeats
				// on each access and number returns 0.
				if (this.symbol == null)
				{
					SpgGetInternational(this.structure, this.precision, out this.number, out this.symbol);
				}

				return this.number;
			}
		}

		public string Symbol
		{
			get
			{
				if (this.symbol == null)
				{
					SpgGetInternational(this.structure, this.precision, out this.number, out this.symbol);
				}

				return this.symbol;
			}
		}
	}
}
