using System;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;

namespace Atomic.Structures
{
	/// <summary>
	/// Represents an atom with a position displaced from the origin.
	/// </summary>
	[Serializable]
	public class DisplacedAtom : Atom
	{
		#region Constructors

		/// <summary>
		/// Creates an atom based on the given atom, with the given displacement from the origin.
		/// </summary>
		public DisplacedAtom(Atom baseAtom, SpaceVector displacement)
		{
			BaseAtom = baseAtom;
			Displacement = displacement;
		}

		#endregion

		#region Basic methods
		
		/// <summary>
		/// Checks whether two atoms are equal.
		/// </summary>
		public override bool Equals(Atom other)
		{
			return Equals(other as DisplacedAtom);
		}
		
		/// <summary>
		/// Checks whether two atoms are equal.
		/// </summary>
		public bool Equals(DisplacedAtom other)
		{
			if (object.ReferenceEquals(other, null))
				return false;
			
			return EqualityHelper.Equals(this, other, new object[] { BaseAtom, Displacement }, new object[] { other.BaseAtom, other.Displacement }, hashCode, other.hashCode);
		}

		/// <summary>
		/// Gets the hash code of the atom.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashCode == 0)
				hashCode = EqualityHelper.HashCode(BaseAtom, Displacement);
			return hashCode;
		}
		
		#endregion
		
		#region Public properties

		/// <summary>
		/// Gets the atom on which this atom is based.
		/// </summary>
		public Atom BaseAtom { get; private set; }

		/// <summary>
		/// Gets the atom's displacmeent from the origin, measured in length units.
		/// </summary>
		public SpaceVector Displacement { get; private set; }

		#endregion

		#region Overriden properties

		/// <summary>
		/// Gets the atom's atomic number.
		/// </summary>
		public override int Number
		{
			get { return BaseAtom.Number; }
		}

		/// <summary>
		/// Gets the atom's symbol.
		/// </summary>
		public override string Symbol
		{
			get { return BaseAtom.Symbol; }
		}

		/// <summary>
		/// Gets the atom's mass.
		/// </summary>
		public override double Mass
		{
			get { return BaseAtom.Mass; }
		}
		
		/// <summary>
		/// Gets the atom's electron configuration.
		/// </summary>
		public override string ElectronConfiguration
		{
			get { return BaseAtom.ElectronConfiguration; }
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Holds the cached hash code of the atom.
		/// </summary>
		[NonSerialized]
		private int hashCode;

		#endregion
	}
}
