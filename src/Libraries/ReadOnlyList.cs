/*
 * Copies a sequence into a private List at construction and exposes read-only access: indexing,
 * search, copying out, count and enumeration. The optional Comparison sorts the copy once, after
 * the other constructor has filled it, so later changes to the source sequence are not seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Atomic.Libraries
{
    /// <summary>
    /// A read-only wrapper around a <see cref="List{T}"/>.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    public class ReadOnlyList<T> : IEnumerable<T>
    {
        private List<T> list;

        /// <param name="comparison"> Determines the items order of this list. </param>
        public ReadOnlyList(IEnumerable<T> items,
                            Comparison<T> comparison)
            : this(items)
        {
            // Runs after this(items) has built the list; List.Sort is unstable, so items that
            // compare equal may end up in any order.
            list.Sort(comparison);
        }

        public ReadOnlyList(IEnumerable<T> items)
        {
            if (items == null)
            {
                // A null sequence throws ArgumentNullException with no parameter name.
                throw new ArgumentNullException();
            }
            list = new List<T>(items);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(T item)
        {
            // Uses the default equality comparer for T; IndexOf returns −1 when the item is
            // absent.
            return list.Contains(item);
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void CopyTo(T[] array,
                           int arrayIndex)
        {
            // Throws if array has fewer than Count slots from arrayIndex onward.
            list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #region Indexers

        public T this[int index]
        {
            get
            {
                return list[index];
            }
        }
        
        #endregion Indexers

        #region Properties

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        #endregion Properties
    }
}
