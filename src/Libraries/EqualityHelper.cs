using System;
using System.Collections;

namespace Atomic.Libraries
{
	/// <summary>
	/// Value equality and hash codes of objects from the values that define them. Arrays among the
	/// values are compared and hashed element by element.
	/// </summary>
	public static class EqualityHelper
	{
		/// <summary>
		/// Checks whether two objects of the same type have equal values. Cached hash codes are
		/// compared first, where both are known; a hash code of 0 means not yet computed.
		/// </summary>
		public static bool Equals(object self, object other, object[] selfValues, object[] otherValues, int selfHash, int otherHash)
		{
			if (ReferenceEquals(self, other))
				return true;
			if (ReferenceEquals(other, null) || self.GetType() != other.GetType())
				return false;
			if (selfHash != 0 && otherHash != 0 && selfHash != otherHash)
				return false;
			return ValueEquals(selfValues, otherValues);
		}

		/// <summary>
		/// Combines the hash codes of the values; it doesn't depend on the process.
		/// </summary>
		public static int HashCode(params object[] values)
		{
			return ValueHashCode(values);
		}

		private static bool ValueEquals(object a, object b)
		{
			IList x = a as Array;
			IList y = b as Array;
			if (x == null || y == null)
				return object.Equals(a, b);
			if (x.Count != y.Count)
				return false;
			for (int i = 0; i < x.Count; i++)
				if (!ValueEquals(x[i], y[i]))
					return false;
			return true;
		}

		private static int ValueHashCode(object value)
		{
			if (value == null)
				return 0;
			if (!(value is Array))
				return value.GetHashCode();
			int hash = 17;
			foreach (object item in (Array)value)
				hash = unchecked(hash * 31 + ValueHashCode(item));
			return hash;
		}
	}
}
