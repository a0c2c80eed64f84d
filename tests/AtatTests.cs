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
		}

		[Fact]
		public void FitfcSupercellReachesDistance()
		{
			var supercell = AtatSuperStructureGenerator.Generate(Structure.CreateFaceCenteredCubicStructure(4.05, "Al", SpaceVector.Zero), 8.0);
			foreach (var vector in new[] { supercell.Lattice.A, supercell.Lattice.B, supercell.Lattice.C })
				Assert.InRange(SpaceVector.Norm(vector.PhysicalCoordinates), 8.0, 9.0);
			Assert.Equal("Al27", supercell.Formula);
		}

		[Fact]
		public void CorrdumpFindsSimpleCubicSymmetries()
		{
			var structure = Structure.CreateSimpleCubicStructure(3.0, "Fe", SpaceVector.Zero);
			Assert.Equal(48, AtatSymmetryOperationParser.FindSymmetries(structure).Count());
		}
	}
}
