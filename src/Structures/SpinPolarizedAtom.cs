/*
 * SpinPolarizedAtom wraps a base atom together with a magnetic moment. Number and Mass are taken
 * from the base atom. The symbol appends the signed moment to the base symbol, and SpinUnpolarize
 * returns the base atom. Equality and the cached hash use the base atom and the moment.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Atomic.Libraries;


namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{Symbol}")]
	public class SpinPolarizedAtom : Atom
	{
		public Atom BaseAtom
		{
			get;
			private set;
		}
		
		public double MagneticMoment
		{
			get;
			private set;
		}

		public override int Number
		{
			get
			{
				return BaseAtom.Number;
			}
		}

		[NonSerialized]
		private string symbol;

		/// <summary>
		/// The moment is formatted with the invariant "r" round-trip format, and a "+" is added
		/// when there is no minus sign. For example, Fe with 2.5 gives "Fe+2.5", and Fe with -1
		/// gives "Fe-1". The result is cached and not serialized.
		/// </summary>
		public override string Symbol
		{
			get
			{
				if (symbol == null)
				{
					symbol = MagneticMoment.ToString("r", CultureInfo.InvariantCulture);

					if (!symbol.StartsWith("-"))
					{
						symbol = "+" + symbol;
					}

					symbol = BaseAtom.Symbol + symbol;
				}

				return symbol;
			}
		}

		public override double Mass
		{
			get
			{
				return BaseAtom.Mass;
			}
		}

		public override string ElectronConfiguration
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		[NonSerialized]
		private int hashCode;


		/// <summary>
		/// Wrapping a SpinPolarizedAtom is refused, so BaseAtom is never itself spin-polarized, and
		/// SpinUnpolarize removes the polarization in a single step.
		/// </summary>
		public SpinPolarizedAtom(Atom baseAtom, double magneticMoment)
		{
			if (baseAtom is SpinPolarizedAtom)
			{
				throw new ArgumentException("Nesting of spin-polarized atoms isn't allowed.");
			}

			BaseAtom = baseAtom;
			MagneticMoment = magneticMoment;
		}

		public override Atom SpinUnpolarize()
		{
			return BaseAtom;
		}


		public override bool Equals(Atom other)
		{
			return Equals(other as SpinPolarizedAtom);
		}

		public bool Equals(SpinPolarizedAtom other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			return EqualityHelper.Equals(this, other, new object[] { BaseAtom, MagneticMoment }, new object[] { other.BaseAtom, other.MagneticMoment }, hashCode, other.hashCode);
		}

		/// <summary>
		/// The hash is cached lazily. A hash of exactly zero is recomputed on every call.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashCode == 0)
			{
				hashCode = EqualityHelper.HashCode(new object[] { BaseAtom, MagneticMoment });
			}
			
			return hashCode;
		}
	}
}
