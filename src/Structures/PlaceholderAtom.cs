/*
 * PlaceholderAtom stands for a set of at least two distinct atoms. Nested placeholders are
 * flattened into it and duplicates are dropped. The hash is the XOR of the member hashes, so it
 * does not depend on member order, and equality compares the members as sets. Symbol writes the
 * members as a comma-separated list, and ParsePlaceholder reads that same format back in. Number
 * and Mass throw NotSupportedException because a set of atoms has no single value for them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Atomic.Libraries;


namespace Atomic.Structures
{
	[Serializable]
	[DebuggerDisplay("{Symbol}")]
	public class PlaceholderAtom : Atom
	{
		public ReadOnlyList<Atom> Atoms
		{
			get;
			private set;
		}

		public override string Symbol
		{
			get
			{
				return string.Join(",", new List<Atom>(Atoms).ConvertAll(delegate(Atom atom) { return atom.Symbol; }));
			}
		}

		public override int Number
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override double Mass
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string ElectronConfiguration
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The hash is computed once in the constructor and, unlike the hash fields of the other
		/// types, is serialized.
		/// </summary>
		private int hashCode;
		
		
		/// <summary>
		/// The count is checked after flattening and removing duplicates, so an input such as {Fe,
		/// Fe}, or a single placeholder, throws.
		/// </summary>
		internal PlaceholderAtom(IEnumerable<Atom> atoms)
		{
			List<Atom> filteredAtoms = new List<Atom>();
			hashCode = 0;

			foreach (Atom atom in atoms)
			{
				Add(filteredAtoms, ref hashCode, atom);
			}

			if (filteredAtoms.Count <= 1)
			{
				throw new ArgumentException("At least distinct two atoms needed for a placeholder.");
			}
		
			Atoms = new ReadOnlyList<Atom>(filteredAtoms);
		}

		/// <summary>
		/// The method recurses into placeholders, so only non-placeholder atoms are stored.
		/// Duplicates are detected with List.Contains, and each distinct atom is XORed into the
		/// hash exactly once.
		/// </summary>
		private static void Add(List<Atom> filteredAtoms, ref int hashCode, Atom atom)
		{
			if (atom is PlaceholderAtom)
			{
				foreach (Atom childAtom in ((PlaceholderAtom) atom).Atoms)
				{
					Add(filteredAtoms, ref hashCode, childAtom);
				}

				return;
			}

			if (filteredAtoms.Contains(atom))
			{
				return;
			}

			filteredAtoms.Add(atom);
			hashCode ^= atom.GetHashCode();
		}

		public override Atom SpinUnpolarize()
		{
			// If every member unpolarizes to the same atom, that single atom is returned.
			// Otherwise a new placeholder is built, and it removes duplicates again, so {Fe+2,
			// Fe-2, Ni} becomes {Fe, Ni}.
			List<Atom> atoms = new List<Atom>(Atoms).ConvertAll(delegate(Atom atom) { return atom.SpinUnpolarize(); });

			if (atoms.TrueForAll(delegate(Atom atom) { return atom == atoms[0]; }))
			{
				return atoms[0];
			}

			return new PlaceholderAtom(atoms);
		}
		
		public Atom Remove(Atom atom)
		{
			// When only one member remains, that atom is returned on its own rather than as a
			// placeholder. Removing an atom that is not a member produces a new placeholder equal
			// to this one.
			List<Atom> otherAtoms = new List<Atom>(Atoms).FindAll(delegate(Atom otherAtom) { return otherAtom != atom; });
			
			if (otherAtoms.Count == 1)
			{
				return otherAtoms[0];
			}

			return new PlaceholderAtom(otherAtoms);
		}
		
		public override bool Equals(Atom other)
		{
			return Equals(other as PlaceholderAtom);
		}

		/// <summary>
		/// The cheap checks on type, hash and count come first. Only then is each member looked up
		/// in the other set, which ignores order.
		/// </summary>
		public bool Equals(PlaceholderAtom other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (GetType() != other.GetType())
			{
				return false;
			}

			if (GetHashCode() != other.GetHashCode())
			{
				return false;
			}

			if (Atoms.Count != other.Atoms.Count)
			{
				return false;
			}

			foreach (Atom atom in Atoms)
			{
				if (!other.Atoms.Contains(atom))
				{
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode()
		{
			return hashCode;
		}


		public static PlaceholderAtom ParsePlaceholder(string symbol)
		{
			// Each comma-separated part has its spaces trimmed before being parsed, so "Fe, Ni"
			// gives Fe and Ni.
			return new PlaceholderAtom(new List<string>(symbol.Split(new char[] { ',' })).ConvertAll<Atom>(delegate(string s) { return Atom.Parse(s.Trim(new char[] { ' ' }), false); }));
		}
	}
}
