/*
 * Models chemical elements and a vacancy as shared static Atom instances, with lookup by atomic
 * number or symbol and wrappers for spin polarization and placeholders. The static constructor
 * creates the element instances and the list that Parse searches. Parse by symbol also accepts a
 * +/− suffix, which yields a SpinPolarizedAtom, and the names Vac and Va for the vacancy. Equality
 * is decided by the concrete type's Equals, and the hash is the atomic number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{Symbol}")]
	public abstract class Atom : IEquatable<Atom>
	{
		/// <summary>
		/// Lookup table for both Parse overloads. It holds only the eleven real elements, so
		/// Vacancy is found by name alone and never by number.
		/// </summary>
		private static List<Atom> atoms;

		static Atom()
		{
			H = new RealAtom(1, "H", 1.00794);
			He = new RealAtom(2, "He", 4.002602);
			C = new RealAtom(6, "C", 12.0107, "[He] 2s2 2p2");
			N = new RealAtom(7, "N", 14.0067, "[He] 2s2 2p3");
			O = new RealAtom(8, "O", 15.9994);
			Al = new RealAtom(13, "Al", 26.981539);
			V = new RealAtom(23, "V", 50.9415);
			Fe = new RealAtom(26, "Fe", 55.845, "[Ar] 3d6 4s2");
			Ni = new RealAtom(28, "Ni", 58.6934, "[Ar] 4s1 3d9");
			Cu = new RealAtom(29, "Cu", 63.546, "[Ar] 3d10 4s1");
			Au = new RealAtom(79, "Au", 196.96657, "[Xe] 4f14 5d10 6s1");
			Vacancy = new VacancyAtom();

			atoms = new List<Atom> { H, He, C, N, O, Al, V, Fe, Ni, Cu, Au };
		}

		public static Atom H { get; private set; }
		public static Atom He { get; private set; }
		public static Atom C { get; private set; }
		public static Atom N { get; private set; }
		public static Atom O { get; private set; }
		public static Atom Al { get; private set; }
		public static Atom V { get; private set; }
		public static Atom Fe { get; private set; }
		public static Atom Ni { get; private set; }
		public static Atom Cu { get; private set; }
		public static Atom Au { get; private set; }
		public static VacancyAtom Vacancy { get; private set; }

		/// <summary>
		/// A polarization of exactly zero returns this same instance, so an unpolarized atom stays
		/// equal to the shared element.
		/// </summary>
		public Atom SpinPolarize(double polarization)
		{
			if (polarization == 0)
				return this;
			return new SpinPolarizedAtom(this, polarization);
		}

		public virtual Atom SpinUnpolarize()
		{
			return this;
		}

		public abstract bool Equals(Atom other);

		public override bool Equals(object other)
		{
			return Equals(other as Atom);
		}

		/// <summary>
		/// Equal RealAtoms always share a Number, so hashing on it keeps equal atoms in the same
		/// bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return Number.GetHashCode();
		}

		public static Atom Parse(int number)
		{
			var atom = atoms.Find(a => a.Number == number);
			if (atom == null)
				throw new ArgumentException("Atom not found.");
			return atom;
		}

		public static Atom Parse(string symbol)
		{
			// "Fe+2.5" splits into Fe and 2.5 and gives Fe with polarization 2.5, while "Fe-2.5"
			// gives −2.5. A string with more than one sign does not split into two parts, falls
			// through to the plain lookup and throws there.
			var sp = symbol.Split(new[] { '+', '-' });
			if (sp.Length == 2)
			{
				var dir = symbol.Contains("+") ? 1 : -1;
				var polarization = dir * double.Parse(sp[1], CultureInfo.InvariantCulture);
				return new SpinPolarizedAtom(Parse(sp[0]), polarization);
			}

			if (symbol == "Vac" || symbol == "Va")
				return Vacancy;

			// The symbol comparison is exact and case-sensitive.
			var atom = atoms.Find(a => a.Symbol == symbol);
			if (atom == null)
				throw new ArgumentException("Atom not found.");
			return atom;
		}

		public static Atom Parse(string symbol, bool allowPlaceholder)
		{
			// A comma marks a placeholder list, but only when allowPlaceholder is set; otherwise
			// the string goes through the normal symbol parse.
			if (allowPlaceholder && symbol.Contains(","))
				return PlaceholderAtom.ParsePlaceholder(symbol);
			return Parse(symbol);
		}

		public abstract int Number { get; }
		public abstract string Symbol { get; }
		public abstract double Mass { get; }
		public abstract string ElectronConfiguration { get; }

		public static PlaceholderAtom Placeholder(params Atom[] atoms)
		{
			return new PlaceholderAtom(atoms);
		}

		/// <summary>
		/// Null on the left equals only null on the right; in every other case the left atom's
		/// Equals decides.
		/// </summary>
		public static bool operator ==(Atom atom1, Atom atom2)
		{
			if (ReferenceEquals(atom1, null))
			{
				return ReferenceEquals(atom2, null);
			}
			return atom1.Equals(atom2);
		}

		public static bool operator !=(Atom atom1, Atom atom2)
		{
			return !(atom1 == atom2);
		}

		[Serializable]
		[DebuggerDisplay("{Symbol}")]
		private class RealAtom : Atom
		{
			private int number;
			private string symbol;
			private string electronConfiguration;
			private double mass;

			public RealAtom(int number, string symbol, double mass)
				: this(number, symbol, mass, null)
			{}

			public RealAtom(int number, string symbol, double mass, string electronConfiguration)
			{
				this.number = number;
				this.symbol = symbol;
				this.mass = mass;
				this.electronConfiguration = electronConfiguration;
			}

			/// <summary>
			/// Two RealAtoms are equal when they have the same concrete type and the same atomic
			/// number, so a wrapper type never equals a RealAtom here.
			/// </summary>
			public override bool Equals(Atom other)
			{
				if (ReferenceEquals(other, null))
					return false;
				if (ReferenceEquals(this, other))
					return true;
				if (GetType() != other.GetType())
					return false;
				return number == other.Number;
			}

			public override int Number { get { return number; } }
			public override string Symbol { get { return symbol; } }
			public override double Mass { get { return mass; } }
			public override string ElectronConfiguration { get { return electronConfiguration; } }
		}
	}
}
