/*
 * Basis describes three vectors A, B and C, each held as a Position in a common parent basis, and
 * builds from them the matrices that convert coordinates. Map and its inverse convert between this
 * basis and its parent. PhysicalMap and its inverse convert directly between this basis and
 * standard coordinates, by chaining through every parent. Position uses PhysicalMap to get
 * physical coordinates, and Decompose uses InversePhysicalMap to go back the other way. The
 * standard basis is created first, in the static constructor, and is its own parent. Equality and
 * hashing look only at PhysicalMap, so bases built through different parents but spanning the same
 * physical vectors compare equal.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;


namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class Basis
	{
		public static Basis StandardBasis
		{
			get;
			private set;
		}


		public Basis ParentBasis
		{
			get;
			private set;
		}

		public Position A
		{
			get;
			private set;
		}

		public Position B
		{
			get;
			private set;
		}

		public Position C
		{
			get;
			private set;
		}


		public SpaceMatrix Map
		{
			get;
			private set;
		}

		public SpaceMatrix InverseMap
		{
			get;
			private set;
		}

		public SpaceMatrix PhysicalMap
		{
			get;
			private set;
		}

		public SpaceMatrix InversePhysicalMap
		{
			get;
			private set;
		}

		[NonSerialized]
		private int hashCode;


		public Basis(SpaceVector a, SpaceVector b, SpaceVector c) : this(new Position(a), new Position(b), new Position(c))
		{
		}

		public Basis(Basis parentBasis, SpaceVector a, SpaceVector b, SpaceVector c) : this(new Position(parentBasis, a), new Position(parentBasis, b), new Position(parentBasis, c))
		{
		}

		/// <summary>
		/// The parent basis is the basis the three positions share. The constructor throws
		/// ArgumentNullException if any position is null, and ArgumentException if the three
		/// coordinate vectors cannot be inverted as a matrix.
		/// </summary>
		public Basis(Position a, Position b, Position c)
		{
			if (a == null || b == null || c == null)
			{
				throw new ArgumentNullException();
			}

			Basis parentBasis = a.Basis;

			// When the positions lie in different bases, their coordinates cannot be combined
			// directly, so all three are rewritten in physical coordinates under the standard
			// basis.
			if (b.Basis != parentBasis || c.Basis != parentBasis)
			{
				parentBasis = StandardBasis;

				a = new Position(a.PhysicalCoordinates);
				b = new Position(b.PhysicalCoordinates);
				c = new Position(c.PhysicalCoordinates);
			}


			ParentBasis = parentBasis;

			A = a;
			B = b;
			C = c;


			SpaceMatrix map = new SpaceMatrix(a.Coordinates, b.Coordinates, c.Coordinates);
			SpaceMatrix inverseMap;

			if (!SpaceMatrix.TryInverse(map, out inverseMap))
			{
				throw new ArgumentException("Vectors aren't linearly independent.");
			}

			Map = map;
			InverseMap = inverseMap;


			// Under the standard parent, Map already gives physical coordinates. Otherwise the
			// maps are chained as parent.PhysicalMap * Map, and the inverses are multiplied in
			// reverse order because (PM)⁻¹ = M⁻¹P⁻¹.
			if (parentBasis == StandardBasis)
			{
				PhysicalMap = map;
				InversePhysicalMap = inverseMap;
			}
			else
			{
				PhysicalMap = parentBasis.PhysicalMap * map;
				InversePhysicalMap = inverseMap * parentBasis.InversePhysicalMap;
			}
		}

		/// <summary>
		/// The arguments are cell lengths and angles in degrees. The constructor accepts only all
		/// angles at 90, or alpha = beta = 90 with gamma = 120 and a == b. For gamma = 120, B
		/// becomes (-b/2, b·sin 120°, 0). These checks run only after the chained constructor has
		/// already built the basis.
		/// </summary>
		public Basis(double a, double b, double c, double alpha, double beta, double gamma) : this(new SpaceVector(a, 0, 0), new SpaceVector(b * Math.Cos(gamma * Math.PI / 180), b * Math.Sin(gamma * Math.PI / 180), 0), new SpaceVector(c * Math.Cos(beta * Math.PI / 180), 0, c))
		{
			if (a <= 0 || b <= 0 || c <= 0)
			{
				throw new ArgumentException();
			}

			if (alpha != 90 || beta != 90 || gamma != 90)
			{
				if (alpha != 90 || beta != 90 || gamma != 120 || a != b)
				{
					throw new NotImplementedException();
				}
			}
		}

		/// <summary>
		/// The maps are set before A, B and C are created for a reason. At this point StandardBasis
		/// is still null, so the Position constructor takes its PhysicalMap branch, and that branch
		/// needs the identity maps to already be in place.
		/// </summary>
		private Basis()
		{
			Map = SpaceMatrix.Identity;
			InverseMap = SpaceMatrix.Identity;
			PhysicalMap = SpaceMatrix.Identity;
			InversePhysicalMap = SpaceMatrix.Identity;

			ParentBasis = this;
			A = new Position(this, 1, 0, 0);
			B = new Position(this, 0, 1, 0);
			C = new Position(this, 0, 0, 1);
		}

		static Basis()
		{
			StandardBasis = new Basis();
		}


		/// <summary>
		/// The first test uses Basis equality, so a position whose basis is equal but is a
		/// different instance comes back unchanged, with its own Basis reference. For example,
		/// decomposing standard (1, 2, 0) into a basis with A = (2, 0, 0) and B = (0, 2, 0) gives
		/// (0.5, 1, 0).
		/// </summary>
		public Position Decompose(Position position)
		{
			if (position.Basis == this)
			{
				return position;
			}

			if (this == StandardBasis)
			{
				return new Position(position.PhysicalCoordinates);
			}

			return new Position(this, InversePhysicalMap * position.PhysicalCoordinates);
		}


		public Basis Scale(double scaling)
		{
			if (scaling <= 0)
			{
				throw new ArgumentException();
			}
			
			// Each vector is scaled within its own basis. All three share ParentBasis, so the
			// scaled basis keeps the same parent.
			return new Basis(A * scaling, B * scaling, C * scaling);
		}


		public virtual bool Equals(Basis other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			return EqualityHelper.Equals(this, other, new object[] { PhysicalMap }, new object[] { other.PhysicalMap }, hashCode, other.hashCode);
		}

		public override bool Equals(object other)
		{
			return Equals(other as Basis);
		}

		/// <summary>
		/// The hash is computed on first use and cached in a field that is not serialized. A value
		/// of zero means "not yet computed", so a hash that really is zero is recomputed on every
		/// call.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashCode == 0)
			{
				hashCode = EqualityHelper.HashCode(new object[] { PhysicalMap });
			}
			
			return hashCode;
		}


		public static bool operator ==(Basis basis1, Basis basis2)
		{
			if (ReferenceEquals(basis1, null))
			{
				if (ReferenceEquals(basis2, null))
				{
					return true;
				}

				return false;
			}

			return basis1.Equals(basis2);
		}

		public static bool operator !=(Basis basis1, Basis basis2)
		{
			return !(basis1 == basis2);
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
