using System.Globalization;
using System.Linq;
using Atomic.Interfaces.Atat;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Xunit;

namespace Atomic.Tests
{
	public class AtatTests
	{
		[Fact]
		public void GenstrResolvesBinaryFaceCenteredCubicLattice()
		{
			var lattice = Structure.CreateFaceCenteredCubicStructure(4.05, new Atom[] { Atom.Placeholder(Atom.Al, Atom.Cu) }, new[] { SpaceVector.Zero });
			var structures = AtatStructureGenerator.Generate(lattice).ToList();
			Assert.True(structures.Count > 1);
			Assert.All(structures, s => Assert.IsNotType<PlaceholderAtom>(Assert.Single(s.Sites).Atom));
			// The two hcp sites are swapped by a symmetry operation, so NiAl and AlNi are one structure.
			var hcp = Structure.CreateHexagonalStructure(2.5, new Atom[] { Atom.Placeholder(Atom.Ni, Atom.Al), Atom.Placeholder(Atom.Ni, Atom.Al) }, new[] { SpaceVector.Zero, new SpaceVector(1.0 / 3, 2.0 / 3, 0.5) });
			Assert.Equal(3, AtatStructureGenerator.Generate(hcp).Count());
		}

		[Fact]
		public void FitfcSupercellReachesDistance()
		{
			// fcc in the cell (a1, a2, a3 + 3 a1): no periodic image of a site may be nearer than 8 Angstrom.
			var fcc = Structure.CreateFaceCenteredCubicStructure(4.05).Lattice;
			var cell = new Lattice(Basis.StandardBasis, fcc.A.PhysicalCoordinates, fcc.B.PhysicalCoordinates, fcc.C.PhysicalCoordinates + 3 * fcc.A.PhysicalCoordinates);
			var supercell = AtatSuperStructureGenerator.Generate(new Structure(cell, "Al", SpaceVector.Zero), 8.0).Lattice;
			var n = Enumerable.Range(-4, 9);
			Assert.All(from i in n from j in n from k in n where i != 0 || j != 0 || k != 0 select i * supercell.A.PhysicalCoordinates + j * supercell.B.PhysicalCoordinates + k * supercell.C.PhysicalCoordinates,
				image => Assert.True(SpaceVector.Norm(image) >= 8.0));

			// Where the decimal separator is a comma, fitfc is still handed 4.5.
			var culture = CultureInfo.CurrentCulture;
			var al = Structure.CreateFaceCenteredCubicStructure(4.05, "Al", SpaceVector.Zero);
			var expected = AtatSuperStructureGenerator.Generate(al, 4.5);
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal(expected.Lattice.Volume, AtatSuperStructureGenerator.Generate(al, 4.5).Lattice.Volume, 9);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void CorrdumpFindsSimpleCubicSymmetries()
		{
			var structure = Structure.CreateSimpleCubicStructure(3.0, "Fe", SpaceVector.Zero);
			Assert.Equal(48, AtatSymmetryOperationParser.FindSymmetries(structure).Count());
		}
	}
}
