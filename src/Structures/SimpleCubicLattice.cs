/*
 * Models a simple cubic lattice with edge A0. Its three lattice vectors are the unit axes rotated
 * by an orthogonal transform, scaled by a and decomposed in the given basis. The private
 * constructor validates a0 and the transform, then fixes the Gamma, R, X and M points from
 * SymmetryPoints. TryParse estimates A0 from arbitrary vectors and accepts them only when they
 * match the identity orientation. PlotWignerSeitzCell builds segments using the space group of a
 * one-site structure.
 */
using System;
using System.Collections.Generic;

using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting.SpacePlotting;
using Atomic.Structures.Symmetries;

namespace Atomic.Structures
{
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
	public class SimpleCubicLattice : Lattice
	{
		public SimpleCubicLattice(double a)
			: this(Basis.StandardBasis, a, SpaceMatrix.Identity)
		{
		}

		public SimpleCubicLattice(Basis basis, double a, SpaceMatrix transform)
			: this(
				basis.Decompose(new Position(transform * new SpaceVector(1, 0, 0)) * a),
				basis.Decompose(new Position(transform * new SpaceVector(0, 1, 0))) * a,
				basis.Decompose(new Position(transform * new SpaceVector(0, 0, 1))) * a,
				a, 
				transform)
		{
		}

		private SimpleCubicLattice(Position a, Position b, Position c, double a0, SpaceMatrix transform)
			: base(a, b, c)
		{
			if (a0 <= 0)
				throw new ArgumentException();

			CheckOrthogonal(transform);

			this.A0 = a0;
			this.Transform = transform;

			// Set cubic high symmetry points.
			Gamma = new Position(this, SymmetryPoints.Gamma);
			R = new Position(this, SymmetryPoints.R);
			X = new Position(this, SymmetryPoints.X);
			M = new Position(this, SymmetryPoints.M);
		}

		public static bool TryParse(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c, out Lattice lattice)
		{
			const double tolerance = 1e-7;

			Lattice l = new Lattice(basis, a, b, c);
			// Three vectors of length a have squared lengths summing to 3a². Dividing by √3
			// therefore recovers a when Norm is the root of summed squares; a = 2 gives a norm
			// near 3.464.
			double a0 = SpaceMatrix.Norm(l.PhysicalMap) / Math.Sqrt(3);

			if (a0 <= tolerance) // Can't be negative or zero.
			{
				lattice = null;
				return false;
			}

			// Only the unrotated orientation is tried. If it misses the 1e-7 tolerance, the method
			// returns false with lattice still set to this candidate.
			lattice = new SimpleCubicLattice(basis, a0, SpaceMatrix.Identity);
			if (SpaceMatrix.Norm(l.PhysicalMap - lattice.PhysicalMap) < tolerance)
				return true;
		
			return false;
		}

		protected override Lattice CreateReciprocalLattice()
		{
			// The reciprocal lattice stays simple cubic, with edge 2π/A0; for example, A0 = π
			// gives 2.
			return new SimpleCubicLattice(Basis.StandardBasis, 2.0 * Math.PI / A0, Transform);
		}

		public static class SymmetryPoints
		{
			static SymmetryPoints()
			{
				Gamma = new SpaceVector(0, 0, 0);
				R = new SpaceVector(0.5, 0.5, 0.5);
				X = new SpaceVector(0, 0.5, 0);
				M = new SpaceVector(0.5, 0.5, 0);
			}

			public static SpaceVector Gamma { get; private set; }

			public static SpaceVector R { get; private set; }

			public static SpaceVector X { get; private set; }

			public static SpaceVector M { get; private set; }
		}

		public double A0 { get; private set; }

		public SpaceMatrix Transform { get; private set; }

		public Position Gamma { get; private set; }

		public Position R { get; private set; }

		public Position X { get; private set; }

		public Position M { get; private set; }

		private string DebuggerDisplay
		{
			get
			{
				return String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"sc, A = ({0:f4}, {1:f4}, {2:f4}), B = ({3:f4}, {4:f4}, {5:f4}), C = ({6:f4}, {7:f4}, {8:f4})",
					A.PhysicalCoordinates.X, A.PhysicalCoordinates.Y, A.PhysicalCoordinates.Z,
					B.PhysicalCoordinates.X, B.PhysicalCoordinates.Y, B.PhysicalCoordinates.Z,
					C.PhysicalCoordinates.X, C.PhysicalCoordinates.Y, C.PhysicalCoordinates.Z);
			}
		}

		public IEnumerable<ISpacePlot> PlotWignerSeitzCell()
		{
			Position r1 = new Position(this, R.Coordinates);
			Position m1 = new Position(this, M.Coordinates);

			Structure s = new Structure(this, new Site[0]).Add(Atom.Vacancy, SpaceVector.Zero);

			// Each operation maps R and M to an equivalent pair, and the segment between the
			// images is yielded. The output therefore has one line per symmetry operation, plus
			// the six lines below.
			foreach (SpaceGroupSymmetryOperation operation in s.SpaceGroup.SymmetryOperations)
			{
				Position r2 = operation.Transform(r1);
				Position m2 = operation.Transform(m1);
				yield return new SpaceLine(r2.PhysicalCoordinates, m2.PhysicalCoordinates);
			}

			// These connect the four high-symmetry points pairwise, six segments in all.
			yield return new SpaceLine(Gamma.PhysicalCoordinates, R.PhysicalCoordinates);
			yield return new SpaceLine(Gamma.PhysicalCoordinates, X.PhysicalCoordinates);
			yield return new SpaceLine(Gamma.PhysicalCoordinates, M.PhysicalCoordinates);
			yield return new SpaceLine(R.PhysicalCoordinates, X.PhysicalCoordinates);
			yield return new SpaceLine(R.PhysicalCoordinates, M.PhysicalCoordinates);
			yield return new SpaceLine(X.PhysicalCoordinates, M.PhysicalCoordinates);
		}
	}
}
