using System;
using System.Diagnostics;
using System.Globalization;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting.PlanePlotting;
using Atomic.Libraries.Plotting.SpacePlotting;
using Atomic.Libraries.Plotting.Functions;

namespace Atomic.Structures
{
	/// <summary>
	/// Represents a hexagonal lattice.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class HexagonalLattice : Lattice
	{
		#region Constructors

		/// <summary>
		/// Creates a hexagonal lattice with the standard basis and given <c>a</c> and <c>c</c> parameters.
		/// </summary>
		public HexagonalLattice(double a, double c)
			: this(Basis.StandardBasis, a, c, SpaceMatrix.Identity)
		{
		}

		/// <summary>
		/// Creates a hexagonal lattice with the given basis, <c>a</c> and <c>c</c> parameters, internal transformation.
		/// </summary>
		public HexagonalLattice(Basis basis, double a, double c, SpaceMatrix transform)
			: this(
				  basis.Decompose(new Position(transform * new SpaceVector(1, 0, 0) * a)),
				  basis.Decompose(new Position(transform * new SpaceVector(0.5, Math.Sqrt(3) / 2, 0) * a)),
				  basis.Decompose(new Position(transform * new SpaceVector(0, 0, 1) * c)),
				  a, c, transform)
		{
		}
		
		/// <summary>
		/// Creates a hexagonal lattice with the given basis, <c>a</c> and <c>c</c> parameters, internal transformation.
		/// </summary>
		private HexagonalLattice(Position a, Position b, Position c, double a0, double c0, SpaceMatrix transform)
			: base(a, b, c)
		{
			if (a0 <= 0 || c0 <= 0)
				throw new ArgumentException();
			CheckOrthogonal(transform);
			
			A0 = a0;
			C0 = c0;
			Transform = transform;
			Gamma = new Position(this, SymmetryPoints.Gamma);
			A_ = new Position(this, SymmetryPoints.A);
			K = new Position(this, SymmetryPoints.K);
			H = new Position(this, SymmetryPoints.H);
			M = new Position(this, SymmetryPoints.M);
			L = new Position(this, SymmetryPoints.L);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Tries to parse a hexagonal lattice from the give gneeral lattice.
		/// </summary>
		/// <param name="basis">The basis in which to express the coordinates.</param>
		/// <param name="a">The first lattice vector of the given general lattice.</param>
		/// <param name="b">The second lattice vector of the given general lattice.</param>
		/// <param name="c">The third lattice vector of the given general lattice.</param>
		/// <param name="lattice">When this method completes, contains a hexagonal lattice, or null.</param>
		/// <returns>Returns true if a hexagonal lattice was successfully parsed.</returns>
		public static bool TryParse(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c, out Lattice lattice)
		{
			lattice = null;
			const double Tolerance = 1e-7;

			Lattice original = new Lattice(basis, a, b, c);
			double a0 = original.A.PhysicalCoordinates[0];
			double c0 = original.C.PhysicalCoordinates[2];
			if (a0 <= Tolerance || c0 <= Tolerance)
			{
				lattice = null;
				return false;
			}

			foreach (var transform in new[] { SpaceMatrix.Identity, new SpaceMatrix(1, -2 * Math.Sqrt(3) / 3, 0, 0, 1, 0, 0, 0, 1) })
			{
				lattice = new HexagonalLattice(basis, a0, c0, transform);
				if (SpaceMatrix.Norm(original.PhysicalMap - lattice.PhysicalMap) < Tolerance)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Creates and returns the reciprocal lattice of the lattice.
		/// </summary>
		protected override Lattice CreateReciprocalLattice()
		{
			return new HexagonalLattice(Basis.StandardBasis, 4 * Math.PI / (Math.Sqrt(3) * A0), 2 * Math.PI / C0, Transform * new SpaceMatrix(0.8660254037844385, -0.5, 0, -0.5, 1.4433756729740645, 0, 0, 0, 1));
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the <c>a</c> parameter of the hexagonal lattice.
		/// </summary>
		public double A0 { get; private set; }

		/// <summary>
		/// Gets the <c>c</c> parameter of the hexagonal lattice.
		/// </summary>
		public double C0 { get; private set; }

		/// <summary>
		/// Gets the transform applied to the hexagonal lattice.
		/// </summary>
		public SpaceMatrix Transform { get; private set; }

		#endregion

		#region Public properties
		
		/// <summary>
		/// The Γ symmetry point.
		/// </summary>
		public Position Gamma { get; private set; }
		
		/// <summary>
		/// The A symmetry point.
		/// </summary>
		public Position A_ { get; private set; }
		
		/// <summary>
		/// The K symmetry point.
		/// </summary>
		public Position K { get; private set; }

		/// <summary>
		/// The H symmetry point.
		/// </summary>
		public Position H { get; private set; }
		
		/// <summary>
		/// The M symmetry point.
		/// </summary>
		public Position M { get; private set; }

		/// <summary>
		/// The L symmetry point.
		/// </summary>
		public Position L { get; private set; }

		#endregion

		#region Symmetry points

		/// <summary>
		/// A list of hexagonal symmetry points.
		/// </summary>
		public static class SymmetryPoints
		{
			static SymmetryPoints()
			{
				Gamma = new SpaceVector(0, 0, 0);
				A = new SpaceVector(0, 0, 0.5);
				K = new SpaceVector(2 / 3.0, 1 / 3.0, 0);
				H = new SpaceVector(2 / 3.0, 1 / 3.0, 0.5);
				M = new SpaceVector(0.5, 0, 0);
				L = new SpaceVector(0.5, 0, 0.5);
			}

			/// <summary>
			/// The Γ symmetry point.
			/// </summary>
			public static SpaceVector Gamma { get; private set; }
			
			/// <summary>
			/// The A symmetry point.
			/// </summary>
			public static SpaceVector A { get; private set; }
			
			/// <summary>
			/// The K symmetry point.
			/// </summary>
			public static SpaceVector K { get; private set; }

			/// <summary>
			/// The H symmetry point.
			/// </summary>
			public static SpaceVector H { get; private set; }
			
			/// <summary>
			/// The M symmetry point.
			/// </summary>
			public static SpaceVector M { get; private set; }

			/// <summary>
			/// The L symmetry point.
			/// </summary>
			public static SpaceVector L { get; private set; }
		}

		#endregion

		#region Private properties

		/// <summary>
		/// Gets a string that is displayed by the debugger.
		/// </summary>
		private string DebuggerDisplay { get { return string.Format(CultureInfo.InvariantCulture, "hcp, A = ({0:f4}, {1:f4}, {2:f4}), B = ({3:f4}, {4:f4}, {5:f4}), C = ({6:f4}, {7:f4}, {8:f4})", A.PhysicalCoordinates.X, A.PhysicalCoordinates.Y, A.PhysicalCoordinates.Z, B.PhysicalCoordinates.X, B.PhysicalCoordinates.Y, B.PhysicalCoordinates.Z, C.PhysicalCoordinates.X, C.PhysicalCoordinates.Y, C.PhysicalCoordinates.Z); } }

		#endregion
	}
}
