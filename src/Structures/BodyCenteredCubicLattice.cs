/*
 * Models a body-centered cubic lattice of conventional edge a0, optionally rotated by an
 * orthogonal transform, through its three primitive vectors. Construction also fixes the
 * high-symmetry points Gamma, X, W, K, U, L and Xp as positions in this lattice, using the
 * fractional coordinates in SymmetryPoints. The reciprocal lattice is face-centered cubic.
 * PlotWignerSeitzCell combines the symmetry points with the space group of a single-site structure
 * to draw the cell's edges and the labelled paths between the points.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting.SpacePlotting;
using Atomic.Structures.Symmetries;

#endregion

namespace Atomic.Structures
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class BodyCenteredCubicLattice : Lattice
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="BodyCenteredCubicLattice"/> class.
        /// </summary>
        /// <param name="a">a.</param>
        public BodyCenteredCubicLattice(double a)
            : this(Structures.Basis.StandardBasis, a, SpaceMatrix.Identity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BodyCenteredCubicLattice"/> class.
        /// </summary>
        /// <param name="basis">The basis.</param>
        /// <param name="a">A.</param>
        /// <param name="transform">transform.</param>
        public BodyCenteredCubicLattice(Basis basis, double a, SpaceMatrix transform)
            : this(basis.Decompose(new Position(transform * new SpaceVector(-0.5, +0.5, +0.5))) * a,
                basis.Decompose(new Position(transform * new SpaceVector(+0.5, -0.5, +0.5))) * a,
                basis.Decompose(new Position(transform * new SpaceVector(+0.5, +0.5, -0.5))) * a, a, transform)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BodyCenteredCubicLattice"/> class.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <param name="c">The c.</param>
        /// <param name="a0">a.</param>
        /// <param name="transform">transform.</param>
        private BodyCenteredCubicLattice(Position a, Position b, Position c, double a0, SpaceMatrix transform)
            : base(a, b, c)
        {
            // a0 must be positive; a zero or negative edge throws before anything is stored.
            if (a0 <= 0)
                throw new ArgumentException();

            // Checked against the same transform that already produced the primitive vectors
            // passed to the base class.
            CheckOrthogonal(transform);

            // The primitive vectors are a0 times (-1/2, 1/2, 1/2), (1/2, -1/2, 1/2) and (1/2, 1/2,
            // -1/2) after the transform; with a0 = 2 and the identity transform, A is (-1, 1, 1).
            A0 = a0;
            Transform = transform;

            // The points are built after the base vectors exist, as fractional positions in this
            // lattice. For example, X = 0.5 A + 0.5 C, which with the identity transform is a0
            // times (0, 0.5, 0).
            Gamma = new Position(this, SymmetryPoints.Gamma);
            X = new Position(this, SymmetryPoints.X);
            W = new Position(this, SymmetryPoints.W);
            K = new Position(this, SymmetryPoints.K);
            U = new Position(this, SymmetryPoints.U);
            L = new Position(this, SymmetryPoints.L);
            Xp = new Position(this, SymmetryPoints.Xp);
        }

        #endregion

        /// <summary>
        /// Parses the specified basis.
        /// </summary>
        /// <param name="basis">The basis.</param>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <param name="c">The c.</param>
        /// <param name="lattice">The lattice.</param>
        /// <returns></returns>
        public static bool TryParse(Basis basis, SpaceVector a, SpaceVector b, SpaceVector c, out Lattice lattice)
        {
            // The basic issues are knowing:
            //      Whether the cell is rotated.
            //      Whether the cell is diagonal means if the (0,1,1), (1,0,1), and (1,1,0) directions are equal.
            // As far as knowing the graphical representation, the atomistic structure will suffice.

            lattice = null;

            const double tolerance = 1e-7;

            // Each primitive vector is a0 √3 / 2 long, so the norm of the map is 3 a0 / 2.
            Lattice l = new Lattice(basis, a, b, c);
            double a0 = SpaceMatrix.Norm(l.PhysicalMap) / 1.5;

            if (a0 <= tolerance) // Can't be negative or zero.
                return false;

            foreach (SpaceMatrix m in new SpaceMatrix[] { SpaceMatrix.Identity, new SpaceMatrix(0, 0, 1, 0, 1, 0, -1, 0, 0), new SpaceMatrix(0, 0, 1, 1, 0, 0, 0, 1, 0) })
            {
                lattice = new BodyCenteredCubicLattice(basis, a0, m);
                if (SpaceMatrix.Norm(l.PhysicalMap - lattice.PhysicalMap) < tolerance)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public static class SymmetryPoints
        {
            /// <summary>
            /// Initializes static members of the <see cref="SymmetryPoints"/> class.
            /// </summary>
            static SymmetryPoints()
            {
                // Coordinates are fractions along the primitive vectors A, B and C and are shared
                // by every instance.
                Gamma = new SpaceVector(0, 0, 0);
                X = new SpaceVector(0.5, 0, 0.5);
                W = new SpaceVector(0.5, 0.25, 0.75);
                K = new SpaceVector(0.375, 0.375, 0.75);
                U = new SpaceVector(0.625, 0.25, 0.625);
                L = new SpaceVector(0.5, 0.5, 0.5);
                // Xp is X reflected through W: W - X = (0, 0.25, 0.25), so Xp = (0.5, 0.5, 1.0).
                Xp = W + (W - X);
            }

            /// <summary>
            /// Gets the gamma.
            /// </summary>
            /// <value>The gamma.</value>
            public static SpaceVector Gamma { get; private set; }

            ///<summary>
            ///Gets the X.
            ///</summary>
            ///<value>The X.</value>
            public static SpaceVector X { get; private set; }

            ///<summary>
            ///Gets the W.
            ///</summary>
            ///<value>The W.</value>
            public static SpaceVector W { get; private set; }

            ///<summary>
            ///Gets the K.
            ///</summary>
            ///<value>The K.</value>
            public static SpaceVector K { get; private set; }

            ///<summary>
            ///Gets the U.
            ///</summary>
            ///<value>The U.</value>
            public static SpaceVector U { get; private set; }

            ///<summary>
            ///Gets the L.
            ///</summary>
            ///<value>The L.</value>
            public static SpaceVector L { get; private set; }

            ///<summary>
            ///Gets the xp.
            ///</summary>
            ///<value>The xp.</value>
            public static SpaceVector Xp { get; private set; }
        }

        /// <summary>
        /// Creates the reciprocal lattice.
        /// </summary>
        /// <returns></returns>
        protected override Lattice CreateReciprocalLattice()
        {
            // The reciprocal of a body-centered cubic lattice with edge A0 is face-centered cubic
            // with edge 4π/A0, kept in the same parent basis and transform; A0 = 2 gives an edge
            // of 2π.
            return new FaceCenteredCubicLattice(ParentBasis, 4.0 * Math.PI / A0, Transform);
        }

        /// <summary>
        /// Gets a0.
        /// </summary>
        /// <value>A0.</value>
        public double A0 { get; private set; }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        /// <value>The transform.</value>
        public SpaceMatrix Transform { get; private set; }

        /// <summary>
        /// Gets the gamma.
        /// </summary>
        /// <value>The gamma.</value>
        public Position Gamma { get; private set; }

        /// <summary>
        /// Gets the X.
        /// </summary>
        /// <value>X.</value>
        public Position X { get; private set; }

        /// <summary>
        /// Gets the W.
        /// </summary>
        /// <value>W.</value>
        public Position W { get; private set; }

        /// <summary>
        /// Gets the K.
        /// </summary>
        /// <value>K.</value>
        public Position K { get; private set; }

        /// <summary>
        /// Gets the U.
        /// </summary>
        /// <value>U.</value>
        public Position U { get; private set; }

        /// <summary>
        /// Gets the L.
        /// </summary>
        /// <value>L.</value>
        public Position L { get; private set; }

        /// <summary>
        /// Gets the xp.
        /// </summary>
        /// <value>Xp.</value>
        public Position Xp { get; private set; }

        /// <summary>
        /// Plots the wigner seitz cell.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ISpacePlot> PlotWignerSeitzCell()
        {
            // The cell edges start from one corner, W, and the two edges leaving it. They end at
            // p1 = 2K - W = (0.25, 0.5, 0.75) and p2 = 2U - W = (0.75, 0.25, 0.5), which are W
            // reflected through K and through U. The iterator is lazy, so the space group is
            // rebuilt each time the result is enumerated.
            Position p0 = new Position(this, W.Coordinates);
            Position p1 = new Position(this, W.Coordinates + 2 * (K.Coordinates - W.Coordinates));
            Position p2 = new Position(this, W.Coordinates + 2 * (U.Coordinates - W.Coordinates));

            // A structure with a single vacancy at the origin has the full point symmetry of the
            // lattice. Applying each of its operations to the two edges therefore covers every
            // equivalent edge of the cell, and the same edge may be yielded more than once.
            foreach (var operation in new Structure(this).Add(Atom.Vacancy, SpaceVector.Zero).SpaceGroup.SymmetryOperations)
            {
                Position q0 = operation.Transform(p0);
                Position q1 = operation.Transform(p1);
                Position q2 = operation.Transform(p2);

                yield return new SpaceLine(q0.PhysicalCoordinates, q1.PhysicalCoordinates);
                yield return new SpaceLine(q0.PhysicalCoordinates, q2.PhysicalCoordinates);
            }

            // After the cell edges come the segments that join the labelled points, in physical
            // coordinates.
            yield return new SpaceLine(Gamma.PhysicalCoordinates, L.PhysicalCoordinates);
            yield return new SpaceLine(Gamma.PhysicalCoordinates, K.PhysicalCoordinates);
            yield return new SpaceLine(Gamma.PhysicalCoordinates, X.PhysicalCoordinates);
            yield return new SpaceLine(X.PhysicalCoordinates, W.PhysicalCoordinates);
            yield return new SpaceLine(K.PhysicalCoordinates, W.PhysicalCoordinates);
            yield return new SpaceLine(L.PhysicalCoordinates, W.PhysicalCoordinates);
            yield return new SpaceLine(L.PhysicalCoordinates, U.PhysicalCoordinates);
            yield return new SpaceLine(X.PhysicalCoordinates, U.PhysicalCoordinates);
            yield return new SpaceLine(W.PhysicalCoordinates, U.PhysicalCoordinates);
            yield return new SpaceLine(K.PhysicalCoordinates, L.PhysicalCoordinates);
        }

        /// <summary>
        /// Shows the three primitive vectors in physical coordinates to four decimals, formatted
        /// with the invariant culture.
        /// </summary>
        private string DebuggerDisplay
        {
            get { return string.Format(CultureInfo.InvariantCulture, "bcc, A = ({0:f4}, {1:f4}, {2:f4}), B = ({3:f4}, {4:f4}, {5:f4}), C = ({6:f4}, {7:f4}, {8:f4})", A.PhysicalCoordinates.X, A.PhysicalCoordinates.Y, A.PhysicalCoordinates.Z, B.PhysicalCoordinates.X, B.PhysicalCoordinates.Y, B.PhysicalCoordinates.Z, C.PhysicalCoordinates.X, C.PhysicalCoordinates.Y, C.PhysicalCoordinates.Z); }
        }
    }
}
