/*
 * Copies a dictionary's entries into a private Dictionary at construction and exposes only
 * lookups, enumeration and counts, so later changes to the source are not seen. Keys and Values
 * return the inner dictionary's own collections, whose ICollection Add and Remove throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Atomic.Libraries
{
    /// <summary>
    /// A read-only wrapper around a <see cref="Dictionary{TKey,TValue}"/>.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    public class ReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private Dictionary<TKey, TValue> dictionary;

        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The copy uses the default equality comparer for TKey, not any comparer the source
            // dictionary has.
            this.dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Non-generic enumeration forwards to the generic enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        #region Indexers

        public TValue this[TKey key]
        {
            get
            {
                // A missing key throws KeyNotFoundException; TryGetValue avoids that.
                return dictionary[key];
            }
        }
        
        #endregion Indexers

        #region Properties

        public Int32 Count
        {
            get
            {
                return dictionary.Count;
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                return dictionary.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                return dictionary.Values;
            }
        }

        #endregion Properties
    }
}
