/*
 * Computes the eigenvalues and eigenvectors of a real symmetric matrix with ALGLIB's smatrixevd.
 * Every Decompose overload ends in the out-parameter version, which checks that the matrix is
 * square, copies its upper triangle into a plain array, runs the routine and wraps the outputs as
 * a Vector and a Matrix. The instance overloads keep these results in private fields, which
 * read-only properties expose.
 */
using System;
using Atomic.Libraries.Mathematics.LinearAlgebra.AlgLib;

namespace Atomic.Libraries.Mathematics.LinearAlgebra
{
    /// <summary>
    ///   Eigenvalue decomposition.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///   The eigenvalue decomposition is defined as follows, given
    ///   a non-singular matrix A of order <c>n</c>, the eigenvalue
    ///   decomposition is the set of scalars X = {x<sub>1</sub>,
    ///   x<sub>2</sub>, ..., x<sub>n</sub>} and a set of nonzero
    ///   vectors v<sub>n</sub>, v<sub>2</sub>, ..., v<sub>n</sub>
    ///   that satisfy the linear system of equations:</para>
    ///   
    ///   <code>
    ///         A * v<sub>i</sub> = x<sub>i</sub> * v<sub>i</sub>,
    ///     
    ///   for <c>i = 1, ..., n</c>.
    /// </code>   
    /// 
    /// <para>
    ///   The set of scalars <c>x<sub>i</sub></c> are known as
    ///   the <b>eigenvalues</b>, and the vectors <c>v<sub>i</sub></c>
    ///   are known as the <b>eigenvectors</b>.</para>
    /// </remarks>
    [Serializable]
    public sealed class EigenvalueDecomposition
    {
        /// <summary>
        /// Entry k is the eigenvalue whose eigenvector is column k of eigenvectors.
        /// </summary>
        private Vector eigenvalues;
        private Matrix eigenvectors;

        private EigenvalueDecomposition()
        {
        }


        /// <summary>
        ///  Performs the eigenvalue decomposition of a real square symmetric matrix.
        /// </summary>
        /// <param name="a">The input matrix.</param>
        public static EigenvalueDecomposition Decompose(Matrix a)
        {
            EigenvalueDecomposition result = new EigenvalueDecomposition();
            Decompose(a, out result.eigenvalues, out result.eigenvectors);
            return result;
        }

        /// <summary>
        ///  Performs the eigenvalue decomposition of a real square symmetric matrix.
        /// </summary>
        /// <param name="a">The input matrix.</param>
        public static EigenvalueDecomposition Decompose(double[,] a)
        {
            // Wraps the array in a Matrix, so validation and copying follow a single path.
            return Decompose(new Matrix(a));
        }

        /// <summary>
        ///  Performs the eigenvalue decomposition of a real square symmetric matrix.
        /// </summary>
        /// <param name="a">The input matrix.</param>
        /// <param name="eigenvalues">The vector of computed eigenvalues.</param>
        /// <param name="eigenvectors">A matrix whose columns will be eigenvectors.</param>
        public static void Decompose(Matrix a, out Vector eigenvalues, out Matrix eigenvectors)
        {
            int dim = a.Rows;

            if (a.Columns != dim)
                throw new ArgumentException("Matrix isn't a square matrix.");

            double[,] mA = new double[dim, dim];
            // Copies the upper triangle, including the diagonal, and leaves the lower part of mA
            // at zero. Entries of a below the diagonal are never read, so with a[0,1] = 2 and
            // a[1,0] = 7 the matrix decomposed is [[a00, 2], [2, a11]].
            for (int i = 0; i < dim; i++)
                for (int j = i; j < dim; j++)
                    mA[i, j] = a[i, j];

            double[] w = new double[dim];
            double[,] mZ = new double[dim, dim];
            // The argument 1 requests eigenvectors too, and true tells the routine to read the
            // upper triangle of mA, matching the copy above.
            evd.smatrixevd(mA, dim, 1, true, ref w, ref mZ);

            eigenvalues = new Vector(w);
            // Each column of mZ is one eigenvector, in the same order as the values in w.
            eigenvectors = new Matrix(mZ);
        }


        /// <summary>
        ///   Gets the eigenvalues computed by the eigenvalue decomposition.
        /// </summary>
        public Vector Eigenvalues
        {
            get { return eigenvalues; }
        }

        /// <summary>
        ///   Gets a matrix where each column is an eigenvector corresponding
        ///   to the eigenvalues computed by the eigenvalue decomposition.
        /// </summary>
        public Matrix Eigenvectors
        {
            get { return eigenvectors; }
        }
    }
}
