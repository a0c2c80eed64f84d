/*
 * Wraps a square matrix whose rows and columns share one ordered key list, so entries can be read
 * by key pair or by integer position. The constructor copies the keys into a list, checks that the
 * matrix is n×n for n keys, clones the array and maps each key to its position. The double-valued
 * subclass also accepts a Matrix by converting it to an array first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Libraries.Mathematics;

namespace Atomic.Libraries
{
    /// <summary>
    /// Establishes a link between each row and column of a matrix and a <see cref="T:IList{T}"/>,
    /// for this very class to be used for matrix-algebra.
    /// </summary>
    [Serializable]
    public class LinkedMatrix<TKey, TValue>
    {
        int n;
        TValue[,] entries;
        Dictionary<TKey, Int32> indices;

        public LinkedMatrix(IEnumerable<TKey> parent,
                            TValue[,] entries)
            : this(new List<TKey>(parent), entries)
        {
        }

        private LinkedMatrix(IList<TKey> parent,
                             TValue[,] entries)
        {
            n = parent.Count;
            if (entries.GetLength(0) != n || entries.GetLength(1) != n)
            {
                throw new ArgumentException("Matrix size doesn't match size of parent list.");
            }
            // Cloning keeps later writes to the caller's array from showing through this matrix.
            this.entries = (TValue[,])entries.Clone();
            indices = new Dictionary<TKey, Int32>();
            for (int i = 0; i < n; i++)
            {
                TKey key = parent[i];
                // Dictionary.Add throws on a duplicate key, so the keys must be distinct; key i
                // labels both row i and column i.
                indices.Add(key, i);
            }
        }

        #region Indexers

        public TValue this[TKey key1, TKey key2]
        {
            get
            {
                // A key that is not in the list throws KeyNotFoundException.
                return this[indices[key1], indices[key2]];
            }
        }

        public TValue this[int row, int column]
        {
            get
            {
                return entries[row, column];
            }
        }
        
        #endregion Indexers

        #region Properties

        public int Count
        {
            get
            {
                return n;
            }
        }

        #endregion Properties
    }

    [Serializable]
    public class LinkedMatrix<T> : LinkedMatrix<T, double>
    {
        public LinkedMatrix(IEnumerable<T> parent,
                            Double[,] entries)
            : base(parent, entries)
        {
        }

        public LinkedMatrix(IEnumerable<T> parent,
                            Matrix entries)
            : this(parent, entries.ToArray())
        {
        }
    }
}
