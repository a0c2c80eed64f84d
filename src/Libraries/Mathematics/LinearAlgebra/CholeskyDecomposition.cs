/*
 * Factors a symmetric positive-definite matrix with ALGLIB's Cholesky routine and uses that one
 * lower-triangular factor for both results. The determinant is read from the factor, and then the
 * inversion overwrites the factor in place. Only a lower triangle is produced, so the final loop
 * mirrors it into the upper half.
 */
using System;
namespace Atomic.Libraries.Mathematics.LinearAlgebra
{
    /// <summary>
    ///   Cholesky Matrix Decomposition.
    /// </summary>
    /// 
    /// <remarks>
    ///   <para>
    ///   The Cholesky Matrix Decomposition is a special case of the LU decomposition in
    ///   which the original matrix A is decomposed in two parts in such a way that the
    ///   following holds true: A = L * L<sup>T</sup>.</para>
    ///   
    ///   <para>
    ///   This specific version will fail if a matrix which is not positive-definite is
    ///   provided.
    ///   </para>
    /// </remarks>
    public sealed class CholeskyDecomposition
    {
        private CholeskyDecomposition()
        {
        }

        /// <summary>
        ///   Computes the inverse and determinant of a square, symmetric and positive definite matrix.
        /// </summary>
        /// <param name="matrix">The matrix of which to compute the inverse and determinant.</param>
        /// <param name="inverse">The computed inverse matrix.</param>
        /// <param name="determinant">The computed determinant.</param>
        public static void InverseDeterminant(Matrix matrix, out Matrix inverse, out double determinant)
        {
            int n = matrix.Rows;

            if (matrix.Columns != n)
                throw new ArgumentException("The matrix is not a square matrix.");

            // Working copy that the factorization, and later the inversion, overwrite in place;
            // only its lower triangle holds meaningful values.
            double[,] lu = matrix.ToArray();
            bool success = AlgLib.trfac.spdmatrixcholesky(ref lu, n, false);

            // Fails when the matrix is not positive-definite, e.g. [[1,2],[2,1]], whose
            // determinant is -3.
            if (!success)
                throw new ArithmeticException();


            // Compute determinant
            determinant = AlgLib.matdet.spdmatrixcholeskydet(ref lu, n);
            // Compute the inverse
            int info = 0;
            // The determinant had to be taken first, because this inversion replaces the factor
            // held in lu.
            AlgLib.matinv.matinvreport rep = new AlgLib.matinv.matinvreport();
            AlgLib.matinv.spdmatrixcholeskyinverse(ref lu, n, false, ref info, ref rep);

            // Copies each lower entry [j,i] across the diagonal so the returned inverse is full
            // and symmetric; for n = 3 this fills [0,1], [0,2] and [1,2].
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                    lu[i, j] = lu[j, i];
            }

            inverse = new Matrix(lu);
        }
    }
}
