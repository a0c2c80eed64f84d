/*
 * Computes a real singular value decomposition once, in the constructor, with ALGLIB's rmatrixsvd,
 * and keeps U, Sigma and V together with the input. PseudoInverse and PseudoDeterminant work only
 * from these stored factors, so an instance is a fixed result. The static overloads build a new
 * decomposition on every call.
 */
using Atomic.Libraries.Mathematics.LinearAlgebra.AlgLib;
using System;
using System.Linq;

namespace Atomic.Libraries.Mathematics.LinearAlgebra
{
    /// <summary>
    ///   Singular Value Decomposition.
    /// </summary>
    /// <remarks>
    /// <para>
    ///   The singular value decomposition is defined as follows. Suppose that A is an M-by-N 
    ///   matrix whose M is greater than or equal to N. Then, the unique singular value decomposition 
    ///   of A is given by: A = U * S * V<sup>T</sup>, where S is an N-by-N diagonal matrix, and U 
    ///   is an m-by-n unitary matrix; so that U<sup>T</sup> * U is the identity. V is an N-by-N 
    ///   unitary matrix, so that V<sup>T</sup> * V and V * V<sup>T</sup> and both equal to the
    ///   identity matrix. The diagonal elements of S are the singular values of matrix A.</para>
    /// </remarks>
    [Serializable]
    public sealed class SingularValueDecomposition
    {
        /// <summary>
        /// Row and column counts of the input; they fix the shape of D in PseudoInverse and the
        /// squareness check in PseudoDeterminant.
        /// </summary>
        int m, n;

        private SingularValueDecomposition(Matrix a)
        {
            m = a.Rows;
            n = a.Columns;

            double[,] array = a.ToArray();
            // The routine allocates these outputs itself. The arguments 2, 2, 2 request the full
            // m-by-m U and the full n-by-n VT and allow extra working memory, and w receives the
            // min(m, n) singular values.
            double[] w = null;
            double[,] u = null;
            double[,] vt = null;

            // Compute the singular value decomposition
            AlgLib.svd.rmatrixsvd(array, m, n, 2, 2, 2, ref w, ref u, ref vt);

            A = a;
            U = new Matrix(u);
            // The routine returns V transposed, so it is flipped back to keep A = U * Sigma * V^T.
            V = Matrix.Transpose(new Matrix(vt));
            Sigma = Matrix.Diagonal(w);
        }

        /// <summary>
        ///   Performs the singular value decomposition of a Matrix. 
        /// </summary>
        /// <param name="a">The input matrix.</param>
        /// <returns>A <see cref="SingularValueDecomposition"/> of the given <paramref name="a">matrix</paramref>.</returns>
        public static SingularValueDecomposition Decompose(Matrix a)
        {
            return new SingularValueDecomposition(a);
        }

        /// <summary>
        ///   Computes the pseudo-inverse using SVD.
        /// </summary>
        /// <returns>Matrix p = (A^T * A)^-1 * A^T</returns>
        public Matrix PseudoInverse()
        {
            // D is n-by-m with 1/σ on its diagonal. For m = 3, n = 2 and singular values 4 and 0,
            // it holds 0.25 at [0,0] and leaves [1,1] at zero, so a zero singular value adds
            // nothing instead of causing a division. V (2x2) * D (2x3) * U^T (3x3) then gives the
            // 2-by-3 result.
            double[,] D = new double[n, m];

            for (int i = 0; i < m && i < n; i++)
            {
                double singular_i = this.Sigma[i, i];
                if (singular_i != 0)
                    D[i, i] = 1.0d / singular_i;
            }
            return V * new Matrix(D) * Matrix.Transpose(U);
        }

        /// <summary>
        ///   Computes the pseudo-inverse using SVD.
        /// </summary>
        /// <param name="a">The matrix to compute the pseudo-inverse from.</param>
        /// <returns>Matrix p = (A^T * A)^-1 * A^T</returns>
        public static Matrix PseudoInverse(Matrix a)
        {
            // Decomposes afresh on every call, so keep an instance when more than one result is
            // needed.
            return Decompose(a).PseudoInverse();
        }

        /// <summary>
        ///   Computes the pseudo-determinant using SVD.
        /// </summary>
        public double PseudoDeterminant()
        {
            if (m != n)
                throw new ArgumentException("The pseudo-determinant is only defined for square matrices.");

            // Multiplies all the singular values, which gives the absolute value of the
            // determinant; for [[2,0],[0,-3]] the singular values are 3 and 2, giving 6.
            double det = 1;
            for (int i = 0; i < n; i++)
                det *= Sigma[i, i];
            return det;
        }

        /// <summary>
        ///   Computes the pseudo-determinant using SVD.
        /// </summary>
        /// <param name="a">The matrix to compute the pseudo-determinant from.</param>
        public static double PseudoDeterminant(Matrix a)
        {
            return Decompose(a).PseudoDeterminant();
        }



        /// <summary>
        ///   Gets the left singular vectors of the decomposition.
        /// </summary>
        public Matrix U
        {
            get;
            private set;
        }
        
        /// <summary>
        ///   Gets the rectangular diagonal matrix of singular values.
        /// </summary>
        public Matrix Sigma
        {
            get;
            private set;
        }

        /// <summary>
        ///   Gets the right singular vectors of the decomposition.
        /// </summary>
        public Matrix V
        {
            get;
            private set;
        }

        /// <summary>
        ///   Gets the matrix that this decomposition is applied to.
        /// </summary>
        public Matrix A
        {
            get;
            private set;
        }

    }
}
