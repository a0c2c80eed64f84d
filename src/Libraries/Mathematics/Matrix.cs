using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// An immutable m-by-n real matrix.
	/// </summary>
	[Serializable]
	public sealed class Matrix
	{
		#region Constructors

		/// <summary>
		/// Creates a matrix with the given entries.
		/// </summary>
		public Matrix(double[,] entries)
		{
			this.entries = (double[,])entries.Clone();
		}

		#endregion

		#region Basic methods

		/// <summary>
		/// Gets the string representation of the matrix, one row a line.
		/// </summary>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < Rows; i++)
			{
				s.Append(i == 0 ? "(" : ", ").Append("(");
				for (int j = 0; j < Columns; j++)
					s.Append(j == 0 ? "" : ", ").Append(entries[i, j].ToString(CultureInfo.InvariantCulture));
				s.Append(")");
			}
			return s.Append(")").ToString();
		}

		/// <summary>
		/// Checks whether a matrix is equal to another.
		/// </summary>
		public override bool Equals(object other)
		{
			Matrix b = other as Matrix;
			return !ReferenceEquals(b, null) && Rows == b.Rows && Columns == b.Columns && entries.Cast<double>().SequenceEqual(b.entries.Cast<double>());
		}

		/// <summary>
		/// Gets the hash code for a matrix.
		/// </summary>
		public override int GetHashCode()
		{
			return EqualityHelper.HashCode(Rows, entries.Cast<double>().ToArray());
		}

		/// <summary>
		/// Gets a copy of the entries.
		/// </summary>
		public double[,] ToArray()
		{
			return (double[,])entries.Clone();
		}

		/// <summary>
		/// Gets the <paramref name="rows"/>-by-<paramref name="columns"/> block starting at entry (<paramref name="row"/>, <paramref name="column"/>).
		/// </summary>
		public Matrix GetMatrix(int row, int column, int rows, int columns)
		{
			double[,] result = new double[rows, columns];
			for (int i = 0; i < rows; i++)
				for (int j = 0; j < columns; j++)
					result[i, j] = entries[row + i, column + j];
			return new Matrix(result);
		}

		/// <summary>
		/// Gets a copy of this matrix with the block starting at entry (<paramref name="row"/>, <paramref name="column"/>) replaced by <paramref name="a"/>.
		/// </summary>
		public Matrix SetMatrix(int row, int column, Matrix a)
		{
			double[,] result = ToArray();
			for (int i = 0; i < a.Rows; i++)
				for (int j = 0; j < a.Columns; j++)
					result[row + i, column + j] = a[i, j];
			return new Matrix(result);
		}

		/// <summary>
		/// Gets the <paramref name="rows"/>-by-<paramref name="columns"/> zero matrix.
		/// </summary>
		public static Matrix Zero(int rows, int columns)
		{
			return new Matrix(new double[rows, columns]);
		}

		/// <summary>
		/// Gets the square matrix with the given diagonal.
		/// </summary>
		public static Matrix Diagonal(double[] diagonal)
		{
			double[,] result = new double[diagonal.Length, diagonal.Length];
			for (int i = 0; i < diagonal.Length; i++)
				result[i, i] = diagonal[i];
			return new Matrix(result);
		}

		/// <summary>
		/// Gets the transpose of a matrix.
		/// </summary>
		public static Matrix Transpose(Matrix a)
		{
			double[,] result = new double[a.Columns, a.Rows];
			for (int i = 0; i < a.Rows; i++)
				for (int j = 0; j < a.Columns; j++)
					result[j, i] = a[i, j];
			return new Matrix(result);
		}

		/// <summary>
		/// Computes the Frobenius norm of a matrix.
		/// </summary>
		public static double Norm(Matrix a)
		{
			return Math.Sqrt(a.entries.Cast<double>().Sum(x => x * x));
		}

		#endregion

		#region Public indexers and properties

		/// <summary>
		/// Gets the (i, j)th entry of the matrix.
		/// </summary>
		public double this[int row, int column]
		{
			get { return entries[row, column]; }
		}

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		public int Rows
		{
			get { return entries.GetLength(0); }
		}

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int Columns
		{
			get { return entries.GetLength(1); }
		}

		#endregion

		#region Operators

		private static Matrix Map(Matrix a, Func<double, double> f)
		{
			double[,] result = new double[a.Rows, a.Columns];
			for (int i = 0; i < a.Rows; i++)
				for (int j = 0; j < a.Columns; j++)
					result[i, j] = f(a[i, j]);
			return new Matrix(result);
		}

		private static Matrix Map(Matrix a, Matrix b, Func<double, double, double> f)
		{
			if (a.Rows != b.Rows || a.Columns != b.Columns)
				throw new ArgumentException("The matrices differ in size.");
			double[,] result = new double[a.Rows, a.Columns];
			for (int i = 0; i < a.Rows; i++)
				for (int j = 0; j < a.Columns; j++)
					result[i, j] = f(a[i, j], b[i, j]);
			return new Matrix(result);
		}

		public static Matrix operator +(Matrix a, Matrix b) { return Map(a, b, (x, y) => x + y); }
		public static Matrix operator -(Matrix a, Matrix b) { return Map(a, b, (x, y) => x - y); }
		public static Matrix operator +(Matrix a, double t) { return Map(a, x => x + t); }
		public static Matrix operator +(double t, Matrix a) { return Map(a, x => t + x); }
		public static Matrix operator -(Matrix a) { return Map(a, x => -x); }
		public static Matrix operator -(Matrix a, double t) { return Map(a, x => x - t); }
		public static Matrix operator -(double t, Matrix a) { return Map(a, x => t - x); }
		public static Matrix operator *(Matrix a, double t) { return Map(a, x => x * t); }
		public static Matrix operator *(double t, Matrix a) { return Map(a, x => t * x); }
		public static Matrix operator /(Matrix a, double t) { return Map(a, x => x / t); }

		/// <summary>
		/// Multiplies a matrix by another.
		/// </summary>
		public static Matrix operator *(Matrix a, Matrix b)
		{
			if (a.Columns != b.Rows)
				throw new ArgumentException("The matrix sizes do not match.");
			double[,] result = new double[a.Rows, b.Columns];
			for (int i = 0; i < a.Rows; i++)
				for (int j = 0; j < b.Columns; j++)
				{
					double sum = 0;
					for (int k = 0; k < a.Columns; k++)
						sum += a[i, k] * b[k, j];
					result[i, j] = sum;
				}
			return new Matrix(result);
		}

		/// <summary>
		/// Applies a matrix to a column vector.
		/// </summary>
		public static Vector operator *(Matrix a, Vector b)
		{
			Matrix c = a * (Matrix)b;
			double[] result = new double[c.Rows];
			for (int i = 0; i < c.Rows; i++)
				result[i] = c[i, 0];
			return new Vector(result);
		}

		public static bool operator ==(Matrix a, Matrix b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(Matrix a, Matrix b)
		{
			return !(a == b);
		}

		#endregion

		#region Private fields

		private double[,] entries;

		#endregion
	}
}
