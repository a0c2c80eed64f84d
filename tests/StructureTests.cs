using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Xunit;

namespace Atomic.Tests
{
	public class StructureTests
	{
		[Fact]
		public void EqualStructuresBuiltSeparately()
		{
			var s1 = Structure.CreateFaceCenteredCubicStructure(4.05, "AlCu", new SpaceVector(0, 0, 0), new SpaceVector(0.5, 0.5, 0.5));
			var s2 = Structure.CreateFaceCenteredCubicStructure(4.05, "AlCu", new SpaceVector(0, 0, 0), new SpaceVector(0.5, 0.5, 0.5));
			Assert.True(s1 == s2);
			Assert.Equal(s1.GetHashCode(), s2.GetHashCode());
			Assert.False(s1 == Structure.CreateFaceCenteredCubicStructure(4.05, "AlCu", new SpaceVector(0, 0, 0), new SpaceVector(0.25, 0.25, 0.25)));
		}
	}
}
