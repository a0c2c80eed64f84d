using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// An immutable n-dimensional mathematical vector.
	/// </summary>
	[Serializable]
	public sealed class Vector
	{
		#region Constructors

		/// <summary>
		/// Creates a vector with the given entries.
		/// </summary>
		public Vector(double[] entries)
		{
			this.entries = (double[])entries.Clone();
		}

		/// <summary>
		/// Creates a vector with the given entries.
		/// </summary>
		public Vector(IEnumerable<double> entries)
		{
			this.entries = entries.ToArray();
		}

		#endregion

		#region Basic methods

		/// <summary>
		/// Gets the string representation of the vector.
		/// </summary>
		public override string ToString()
		{
			return "(" + string.Join(", ", entries.Select(x => x.ToString(CultureInfo.InvariantCulture))) + ")";
		}

		/// <summary>
		/// Checks whether a vector is equal to another.
		/// </summary>
		public override bool Equals(object other)
		{
			Vector b = other as Vector;
			return !ReferenceEquals(b, null) && entries.SequenceEqual(b.entries);
		}

		/// <summary>
		/// Gets the hash code for a vector.
		/// </summary>
		public override int GetHashCode()
		{
			return EqualityHelper.HashCode(entries);
		}

		/// <summary>
		/// Gets a copy of the entries.
		/// </summary>
		public double[] ToArray()
		{
			return (double[])entries.Clone();
		}

		/// <summary>
		/// Gets the vector of the <paramref name="length"/> entries starting at <paramref name="index"/>.
		/// </summary>
		public Vector GetVector(int index, int length)
		{
			double[] result = new double[length];
			Array.Copy(entries, index, result, 0, length);
			return new Vector(result);
		}

		/// <summary>
		/// Computes the 2-norm of a vector.
		/// </summary>
		public static double Norm(Vector a)
		{
			return Math.Sqrt(a.entries.Sum(x => x * x));
		}

		#endregion

		#region Public indexers and properties

		/// <summary>
		/// Gets the i'th entry of the vector.
		/// </summary>
		public double this[int index]
		{
			get { return entries[index]; }
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public int Length
		{
			get { return entries.Length; }
		}

		#endregion

		#region Operators

		private static Vector Map(Vector a, Func<double, double> f)
		{
			return new Vector(a.entries.Select(f));
		}

		public static Vector operator +(Vector a, Vector b)
		{
			CheckLength(a, b);
			return new Vector(a.entries.Zip(b.entries, (x, y) => x + y));
		}

		public static Vector operator -(Vector a, Vector b)
		{
			CheckLength(a, b);
			return new Vector(a.entries.Zip(b.entries, (x, y) => x - y));
		}

		public static Vector operator +(Vector a, double t) { return Map(a, x => x + t); }
		public static Vector operator +(double t, Vector a) { return Map(a, x => t + x); }
		public static Vector operator -(Vector a) { return Map(a, x => -x); }
		public static Vector operator -(Vector a, double t) { return Map(a, x => x - t); }
		public static Vector operator -(double t, Vector a) { return Map(a, x => t - x); }
		public static Vector operator *(Vector a, double t) { return Map(a, x => x * t); }
		public static Vector operator *(double t, Vector a) { return Map(a, x => t * x); }
		public static Vector operator /(Vector a, double t) { return Map(a, x => x / t); }

		public static bool operator ==(Vector a, Vector b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(Vector a, Vector b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Converts a vector to a matrix with one column.
		/// </summary>
		public static explicit operator Matrix(Vector a)
		{
			double[,] column = new double[a.Length, 1];
			for (int i = 0; i < a.Length; i++)
				column[i, 0] = a[i];
			return new Matrix(column);
		}

		private static void CheckLength(Vector a, Vector b)
		{
			if (a.Length != b.Length)
				throw new ArgumentException("The vectors differ in length.");
		}

		#endregion

		#region Private fields

		private double[] entries;

		#endregion
	}
}
