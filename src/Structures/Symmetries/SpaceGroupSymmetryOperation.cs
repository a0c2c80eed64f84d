/*
 * Applies one space group operation as rotation times lattice coordinates plus translation, both
 * expressed in the stored lattice.
 */
using System;
using Atomic.Libraries.Mathematics;

namespace Atomic.Structures.Symmetries
{
	[Serializable]
	public class SpaceGroupSymmetryOperation
	{
		public SpaceGroupSymmetryOperation(Lattice lattice, SpaceMatrix rotation, SpaceVector translation)
		{
			this.Lattice = lattice;
			this.Rotation = rotation;
			this.Translation = translation;
		}

		public Position Transform(Position position)
		{
			// Example: an identity rotation with translation (0.5, 0, 0) maps (0.75, 0, 0) to
			// (1.25, 0, 0), which is not wrapped back into the cell.
			return new Position(this.Lattice, this.Transform(this.Lattice.Decompose(position).Coordinates));
		}

		public SpaceVector Transform(SpaceVector position)
		{
			return this.Rotation * position + this.Translation;
		}

		public Lattice Lattice { get; private set; }
		public SpaceMatrix Rotation { get; private set; }
		public SpaceVector Translation { get; private set; }
	}
}
