/*
 * Position is a point given by coordinates in a Basis. Its physical (standard) coordinates are
 * computed once, when it is constructed, from the basis's PhysicalMap. Equality and hashing use
 * the basis and the coordinates, not the physical coordinates, so the same point expressed in two
 * unequal bases gives two unequal positions.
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
	public class Position
	{
		public Basis Basis
		{
			get;
			private set;
		}

		public SpaceVector Coordinates
		{
			get;
			private set;
		}

		public SpaceVector PhysicalCoordinates
		{
			get;
			private set;
		}

		[NonSerialized]
		private int hashCode;


		public Position(double x, double y, double z) : this(Structures.Basis.StandardBasis, x, y, z)
		{
		}

		public Position(Basis basis, double x, double y, double z) : this(basis, new SpaceVector(x, y, z))
		{
		}

		public Position(SpaceVector coordinates) : this(Structures.Basis.StandardBasis, coordinates)
		{
		}

		/// <summary>
		/// The constructor throws ArgumentNullException on a null basis or null coordinates. In the
		/// standard basis, the coordinates are already physical and are stored as they are.
		/// </summary>
		public Position(Basis basis, SpaceVector coordinates)
		{
			if (basis == null || coordinates == null)
			{
				throw new ArgumentNullException();
			}

			Basis = basis;
			Coordinates = coordinates;

			if (basis == Structures.Basis.StandardBasis)
			{
				PhysicalCoordinates = coordinates;
			}
			else
			{
				PhysicalCoordinates = basis.PhysicalMap * coordinates;
			}

		}

		public virtual bool Equals(Position other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			return EqualityHelper.Equals(this, other, new object[] { Basis, Coordinates }, new object[] { other.Basis, other.Coordinates }, hashCode, other.hashCode);
		}

		public override bool Equals(object other)
		{
			return Equals(other as Position);
		}

		/// <summary>
		/// The hash is cached lazily in a field that is not serialized. A hash of exactly zero is
		/// recomputed on every call.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashCode == 0)
			{
				hashCode = EqualityHelper.HashCode(new object[] { Basis, Coordinates });
			}
			
			return hashCode;
		}
		
		
		/// <summary>
		/// Scaling keeps the basis and scales the coordinates. Because the map is linear, the
		/// physical coordinates scale by the same factor. Basis.Scale relies on this.
		/// </summary>
		public static Position operator *(Position p, double a)
		{
			return new Position(p.Basis, p.Coordinates * a);
		}
		
		public static Position operator *(double a, Position p)
		{
			return p * a;
		}


		public static bool operator ==(Position p1, Position p2)
		{
			if (ReferenceEquals(p1, null))
			{
				if (ReferenceEquals(p2, null))
				{
					return true;
				}
				
				return false;
			}

			return p1.Equals(p2);
		}

		public static bool operator !=(Position p1, Position p2)
		{
			return !(p1 == p2);
		}


		private string DebuggerDisplay
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "({0:f4}, {1:f4}, {2:f4}) > ({3:f4}, {4:f4}, {5:f4})", new object[] { Coordinates.X, Coordinates.Y, Coordinates.Z, PhysicalCoordinates.X, PhysicalCoordinates.Y, PhysicalCoordinates.Z });
			}
		}

	}
}
