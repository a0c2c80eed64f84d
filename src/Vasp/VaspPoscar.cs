/*
 * Writes and reads VASP POSCAR files in direct coordinates. Write groups sites by element in
 * first-seen order, folding spin-polarized atoms into their base atom. It writes the header,
 * lattice, species, counts and positions, then appends a commented block with the regrouped
 * structure and each written site's original index. Read parses the same layout and also accepts
 * files that carry the species symbols in the title line instead of a separate line.
 */
using System;
using System.IO;
using Atomic.Structures;
using Atomic.Libraries.Mathematics;
using System.Globalization;
using System.Collections.Generic;

namespace Atomic.Vasp
{
	public static class VaspPoscar
	{
		public static void Write(Structure structure, FileInfo file)
		{
			IEnumerable<Site> sites;
			Write(structure, file, out sites);
		}

		/// <summary>
		/// sortedSites receives the sites in the order they are written.
		/// </summary>
		public static void Write(Structure structure, FileInfo file, out IEnumerable<Site> sortedSites)
		{
			if (structure == null || structure.Sites.Count == 0)
			{
				throw new ArgumentException("Structure not defined.");
			}

			List<Atom> atoms = new List<Atom>();
			Dictionary<Atom, List<Site>> sites = new Dictionary<Atom, List<Site>>();
			List<int> original = new List<int>();
			
			foreach (Site site in structure.Sites)
			{
				Atom atom = site.Atom;

				// Spin variants of one element share a single species entry in the file.
				if (atom is SpinPolarizedAtom)
				{
					atom = ((SpinPolarizedAtom)atom).BaseAtom;
				}

				if (!atoms.Contains(atom))
				{
					atoms.Add(atom);
					sites.Add(atom, new List<Site>());
				}

				sites[atom].Add(site);
			}

			sortedSites = new List<Site>();

			foreach (Atom atom in atoms)
			{
				((List<Site>)sortedSites).AddRange(sites[atom]);
			}

			using (StreamWriter writer = new StreamWriter(file.FullName))
			{
				Lattice lattice = structure.Lattice;

				writer.WriteLine(structure.SpinUnpolarize().Formula);
				// With a scale factor of 1 the lattice vectors are written at their full length.
				writer.WriteLine("1");

				foreach (SpaceVector vector in new SpaceVector[] { 
					lattice.A.PhysicalCoordinates, 
					lattice.B.PhysicalCoordinates, 
					lattice.C.PhysicalCoordinates })
				{
					// The "r" format writes round-trip values, so reading them back gives the same
					// doubles.
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:r} {1:r} {2:r}", 
						vector.X,
						vector.Y,
						vector.Z));
				}

				writer.WriteLine(string.Join(" ", atoms.ConvertAll(delegate(Atom atom) { return atom.Symbol; })));
				// Example: sites Fe, O, Fe give species "Fe O" and counts "2 1".
				writer.WriteLine(string.Join(" ", atoms.ConvertAll(delegate(Atom atom) { return sites[atom].Count.ToString(); })));
				writer.WriteLine("Direct");

				foreach (Atom atom in atoms)
				{
					foreach (Site site in sites[atom])
					{
						SpaceVector position = lattice.Decompose(site.Position).Coordinates;

						writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:r} {1:r} {2:r}",
							position.X,
							position.Y,
							position.Z));

						// For the same Fe, O, Fe example the original order line reads "0 2 1".
						original.Add(structure.Sites.IndexOf(site));
					}
				}

				writer.WriteLine();
				writer.WriteLine("! Original structure");
				using (StringReader s = new StringReader(new Structure(structure.Lattice, sortedSites).Write()))
				{
					string line;
					while ((line = s.ReadLine()) != null)
					{
						writer.Write("! ");
						writer.WriteLine(line);
					}

					s.Close();
				}

				writer.WriteLine("! Original order");
				writer.Write("! ");
				writer.WriteLine(string.Join(" ", original.ConvertAll(delegate(int index) { return index.ToString(); })));
				writer.WriteLine("! End of original structure");

				writer.Close();
			}
		}

		public static Structure Read(FileInfo file)
		{
			using (StreamReader reader = new StreamReader(file.FullName))
			{
				return Read(reader);
			}
		}

		public static Structure Read(TextReader reader)
		{
			string title = reader.ReadLine();
			double scale = double.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

			Lattice lattice = Lattice.Parse(AtomicEnvironment.ParseSpaceVector(reader.ReadLine()) * scale, AtomicEnvironment.ParseSpaceVector(reader.ReadLine()) * scale, AtomicEnvironment.ParseSpaceVector(reader.ReadLine()) * scale);

			string symbolLine = reader.ReadLine().Trim();
			string countLine;
			// A line starting with a letter holds the species symbols, and the counts follow on
			// the next line. Otherwise the line is already the counts line, and the symbols are
			// taken from the title.
			if (Char.IsLetter(symbolLine[0]))
			{
				countLine = reader.ReadLine();
			}
			else
			{
				countLine = symbolLine;
				symbolLine = title;
			}

			List<Atom> atoms = new List<Atom>();

			// Fields are split on single spaces, and empty pieces from repeated spaces are
			// skipped.
			foreach (string symbol in symbolLine.Split(' '))
			{
				if (symbol != "")
				{
					if (!Char.IsLetter(symbol[0]))
					{
						throw new Exception("Atomic symbols most be specified in the POSCAR file.");
					}

					atoms.Add(Atom.Parse(symbol));
				}
			}

			List<int> count = new List<int>();

			foreach (string s in countLine.Split(' '))
			{
				if (s != "")
				{
					count.Add(int.Parse(s));
				}
			}

			if (!reader.ReadLine().StartsWith("D"))
			{
				throw new Exception("Expected direct representation.");
			}

			List<Site> sites = new List<Site>();

			// Each pass takes the current first species, decrements its count and removes it at
			// zero; for "Fe O" with counts "2 1" the sites are read as Fe, Fe, O.
			while (atoms.Count > 0)
			{
				Atom atom = atoms[0];

				count[0]--;

				if (count[0] == 0)
				{
					atoms.RemoveAt(0);
					count.RemoveAt(0);
				}

				List<string> words = new List<string>();
				foreach (string s in reader.ReadLine().Split(' '))
				{
					if (s != "")
					{
						words.Add(s);
					}
				}

				// Only the first three fields of a position line are used.
				Position position = new Position(lattice, AtomicEnvironment.ParseSpaceVector(string.Join(" ", new string[] { words[0], words[1], words[2] })));

				sites.Add(new Site(atom, position));
			}

			// Reading stops after the last counted site, so the commented block that Write appends
			// is not parsed.
			return new Structure(lattice, sites);
		}
	}
}
