/*
 * Wraps a Dictionary that maps each item to itself, which gives set-like behavior behind
 * ICollection<T>. Lookups and removals use the item's Equals and GetHashCode, and enumeration and
 * CopyTo walk the dictionary keys. A null item makes the dictionary throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace Eco.Cache
{
    /// <summary>
    /// Implements a generic collection class on top of a generic <c>Dictionary</c>.
    /// </summary>
    /// <typeparam name="T">The type of elements of the collection.</typeparam>
    public class GenericCollection<T> : ICollection<T>
    {
        Dictionary<T, T> dic = new Dictionary<T, T>();
        #region ICollection<T> Members

        public void Add(T item)
        {
            // The indexer assignment, unlike Dictionary.Add, does not throw on a duplicate; e.g.
            // adding x twice leaves Count at 1.
            dic[item] = item;
        }

        public void Clear()
        {
            dic.Clear();
        }

        public bool Contains(T item)
        {
            return dic.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            dic.Keys.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return dic.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            return dic.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return dic.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dic.Keys.GetEnumerator();
        }

        #endregion
    }
}
