/*
 * Lattice is a Basis that also records its cell volume and can build its reciprocal lattice. Parse
 * tries the specialised lattice types in a fixed order and falls back to a plain Lattice when none
 * of them matches the three vectors. The reciprocal lattice is computed on first access and then
 * cached.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Atomic.Libraries.Mathematics;


namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class Lattice : Basis
	{
		public double Volume
		{
			get;
			private set;
		}

		public Lattice ReciprocalLattice
		{
			get
			{
				// The cached reciprocal lattice is stored in a field that is not marked
				// NonSerialized. Once it has been built, it is serialized along with this lattice.
				if (reciprocalLattice == null)
				{
					reciprocalLattice = CreateReciprocalLattice();
				}
				return reciprocalLattice;
			}
		}

		private Lattice reciprocalLattice;


		public Lattice(Position a, Position b, Position c) : base(a, b, c)
		{
			// The volume is the absolute scalar triple product |a·(b×c)| of the physical vectors.
			// For example, a = (2, 0, 0), b = (0, 3, 0) and c = (0, 0, 4) give 24.
			Volume = Math.Abs(SpaceVector.Dot(a.PhysicalCoordinates, SpaceVector.Cross(b.PhysicalCoordinates, c.PhysicalCoordinates)));
		}

		public Lattice(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c) : this(new Position(basis, a), new Position(basis, b), new Position(basis, c))
		{
		}

		public static Lattice Parse(SpaceVector a, SpaceVector b, SpaceVector c)
		{
			return Parse(Structures.Basis.StandardBasis, a, b, c);
		}

		/// <summary>
		/// The first TryParse that succeeds decides the result type, so reordering these checks can
		/// change which subclass a given set of vectors produces.
		/// </summary>
		public static Lattice Parse(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c)
		{
			Lattice lattice;

			if (SimpleCubicLattice.TryParse(basis, a, b, c, out lattice))
			{
				return lattice;
			}

			if (FaceCenteredCubicLattice.TryParse(basis, a, b, c, out lattice))
			{
				return lattice;
			}

			if (BodyCenteredCubicLattice.TryParse(basis, a, b, c, out lattice))
			{
				return lattice;
			}

			if (HexagonalLattice.TryParse(basis, a, b, c, out lattice))
			{
				return lattice;
			}

			return new Lattice(basis, a, b, c);
		}


		/// <summary>
		/// The check passes when the absolute value of the determinant lies within 1E-10 of 1,
		/// whatever its sign. Otherwise it throws ArgumentException.
		/// </summary>
		protected static void CheckOrthogonal(SpaceMatrix transform)
		{
			double determinant = SpaceMatrix.Determinant(transform);

			if (Math.Abs(Math.Abs(determinant) - 1) > 1E-10)
			{
				throw new ArgumentException("Matrix transform must be an orthogonal matrix.");
			}
		}

		/// <summary>
		/// Each reciprocal vector is 2π times the cross product of the other two vectors, divided
		/// by the triple product, so ra·a = 2π and ra·b = ra·c = 0. For a = (2, 0, 0), b = (0, 3,
		/// 0) and c = (0, 0, 4), ra = (π, 0, 0). The result is always expressed in the standard
		/// basis.
		/// </summary>
		protected virtual Lattice CreateReciprocalLattice()
		{
			SpaceVector a = A.PhysicalCoordinates;
			SpaceVector b = B.PhysicalCoordinates;
			SpaceVector c = C.PhysicalCoordinates;

			SpaceVector ra = 2 * Math.PI * SpaceVector.Cross(b, c) / SpaceVector.Dot(a, SpaceVector.Cross(b, c));
			SpaceVector rb = 2 * Math.PI * SpaceVector.Cross(c, a) / SpaceVector.Dot(b, SpaceVector.Cross(c, a));
			SpaceVector rc = 2 * Math.PI * SpaceVector.Cross(a, b) / SpaceVector.Dot(c, SpaceVector.Cross(a, b));

			return new Lattice(Structures.Basis.StandardBasis, ra, rb, rc);
		}


		private string DebuggerDisplay
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "A = ({0:f4}, {1:f4}, {2:f4}), B = ({3:f4}, {4:f4}, {5:f4}), C = ({6:f4}, {7:f4}, {8:f4})", new object[] { A.PhysicalCoordinates.X, A.PhysicalCoordinates.Y, A.PhysicalCoordinates.Z, B.PhysicalCoordinates.X, B.PhysicalCoordinates.Y, B.PhysicalCoordinates.Z, C.PhysicalCoordinates.X, C.PhysicalCoordinates.Y, C.PhysicalCoordinates.Z });
			}
		}
	}
}
