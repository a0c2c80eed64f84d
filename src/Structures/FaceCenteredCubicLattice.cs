/*
 * Models a face-centred cubic lattice with cubic edge A0. The public constructor takes the half
 * face diagonals (0,½,½), (½,0,½) and (½,½,0), rotates them by an orthogonal transform, scales
 * them by a and decomposes them in the given basis before handing them to the base Lattice. The
 * private constructor then checks a0 and the transform and fixes the Gamma, H, N and P points.
 * TryParse works the other way: it estimates A0 from given vectors and tests candidate
 * orientations. PlotWignerSeitzCell draws segments using the space group of a one-site structure.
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
	public class FaceCenteredCubicLattice : Lattice
	{
		public FaceCenteredCubicLattice(double a)
			: this(Basis.StandardBasis, a, SpaceMatrix.Identity)
		{
		}

		public FaceCenteredCubicLattice(Basis basis, double a, SpaceMatrix transform)
			: this(
				basis.Decompose(new Position(transform * new SpaceVector(0, 0.5, 0.5)) * a),
				basis.Decompose(new Position(transform * new SpaceVector(0.5, 0, 0.5))) * a,
				basis.Decompose(new Position(transform * new SpaceVector(0.5, 0.5, 0))) * a,
				a, 
				transform)
		{
		}

		/// <summary>
		/// Rejects a zero or negative edge with ArgumentException, and lets CheckOrthogonal
		/// validate the transform before any state is set.
		/// </summary>
		private FaceCenteredCubicLattice(Position a, Position b, Position c, double a0, SpaceMatrix transform)
			: base(a, b, c)
		{
			if (a0 <= 0)
				throw new ArgumentException();

			CheckOrthogonal(transform);

			this.A0 = a0;
			this.Transform = transform;

			// Set fcc high symmetry points.
			Gamma = new Position(this, SymmetryPoints.Gamma);
			H = new Position(this, SymmetryPoints.H);
			N = new Position(this, SymmetryPoints.N);
			P = new Position(this, SymmetryPoints.P);
		}

		public static bool TryParse(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c, out Lattice lattice)
		{
			lattice = null;

			const double tolerance = 1e-7;

			Lattice l = new Lattice(basis, a, b, c);
			// Three vectors of length a/√2 have squared lengths summing to 3a²/2. Dividing by
			// √(3/2) therefore recovers a when Norm is the root of summed squares; with a = 4 the
			// norm is about 4.899.
			double a0 = SpaceMatrix.Norm(l.PhysicalMap) / Math.Sqrt(3.0 / 2.0);

			if (a0 <= tolerance) // Can't be negative or zero.
				return false;

			// The first orientation whose physical map lies within 1e-7 of the input is accepted.
			// On a false return, lattice still holds the last candidate, so callers have to check
			// the result.
			foreach (SpaceMatrix m in
				new SpaceMatrix[] 
				{ 
					SpaceMatrix.Identity, 
					new SpaceMatrix(0, 0, 1, 0, 1, 0, -1, 0, 0), 
					new SpaceMatrix(0, 0, 1, 1, 0, 0, 0, 1, 0), 
				})
			{
				lattice = new FaceCenteredCubicLattice(basis, a0, m);
				if (SpaceMatrix.Norm(l.PhysicalMap - lattice.PhysicalMap) < tolerance)
					return true;
			}

			return false;
		}

		protected override Lattice CreateReciprocalLattice()
		{
			// The reciprocal lattice is built as body-centred cubic with constant 4π/A0 and the
			// same transform; A0 = 2π gives 2.
			return new BodyCenteredCubicLattice(Basis.StandardBasis, 4.0 * Math.PI / A0, this.Transform);
		}

		public static class SymmetryPoints
		{
			static SymmetryPoints()
			{
				Gamma = new SpaceVector(0, 0, 0);
				H = new SpaceVector(0.5, -0.5, 0.5);
				N = new SpaceVector(0, 0, 0.5);
				P = new SpaceVector(0.25, 0.25, 0.25);
			}

			public static SpaceVector Gamma { get; private set; }

			public static SpaceVector H { get; private set; }

			public static SpaceVector N { get; private set; }

			public static SpaceVector P { get; private set; }
		}

		public double A0 { get; private set; }

		public SpaceMatrix Transform { get; private set; }

		public Position Gamma { get; private set; }

		public Position H { get; private set; }

		public Position N { get; private set; }

		public Position P { get; private set; }

		/// <summary>
		/// Shows the physical coordinates of A, B and C to four decimals in invariant culture, so
		/// the debugger view does not depend on locale.
		/// </summary>
		private string DebuggerDisplay
		{
			get
			{
				return String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"fcc, A = ({0:f4}, {1:f4}, {2:f4}), B = ({3:f4}, {4:f4}, {5:f4}), C = ({6:f4}, {7:f4}, {8:f4})",
					A.PhysicalCoordinates.X, A.PhysicalCoordinates.Y, A.PhysicalCoordinates.Z,
					B.PhysicalCoordinates.X, B.PhysicalCoordinates.Y, B.PhysicalCoordinates.Z,
					C.PhysicalCoordinates.X, C.PhysicalCoordinates.Y, C.PhysicalCoordinates.Z);
			}
		}

		public IEnumerable<ISpacePlot> PlotWignerSeitzCell()
		{
			Position h1 = new Position(this, H.Coordinates);
			Position p1 = new Position(this, P.Coordinates);

			// A single vacancy at the origin yields a structure whose space group supplies the
			// operations. Because this is an iterator, that space group is only computed once the
			// caller starts enumerating.
			Structure s = new Structure(this, new Site[0]).Add(Atom.Vacancy, SpaceVector.Zero);

			foreach (SpaceGroupSymmetryOperation operation in s.SpaceGroup.SymmetryOperations)
			{
				Position h2 = operation.Transform(h1);
				Position p2 = operation.Transform(p1);
				yield return new SpaceLine(h2.PhysicalCoordinates, p2.PhysicalCoordinates);
			}

			yield return new SpaceLine(Gamma.PhysicalCoordinates, H.PhysicalCoordinates);
			yield return new SpaceLine(Gamma.PhysicalCoordinates, N.PhysicalCoordinates);
			yield return new SpaceLine(Gamma.PhysicalCoordinates, P.PhysicalCoordinates);
			yield return new SpaceLine(H.PhysicalCoordinates, N.PhysicalCoordinates);
			yield return new SpaceLine(H.PhysicalCoordinates, P.PhysicalCoordinates);
			yield return new SpaceLine(N.PhysicalCoordinates, P.PhysicalCoordinates);
		}
	}
}
