using System;
using System.Linq;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// An immutable m-by-n complex matrix.
	/// </summary>
	[Serializable]
	public sealed class ComplexMatrix
	{
		/// <summary>
		/// Creates a matrix with the given entries.
		/// </summary>
		public ComplexMatrix(Complex[,] entries)
		{
			this.entries = (Complex[,])entries.Clone();
		}

		/// <summary>
		/// Gets the (i, j)th entry of the matrix.
		/// </summary>
		public Complex this[int row, int column]
		{
			get { return entries[row, column]; }
		}

		public int Rows
		{
			get { return entries.GetLength(0); }
		}

		public int Columns
		{
			get { return entries.GetLength(1); }
		}

		public override bool Equals(object other)
		{
			ComplexMatrix b = other as ComplexMatrix;
			return !ReferenceEquals(b, null) && Rows == b.Rows && Columns == b.Columns && entries.Cast<Complex>().SequenceEqual(b.entries.Cast<Complex>());
		}

		public override int GetHashCode()
		{
			return EqualityHelper.HashCode(Rows, entries.Cast<Complex>().ToArray());
		}

		private Complex[,] entries;
	}
}
