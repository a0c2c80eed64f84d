using System;
using System.Diagnostics;
using Atomic.Libraries.Plotting.SpacePlotting;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// A 3-dimensional mathematical vector.
	/// </summary>
	[Serializable]
	[DebuggerStepThrough]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public sealed class SpaceVector : ISpacePoint
	{
		#region Constructors

		/// <summary>
		/// Creates a 3-dimensional vector with the given coordinates.
		/// </summary>
		public SpaceVector(double x, double y, double z)
			: this(new double[] { x, y, z })
		{
		}

		/// <summary>
		/// Creates a 3-dimensional vector with the given coordinates.
		/// </summary>
		public SpaceVector(double[] entries)
			: this(new Vector(entries))
		{
			if (entries.Length != 3)
				throw new ArgumentException("Invalid size.");
		}

		/// <summary>
		/// Creates a vector with the given inner vector.
		/// </summary>
		private SpaceVector(Vector inner)
		{
			this.inner = inner;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Initializes the static fields.
		/// </summary>
		static SpaceVector()
		{
			Zero = new SpaceVector(0, 0, 0);
		}

		#endregion

		#region Basic methods

		/// <summary>
		/// Gets the string representation of the vector.
		/// </summary>
		public override string ToString()
		{
			return inner.ToString();
		}

		/// <summary>
		/// Checks whether a vector if equal to another.
		/// </summary>
		public bool Equals(SpaceVector other)
		{
			if (object.ReferenceEquals(other, null))
				return false;
			return this.inner == other.inner;
		}

		/// <summary>
		/// Checks whether a vector if equal to another.
		/// </summary>
		public override bool Equals(object other)
		{
			return Equals(other as SpaceVector);
		}
		
		/// <summary>
		/// Gets the hash code for a vector.
		/// </summary>
		public override int GetHashCode()
		{
			return inner.GetHashCode();
		}
		
		/// <summary>
		/// Computes the dot product of two vectors.
		/// </summary>
		/// <param name="a">The first vector.</param>
		/// <param name="b">The second vector.</param>
		/// <returns>Returns the dot product <c>a · b</c>.</returns>
		public static double Dot(SpaceVector a, SpaceVector b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}
		
		/// <summary>
		/// Computes the cross product of two vectors.
		/// </summary>
		/// <param name="a">The first vector.</param>
		/// <param name="b">The second vector.</param>
		/// <returns>Returns the cross product <c>a × b</c>.</returns>
		public static SpaceVector Cross(SpaceVector a, SpaceVector b)
		{
			return new SpaceVector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
		
		/// <summary>
		/// Computes the 2-norm of a vector.
		/// </summary>
		/// <param name="a">The vector.</param>
		/// <returns>Returns the 2-norm <c>||a||</c>.</returns>
		public static double Norm(SpaceVector a)
		{
			return Vector.Norm(a.inner);
		}

		/// <summary>
		/// Computes the unit vector associated with a give non-zero vector.
		/// </summary>
		/// <param name="a">The vector.  This must be non-zero.</param>
		/// <returns>Returns the unit vector <c>a / ||a||</c>.</returns>
		public static SpaceVector UnitVector(SpaceVector a)
		{
			return a / Norm(a);
		}
		
		#endregion
		
		#region Static Properties

		/// <summary>
		/// Gets the vector whose components are zero.
		/// </summary>
		public static SpaceVector Zero { get; private set; }
		
		#endregion

		#region Public Indexers

		/// <summary>
		/// Gets the i'th component of the vector.
		/// </summary>
		public double this[int index]
		{
			get { return inner[index]; }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the x-component of the vector.
		/// </summary>
		public double X { get { return inner[0]; } }

		/// <summary>
		/// Gets the y-component of the vector.
		/// </summary>
		public double Y { get { return inner[1]; } }
		
		/// <summary>
		/// Gets the z-component of the vector.
		/// </summary>
		public double Z { get { return inner[2]; } }

		#endregion

		#region Private properties

		/// <summary>
		/// Gets a string that is displayed by the debugger.
		/// </summary>
		private string DebuggerDisplay { get { return ToString(); } }
		
		#endregion
		
		#region Operators

		/// <summary>
		/// Adds two vectors.
		/// </summary>
		public static SpaceVector operator +(SpaceVector a, SpaceVector b)
		{
			return new SpaceVector(a.inner + b.inner);
		}
		
		/// <summary>
		/// Adds a scalar to each component of a vector.
		/// </summary>
		public static SpaceVector operator +(SpaceVector a, double t)
		{
			return new SpaceVector(a.inner + t);
		}
		
		/// <summary>
		/// Adds a scalar to each component of a vector.
		/// </summary>
		public static SpaceVector operator +(double t, SpaceVector a)
		{
			return new SpaceVector(t + a.inner);
		}
		
		/// <summary>
		/// Negates a vector.
		/// </summary>
		public static SpaceVector operator -(SpaceVector a)
		{
			return new SpaceVector(-a.inner);
		}
		
		/// <summary>
		/// Subtracts a vector from another.
		/// </summary>
		public static SpaceVector operator -(SpaceVector a, SpaceVector b)
		{
			return new SpaceVector(a.inner - b.inner);
		}
		
		/// <summary>
		/// Subtracts a scalar from each component of a vector.
		/// </summary>
		public static SpaceVector operator -(SpaceVector a, double t)
		{
			return new SpaceVector(a.inner - t);
		}
		
		/// <summary>
		/// Subtracts each component of a vector from a scalar.
		/// </summary>
		public static SpaceVector operator -(double t, SpaceVector a)
		{
			return new SpaceVector(t - a.inner);
		}
		
		/// <summary>
		/// Applies a matrix to a column vector.
		/// </summary>
		public static SpaceVector operator *(SpaceMatrix a, SpaceVector b)
		{
			return new SpaceVector((Matrix)a * b.inner);
		}
		
		/// <summary>
		/// Multiplies each component of a vector by a scalar.
		/// </summary>
		public static SpaceVector operator *(SpaceVector a, double t)
		{
			return new SpaceVector(a.inner * t);
		}

		/// <summary>
		/// Multiplies each component of a vector by a scalar.
		/// </summary>
		public static SpaceVector operator *(double t, SpaceVector a)
		{
			return new SpaceVector(t * a.inner);
		}

		/// <summary>
		/// Divides each component of a vector by a scalar.
		/// </summary>
		public static SpaceVector operator /(SpaceVector a, double t)
		{
			return new SpaceVector(a.inner / t);
		}

		/// <summary>
		/// Checks whether a vector is equal to another.
		/// </summary>
		public static bool operator ==(SpaceVector a, SpaceVector b)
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
		/// Checks whether a vector is not equal to another.
		/// </summary>
		public static bool operator !=(SpaceVector a, SpaceVector b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Converts a 3-dimensional vector to a general vector.
		/// </summary>
		public static implicit operator Vector(SpaceVector a)
		{
			return a.inner;
		}

		/// <summary>
		/// Converts a vector to a 3-dimensional vector.
		/// </summary>
		public static explicit operator SpaceVector(Vector a)
		{
			if (a.Length != 3)
				throw new InvalidCastException();
			
			return new SpaceVector(a);
		}

		#endregion
		
		#region Private fields
		
		/// <summary>
		/// Holds the inner vector.
		/// </summary>
		private Vector inner;
		
		#endregion
	}
}
