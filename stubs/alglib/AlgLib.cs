/*
 * Stand-in for the ALGLIB routines that the library's linear algebra calls (ALGLIB itself is not
 * served by any package registry here). Only the routines and types that the callers use are
 * here, with ALGLIB's calling conventions; each hands the work to MathNet.Numerics.
 */
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;
using NComplex = System.Numerics.Complex;

namespace Atomic.Libraries.Mathematics.LinearAlgebra.AlgLib
{
	public static class AP
	{
		/// <summary>
		/// A complex number x + i y.
		/// </summary>
		public struct Complex
		{
			public double x, y;

			public Complex(double x, double y)
			{
				this.x = x;
				this.y = y;
			}
		}
	}

	public static class svd
	{
		/// <summary>
		/// Singular value decomposition A = U diag(w) VT of the m-by-n matrix a, singular values
		/// in descending order; uneeded and vtneeded 2 ask for the full U and VT.
		/// </summary>
		public static bool rmatrixsvd(double[,] a, int m, int n, int uneeded, int vtneeded, int additionalmemory, ref double[] w, ref double[,] u, ref double[,] vt)
		{
			var result = Matrix<double>.Build.DenseOfArray(a).Svd(true);
			w = result.S.ToArray();
			u = result.U.ToArray();
			vt = result.VT.ToArray();
			return true;
		}
	}

	public static class trfac
	{
		/// <summary>
		/// Cholesky factor of the symmetric positive-definite matrix held in one triangle of a,
		/// written over that triangle: A = L L^T (isupper false) or A = U^T U (isupper true).
		/// Returns false when the matrix is not positive-definite.
		/// </summary>
		public static bool spdmatrixcholesky(ref double[,] a, int n, bool isupper)
		{
			Matrix<double> factor;
			try
			{
				factor = Symmetric(a, n, isupper).Cholesky().Factor;
			}
			catch (ArgumentException)
			{
				return false;
			}
			Store(ref a, isupper ? factor.Transpose() : factor, isupper);
			return true;
		}

		internal static Matrix<double> Symmetric(double[,] a, int n, bool isupper)
		{
			return Matrix<double>.Build.Dense(n, n, (i, j) => (i <= j) == isupper || i == j ? a[i, j] : a[j, i]);
		}

		internal static Matrix<double> Factor(double[,] a, int n, bool isupper)
		{
			return Matrix<double>.Build.Dense(n, n, (i, j) => i < j ? 0.0 : (isupper ? a[j, i] : a[i, j]));
		}

		internal static void Store(ref double[,] a, Matrix<double> b, bool isupper)
		{
			for (int i = 0; i < b.RowCount; i++)
				for (int j = 0; j < b.ColumnCount; j++)
					if ((i <= j) == isupper || i == j)
						a[i, j] = b[i, j];
		}
	}

	public static class matdet
	{
		/// <summary>
		/// Determinant of a matrix from its Cholesky factor.
		/// </summary>
		public static double spdmatrixcholeskydet(ref double[,] a, int n)
		{
			double det = 1;
			for (int i = 0; i < n; i++)
				det *= a[i, i] * a[i, i];
			return det;
		}
	}

	public static class matinv
	{
		public class matinvreport
		{
		}

		/// <summary>
		/// Inverse of a symmetric positive-definite matrix from its Cholesky factor, written over
		/// the factor's triangle; info is 1 on success.
		/// </summary>
		public static void spdmatrixcholeskyinverse(ref double[,] a, int n, bool isupper, ref int info, ref matinvreport rep)
		{
			var linv = trfac.Factor(a, n, isupper).Inverse();
			trfac.Store(ref a, linv.Transpose() * linv, isupper);
			info = 1;
		}
	}

	public static class evd
	{
		/// <summary>
		/// Eigenvalues d, ascending, and eigenvectors, the columns of z, of the symmetric matrix
		/// held in one triangle of a.
		/// </summary>
		public static bool smatrixevd(double[,] a, int n, int zneeded, bool isupper, ref double[] d, ref double[,] z)
		{
			var result = trfac.Symmetric(a, n, isupper).Evd(Symmetricity.Symmetric);
			int[] order = Order(result.EigenValues.Select(e => e.Real).ToArray());
			d = order.Select(k => result.EigenValues[k].Real).ToArray();
			var vectors = result.EigenVectors;
			z = new double[n, n];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
					z[i, j] = vectors[i, order[j]];
			return true;
		}

		/// <summary>
		/// Eigenvalues d, ascending, and eigenvectors, the columns of z, of the Hermitian matrix
		/// held in one triangle of a.
		/// </summary>
		public static bool hmatrixevd(AP.Complex[,] a, int n, int zneeded, bool isupper, ref double[] d, ref AP.Complex[,] z)
		{
			var h = Matrix<NComplex>.Build.Dense(n, n, (i, j) => (i <= j) == isupper || i == j
				? new NComplex(a[i, j].x, a[i, j].y) : NComplex.Conjugate(new NComplex(a[j, i].x, a[j, i].y)));
			var result = h.Evd(Symmetricity.Hermitian);
			int[] order = Order(result.EigenValues.Select(e => e.Real).ToArray());
			d = order.Select(k => result.EigenValues[k].Real).ToArray();
			var vectors = result.EigenVectors;
			z = new AP.Complex[n, n];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
					z[i, j] = new AP.Complex(vectors[i, order[j]].Real, vectors[i, order[j]].Imaginary);
			return true;
		}

		private static int[] Order(double[] values)
		{
			return Enumerable.Range(0, values.Length).OrderBy(k => values[k]).ToArray();
		}
	}
}
