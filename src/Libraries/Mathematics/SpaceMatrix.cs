using System;
using System.Diagnostics;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// A 3-by-3 matrix.
	/// </summary>
	[Serializable]
	[DebuggerStepThrough]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public sealed class SpaceMatrix
	{
		#region Constructors

		/// <summary>
		/// Creates a matrix with the given entries.
		/// </summary>
		public SpaceMatrix(double a11, double a12, double a13,
		                   double a21, double a22, double a23,
		                   double a31, double a32, double a33)
			: this(new Matrix(new double[,] { { a11, a12, a13 }, { a21, a22, a23 }, { a31, a32, a33 } }))
		{
		}

		/// <summary>
		/// Creates a matrix using the given column vectors.
		/// </summary>
		public SpaceMatrix(SpaceVector a1, SpaceVector a2, SpaceVector a3)
			: this(a1.X, a2.X, a3.X,
			       a1.Y, a2.Y, a3.Y,
			       a1.Z, a2.Z, a3.Z)
		{
		}

		/// <summary>
		/// Creates a matrix with the given entries.
		/// </summary>
		public SpaceMatrix(double[,] entries)
			: this(new Matrix(entries))
		{
			if (entries.GetLength(0) != 3 || entries.GetLength(1) != 3)
				throw new ArgumentException("Invalid size.");
		}

		/// <summary>
		/// Creates a matrix with the given inner matrix.
		/// </summary>
		private SpaceMatrix(Matrix inner)
		{
			this.inner = inner;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Initializes the static fields.
		/// </summary>
		static SpaceMatrix()
		{
			Zero = new SpaceMatrix(0, 0, 0, 0, 0, 0, 0, 0, 0);
			Identity = new SpaceMatrix(1, 0, 0, 0, 1, 0, 0, 0, 1);
		}

		#endregion

		#region Basic methods

		/// <summary>
		/// Gets the string representation of the matrix.
		/// </summary>
		public override string ToString()
		{
			return inner.ToString();
		}

		/// <summary>
		/// Checks whether a matrix is equal to another.
		/// </summary>
		public bool Equals(SpaceMatrix other)
		{
			if (object.ReferenceEquals(other, null))
				return false;
			return this.inner == other.inner;
		}

		/// <summary>
		/// Checks whether a matrix is equal to another.
		/// </summary>
		public override bool Equals(object other)
		{
			return Equals(other as SpaceMatrix);
		}

		/// <summary>
		/// Gets the hash code for a matrix.
		/// </summary>
		public override int GetHashCode()
		{
			return inner.GetHashCode();
		}

		/// <summary>
		/// Gets the transpose of a matrix.
		/// </summary>
		public static SpaceMatrix Transpose(SpaceMatrix a)
		{
			return new SpaceMatrix(Matrix.Transpose(a.inner));
		}

		/// <summary>
		/// Computes the Frobenius norm of a matrix.
		/// </summary>
		public static double Norm(SpaceMatrix a)
		{
			return Matrix.Norm(a.inner);
		}

		/// <summary>
		/// Computes the inverse of a matrix.
		/// </summary>
		public static SpaceMatrix Inverse(SpaceMatrix a)
		{
			SpaceMatrix ainv;
			if (!TryInverse(a, out ainv))
				throw new ArithmeticException("The matrix is singular.");
			return ainv;
		}

		/// <summary>
		/// Tries to compute the inverse of a matrix.
		/// </summary>
		public static bool TryInverse(SpaceMatrix a, out SpaceMatrix ainv)
		{
			double det;
			InverseDeterminant(a, out ainv, out det);
			return ainv != null;
		}

		/// <summary>
		/// Computes the determinant of a matrix.
		/// </summary>
		public static double Determinant(SpaceMatrix a)
		{
			SpaceMatrix b;
			double det;
			InverseDeterminant(a, out b, out det);
			return det;
		}

		/// <summary>
		/// Computes the inverse and determinant of a matrix simultaneously.
		/// </summary>
		private static void InverseDeterminant(SpaceMatrix a, out SpaceMatrix ainv, out double adet)
		{
			var a00 = a[0, 0];
			var a01 = a[0, 1];
			var a02 = a[0, 2];
			var a10 = a[1, 0];
			var a11 = a[1, 1];
			var a12 = a[1, 2];
			var a20 = a[2, 0];
			var a21 = a[2, 1];
			var a22 = a[2, 2];

			adet = a00 * a11 * a22 + a01 * a12 * a20 + a02 * a10 * a21 - a00 * a12 * a21 - a01 * a10 * a22 - a02 * a11 * a20;
			if (adet != 0)
				ainv = new SpaceMatrix(new Matrix(new double[,] { { (a11 * a22 - a12 * a21) / adet, (a02 * a21 - a01 * a22) / adet, (a01 * a12 - a02 * a11) / adet }, { (a12 * a20 - a10 * a22) / adet, (a00 * a22 - a02 * a20) / adet, (a02 * a10 - a00 * a12) / adet }, { (a10 * a21 - a11 * a20) / adet, (a01 * a20 - a00 * a21) / adet, (a00 * a11 - a01 * a10) / adet } }));
			else
				ainv = null;
		}

		#endregion
		
		#region Static properties

		/// <summary>
		/// Gets the zero matrix.
		/// </summary>
		public static SpaceMatrix Zero { get; private set; }
		
		/// <summary>
		/// Gets the identity matrix.
		/// </summary>
		public static SpaceMatrix Identity { get; private set; }
		
		#endregion

		#region Public indexers

		/// <summary>
		/// Gets the (i, j)th entry of the matrix.
		/// </summary>
		public double this[int row, int column]
		{
			get { return inner[row, column]; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the first column of the matrix.
		/// </summary>
		public SpaceVector A1
		{
			get
			{
				if (a1 == null)
					a1 = new SpaceVector(inner[0, 0], inner[1, 0], inner[2, 0]);
				return a1;
			}
		}

		/// <summary>
		/// Gets the second column of the matrix.
		/// </summary>
		public SpaceVector A2
		{
			get
			{
				if (a2 == null)
					a2 = new SpaceVector(inner[0, 1], inner[1, 1], inner[2, 1]);
				return a2;
			}
		}
		
		/// <summary>
		/// Gets the third column of the matrix.
		/// </summary>
		public SpaceVector A3
		{
			get
			{
				if (a3 == null)
					a3 = new SpaceVector(inner[0, 2], inner[1, 2], inner[2, 2]);
				return a3;
			}
		}

		#endregion

		#region Private properties

		/// <summary>
		/// Gets a string that is displayed by the debugger.
		/// </summary>
		private string DebuggerDisplay { get { return ToString(); } }

		#endregion
		
		#region Operators

		/// <summary>
		/// Adds two matrices.
		/// </summary>
		public static SpaceMatrix operator +(SpaceMatrix a, SpaceMatrix b)
		{
			return new SpaceMatrix(a.inner + b.inner);
		}
		
		/// <summary>
		/// Adds a scalar to each entry of a matrix.
		/// </summary>
		public static SpaceMatrix operator +(SpaceMatrix a, double t)
		{
			return new SpaceMatrix(a.inner + t);
		}
		
		/// <summary>
		/// Adds a scalar to each entry of a matrix.
		/// </summary>
		public static SpaceMatrix operator +(double t, SpaceMatrix a)
		{
			return new SpaceMatrix(t + a.inner);
		}
		
		/// <summary>
		/// Negates a matrix.
		/// </summary>
		public static SpaceMatrix operator -(SpaceMatrix a)
		{
			return new SpaceMatrix(-a.inner);
		}
		
		/// <summary>
		/// Subtracts a matrix from another.
		/// </summary>
		public static SpaceMatrix operator -(SpaceMatrix a, SpaceMatrix b)
		{
			return new SpaceMatrix(a.inner - b.inner);
		}
		
		/// <summary>
		/// Subtracts a scalar from each entry of a matrix.
		/// </summary>
		public static SpaceMatrix operator -(SpaceMatrix a, double t)
		{
			return new SpaceMatrix(a.inner - t);
		}
		
		/// <summary>
		/// Subtracts each entry of a matrix from a scalar.
		/// </summary>
		public static SpaceMatrix operator -(double t, SpaceMatrix a)
		{
			return new SpaceMatrix(t - a.inner);
		}
		
		/// <summary>
		/// Multiplies a matrix by another.
		/// </summary>
		public static SpaceMatrix operator *(SpaceMatrix a, SpaceMatrix b)
		{
			return new SpaceMatrix(a.inner * b.inner);
		}

		/// <summary>
		/// Multiplies each entry of a matrix by a scalar.
		/// </summary>
		public static SpaceMatrix operator *(SpaceMatrix a, double t)
		{
			return new SpaceMatrix(a.inner * t);
		}
		
		/// <summary>
		/// Multiplies each entry of a matrix by a scalar.
		/// </summary>
		public static SpaceMatrix operator *(double t, SpaceMatrix a)
		{
			return new SpaceMatrix(t * a.inner);
		}

		/// <summary>
		/// Divides each entry of a matrix by a scalar.
		/// </summary>
		public static SpaceMatrix operator /(SpaceMatrix a, double t)
		{
			return new SpaceMatrix(a.inner / t);
		}

		/// <summary>
		/// Checks whether a matrix is equal to another.
		/// </summary>
		public static bool operator ==(SpaceMatrix a, SpaceMatrix b)
		{
			if (object.ReferenceEquals(a, null))
			{
				if (object.ReferenceEquals(b, null))
					return true;
				else
					return false;
			}
			return a.Equals(b);
		}
		
		/// <summary>
		/// Checks whether a matrix is not equal to another.
		/// </summary>
		public static bool operator !=(SpaceMatrix a, SpaceMatrix b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Converts a matrix to a general matrix.
		/// </summary>
		public static implicit operator Matrix(SpaceMatrix a)
		{
			return a.inner;
		}
		
		/// <summary>
		/// Converts a 3-by-3 general matrix to a 3-by-3 matrix.
		/// </summary>
		public static explicit operator SpaceMatrix(Matrix a)
		{
			if (a.Rows != 3 || a.Columns != 3)
				throw new InvalidCastException();
			
			return new SpaceMatrix(a);
		}

		#endregion

		#region Private fields
		
		/// <summary>
		/// Holds the inner matrix.
		/// </summary>
		private Matrix inner;

		/// <summary>
		/// Holds the first column vector of the matrix.
		/// </summary>
		[NonSerialized]
		private SpaceVector a1;

		/// <summary>
		/// Holds the second column vector of the matrix.
		/// </summary>
		[NonSerialized]
		private SpaceVector a2;
		
		/// <summary>
		/// Holds the third column vector of the matrix.
		/// </summary>
		[NonSerialized]
		private SpaceVector a3;
		
		#endregion
	}
}
