/*
 * Computes the eigenvalues and eigenvectors of a Hermitian complex matrix through ALGLIB's
 * hmatrixevd. The input's upper triangle is copied into ALGLIB's complex type, and the routine
 * returns real eigenvalues and a matrix of eigenvectors. These are then converted back into the
 * library's Vector and ComplexMatrix. The instance Decompose overloads store the results in
 * private fields, which the read-only properties expose.
 */
using Atomic.Libraries.Mathematics.LinearAlgebra.AlgLib;
using System;
namespace Atomic.Libraries.Mathematics.LinearAlgebra
{
    /// <summary>
    ///   Eigenvalue decomposition of a complex matrix.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///   For an introduction to the eigenvalue decomposition, please see
    ///   the <see cref="EigenvalueDecomposition"/> class. The following is
    ///   just a reimplementation of the same functionality as above for complex
    ///   numbers.</para>
    /// </remarks>
    [Serializable]
    public sealed class ComplexEigenvalueDecomposition
    {
        /// <summary>
        /// Real-valued, because the eigenvalues of a Hermitian matrix are always real.
        /// </summary>
        private Vector eigenvalues;
        private ComplexMatrix eigenvectors;

        private ComplexEigenvalueDecomposition()
        {
        }

        /// <summary>
        ///   Performs the eigenvalue decomposition of a square matrix. 
        /// </summary>
        /// <param name="a">The input matrix.</param>
        public static ComplexEigenvalueDecomposition Decompose(ComplexMatrix a)
        {
            // The fields are filled directly through out arguments, so no public constructor is
            // needed.
            ComplexEigenvalueDecomposition result = new ComplexEigenvalueDecomposition();
            Decompose(a, out result.eigenvalues, out result.eigenvectors);
            return result;
        }

        /// <summary>
        ///   Performs the eigenvalue decomposition of a square matrix. 
        /// </summary>
        /// <param name="a">The input matrix.</param>
        public static ComplexEigenvalueDecomposition Decompose(Complex[,] a)
        {
            return Decompose(new ComplexMatrix(a));
        }

        /// <summary>
        ///   Performs the eigenvalue decomposition of a square matrix. 
        /// </summary>
        /// <param name="a">The input matrix.</param>
        /// <param name="eigenvalues">The vector of computed eigenvalues.</param>
        /// <param name="eigenvectors">A matrix whose columns will be eigenvectors.</param>
        public static void Decompose(ComplexMatrix a,
            out Vector eigenvalues, out ComplexMatrix eigenvectors)
        {
            int dim = a.Rows;

            if (a.Columns != dim)
                throw new ArgumentException("Matrix isn't a square matrix.");

            // Convert matrix into an internal format
            AP.Complex[,] mA = new AP.Complex[dim, dim];

            // Only the upper triangle (j >= i) is copied, and passing true below tells the routine
            // to read that half. Entries below the diagonal are never read, so the input is
            // treated as Hermitian whatever they hold; for example, an input with a[0,1] = 2+i and
            // a[1,0] = 5 is decomposed as if a[1,0] were 2-i.
            for (int i = 0; i < dim; i++)
            {
                for (int j = i; j < dim; j++)
                    mA[i, j] = new AP.Complex(Complex.Re(a[i, j]), Complex.Im(a[i, j]));
            }


            // Compute the decomposition
            double[] w = new double[dim];
            AP.Complex[,] mZ = new AP.Complex[dim, dim];
            // The argument 1 asks for eigenvectors as well as eigenvalues; w receives the
            // eigenvalues, and column k of mZ receives the eigenvector for w[k].
            evd.hmatrixevd(mA, dim, 1, true, ref w, ref mZ);

            // Convert back into managed structures

            Complex[,] vectors = new Complex[dim, dim];
            // Copies every entry of mZ, both halves, because the eigenvector matrix is full rather
            // than triangular.
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                    vectors[i, j] = new Complex(mZ[i, j].x, mZ[i, j].y);
            }

            // return the eigen values and vectors
            eigenvalues = new Vector(w);
            eigenvectors = new ComplexMatrix(vectors);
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
        public ComplexMatrix Eigenvectors
        {
            get { return eigenvectors; }
        }
    }
}
