using System;
using System.Collections.Generic;
using Atomic.Libraries.Mathematics;

namespace Atomic.Libraries
{
    /// <summary>
    /// For use with a <see cref="Vector"/> object to link elements of the vector to a more appropriate
    /// <see cref="T:IList{T}"/>, where in contrast to a plain <see cref="Vector"/>, which only allows
    /// numerical indexing of elements of the vector, via <see cref="this[int]"/>.
    /// </summary>
    [Serializable]
    public class LinkedVector<T>
    {
        private Vector vector;
        private Dictionary<T, int> indices;

        /// <param name="parent"> The list to link the values to. </param>
        public LinkedVector(IEnumerable<T> parent,
                            IDictionary<T, double> values)
            : this(new List<T>(parent), values)
        {
        }

        private LinkedVector(IList<T> parent,
                             IDictionary<T, double> values)
        {
            int n = parent.Count;
            var newValues = new double[n];
            indices = new Dictionary<T, int>();
            for (var i = 0; i < n; i++)
            {
                T key = parent[i];
                indices.Add(key, i);
                if (values.ContainsKey(key))
                {
                    newValues[i] = values[key];
                }
            }
            vector = new Vector(newValues);
        }

        /// <summary>
        /// Converts this vector to a plain <see cref="Vector"/>.
        /// </summary>
        public Vector ToVector()
        {
            return vector;
        }

        #region Indexers

        public double this[T key]
        {
            get
            {
                return this[indices[key]];
            }
        }

        /// <summary>
        /// Indexes the underlying vector.
        /// </summary>
        public double this[int index]
        {
            get
            {
                return vector[index];
            }
        }


        #endregion Indexers

        #region Properties

        /// <summary>
        /// Length of the underlying vector.
        /// </summary>
        public int Length
        {
            get
            {
                return vector.Length;
            }
        }

        #endregion Properties
    }
}
