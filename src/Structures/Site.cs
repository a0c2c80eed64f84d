/*
 * Site pairs an Atom with a Position. Equality and hashing both depend on the pair's values, and
 * the hash is computed on first use and cached in a field that is not serialized.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Atomic.Libraries;


namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class Site
	{
		public Atom Atom
		{
			get;
			private set;
		}
		
		public Position Position
		{
			get;
			private set;
		}

		[NonSerialized]
		private int hashCode;


		/// <summary>
		/// The constructor stores the atom and the position as given, without checking either of
		/// them.
		/// </summary>
		public Site(Atom atom, Position position)
		{
			Atom = atom;
			Position = position;
		}

		public virtual bool Equals(Site other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			
			// Atom equality and Position equality both take part, so the same atom at equal
			// coordinates in equal bases counts as the same site.
			return EqualityHelper.Equals(this, other, new object[] { Atom, Position }, new object[] { other.Atom, other.Position }, hashCode, other.hashCode);
		}

		public override bool Equals(object other)
		{
			return Equals(other as Site);
		}

		/// <summary>
		/// Both properties have private setters and are assigned only in the constructor, so the
		/// cached hash stays consistent. A hash of exactly zero is recomputed on every call.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashCode == 0)
			{
				hashCode = EqualityHelper.HashCode(new object[] { Atom, Position });
			}
			
			return hashCode;
		}


		public static bool operator == (Site site1, Site site2)
		{
			if (ReferenceEquals(site1, null))
			{
				if (ReferenceEquals(site2, null))
				{
					return true;
				}

				return false;
			}

			return site1.Equals(site2);
		}

		public static bool operator != (Site site1, Site site2)
		{
			return !(site1 == site2);
		}


		private string DebuggerDisplay
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "({0:f4}, {1:f4}, {2:f4}) > ({3:f4}, {4:f4}, {5:f4}) {6}", new object[] { Position.Coordinates.X, Position.Coordinates.Y, Position.Coordinates.Z, Position.PhysicalCoordinates.X, Position.PhysicalCoordinates.Y, Position.PhysicalCoordinates.Z, Atom.Symbol });
			}
		}

	}
}
