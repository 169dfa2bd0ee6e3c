/*
 * Presents an IObjectList as a typed IEcoList<T> by converting in both directions. Reads take an
 * element's AsObject and cast it with as T, so an element of another type reads as null, and
 * writes pass item.AsIObject() to the underlying list. Every operation forwards to the adaptee, so
 * the adapter holds no elements of its own and always reflects the current list. Null items are
 * ignored by Add, Insert and Remove, are reported absent by Contains and IndexOf, and are rejected
 * by the indexer setter.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Eco.ObjectRepresentation;

namespace Eco.ObjectImplementation {
    /// <summary>
    /// Adapts an instance of <see cref="IObjectList"/> to the <see cref="IEcoList&lt;T&gt;"/> interface.
    /// However, for all list modifying methods in the underlying <see cref="IObjectList"/>, the enforcements
    /// described by that interface are enforced also for this adapter class. Thus, if the underlying <see cref="IObjectList"/>
    /// does not perform duplicate checks, this IEcoList&lt;T&gt; does not either, etc.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="IEcoObject"/> elements of the collection</typeparam>
    public class EcoObjectListAdapter<T> : IEcoList<T>
        where T : class, IEcoObject
    {
		/// <summary>
		/// Enumerator for <see cref="EcoObjectListAdapter&lt;T&gt;"/>.
		/// </summary>
    public class EcoListEnumerator : IEnumerator<T>
    {
        /// <summary>
        /// Read live on every call; the enumerator takes no snapshot, so changes to the list during
        /// iteration show up directly.
        /// </summary>
        private IObjectList list;
        /// <summary>
        /// -1 means before the first element; Current is meaningful only after MoveNext has
        /// returned true.
        /// </summary>
        private int index;

        /// <summary>
        /// Constructor. Source of elements is the <c>IObjectList</c> parameter.
        /// </summary>
        /// <param name="list">Element source.</param>
        public EcoListEnumerator(IObjectList list)
        {
            this.list = list;
            index = -1;
        }

        #region IEnumerator<T> Members

        public T Current
        {
            // Uses as T, so an element whose object is not a T is yielded as null rather than
            // throwing.
            get { return list[index].AsObject as T; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Drops the reference to the list; the enumerator is not meant to be used afterwards.
            list = null;
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            index++;
            // Compares against the live Count on each step; e.g. a list of 3 yields indexes 0, 1
            // and 2, and then false.
            return index < list.Count;
        }

        public void Reset()
        {
            // Back to -1, so the next MoveNext starts at the first element.
            index = -1;
        }

        #endregion
    }

        /// <summary>
        /// Readonly, so an adapter is bound to one list for its whole life; the constructor does
        /// not check it for null.
        /// </summary>
        private readonly IObjectList m_Adaptee;
        /// <summary>
        /// The adapted <see cref="IObjectList"/>
        /// </summary>
        protected IObjectList Adaptee {
            get {
                return m_Adaptee;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">A list to adapt.</param>
        public EcoObjectListAdapter(IObjectList list) {
            m_Adaptee = list;
        }

        /// <summary>
        /// Removes all elements in the collection.
        /// </summary>
        public void Clear() {
            Adaptee.Clear();
        }

        /// <summary>
        /// Returns the <see cref="IObjectList"/>.
        /// </summary>
        public IObjectList AsIObjectList {
            get {
                return Adaptee;
            }
        }

        /// <summary>
        /// Returns the index in this collection of the specified item, if
        /// it exists in the collection. Otherwise, returns -1.
        /// </summary>
        /// <param name="item">The item to locate in the collection.</param>
        /// <returns>The index of item if found in the collection; otherwise, -1.</returns>
        public int IndexOf(T item) {
            // Null never enters the list through this adapter, so -1 is returned without asking
            // the adaptee.
            if (item != null)
                return Adaptee.IndexOf(item.AsIObject());
            else
                return -1;
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <param name="item">The item to insert into the collection.</param>
        public void Insert(int index, T item) {
            // A null item is silently dropped rather than inserted.
            if (item != null)
                Adaptee.Insert(index, item.AsIObject());
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        public void RemoveAt(int index) {
            Adaptee.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index. 
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to get or set.
        /// </param>
        /// <returns>
        /// The element at the specified index or <c>null</c> if index is out of range.
        /// </returns>
        public T this[int index] {
            get {
                // Uses as T, so an element of another type comes back as null.
                return (this.Adaptee as IObjectList)[index].AsObject as T;
            }
            set {
                // The setter stores the underlying ObjectInstance, while Add and Insert pass
                // AsIObject() itself; a null value throws ArgumentException.
                if (value != null)
                    Adaptee[index] = value.AsIObject().ObjectInstance;
                else
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Adds an item to the collection. 
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        public void Add(T item) {
            // Nulls are ignored, so Count does not change for them.
            if (item != null)
                Adaptee.Add(item.AsIObject());
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>
        /// True if the object is found in the IEcoList.
        /// </returns>
        public bool Contains(T item) {
            if (item != null)
                return Adaptee.Contains(item.AsIObject());
            else
                return false;
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="arr">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        /// <exception cref="ArgumentNullException">If array is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentOutOfRangeException">If index is less than zero.</exception>
        /// <exception cref="ArgumentException">If array is multidimensional -or-the number of elements in the collection is greater than the available space from index to the end of the destination array.</exception>
        public void CopyTo(T[] arr, int index) {
            if (arr == null)
                throw new ArgumentNullException("arr");
            // Example: with arr.Length 5 and Count 3, index may be 0 to 2; index 3 would need
            // slots 3 to 5 and is rejected.
            if (index < 0 || index > arr.Length - Count)
                throw new ArgumentOutOfRangeException("index");
            if (arr.Rank != 1)
                throw new ArgumentException("The dimensionality of the array is not valid", "arr");

            // Elements go through the indexer, so elements that are not T are copied as null.
            for (int i = 0; i < Count; i++) {
                arr[i + index] = this[i];
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count {
            get {
                return Adaptee.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly {
            get {
                // Mirrors the adaptee's ReadOnly flag rather than keeping its own.
                return Adaptee.ReadOnly;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection. 
        /// <para>
        /// If item is found in the original ECO list the method returns true. 
        /// If item is not found in the original list this method returns false.
        /// </para>
        /// </summary>
        /// <param name="item">The object to remove from the collection.</param>
        /// <returns>
        /// True if item was removed from the collection;
        /// False otherwise
        /// </returns>
        public bool Remove(T item) {
            bool found = false;
            if (item != null) {
                // found is taken from Contains before removal, so the result reports whether the
                // item was present without relying on the adaptee's Remove.
                found = Adaptee.Contains(item.AsIObject());
                Adaptee.Remove(item.AsIObject());
            }
            return found;
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an IEnumerator that can be used to iterate over the elements contained in the collection
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Each call returns a new enumerator over the live adaptee.
            return new EcoListEnumerator(Adaptee);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an IEnumerator that can be used to iterate over the elements contained in the collection.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new EcoListEnumerator(Adaptee);
        }

        #endregion

        #region IList Members

        int IList.Add(object value)
        {
            // The cast (T)value throws InvalidCastException for an object of another type. A null
            // value is ignored by Add, so IndexOf then returns -1. The returned index is the first
            // occurrence, which may be an earlier copy if the list allows duplicates.
            Add((T)value);
            return IndexOf((T)value);
        }

        void IList.Clear()
        {
            Clear();
        }

        bool IList.Contains(object value)
        {
            // as T turns values of other types into null, which is then reported as not contained.
            T val = value as T;
            if (val == null)
                return false;

            return Contains(val);
        }

        int IList.IndexOf(object value)
        {
            T val = value as T;
            if (val == null)
                return -1;

            return IndexOf(val);
        }

        void IList.Insert(int index, object value)
        {
            T val = value as T;
            // Values of other types, and null, are ignored silently.
            if (val == null)
                return;

            Insert(index, val);
        }

        void IList.Remove(object value)
        {
            T val = value as T;
            // Values of other types, and null, are ignored; the typed Remove's result is discarded
            // here.
            if (val == null)
                return;

            Remove(val);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                // The cast throws for values of other types; null passes the cast and is rejected
                // by the typed setter.
                this[index] = (T)value;
            }
        }

        bool IList.IsFixedSize
        {
            // A read-only list is reported as fixed size too.
            get { return IsReadOnly; }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            // Copies through a temporary T[] so the typed bounds checks apply first; Array.CopyTo
            // then handles the untyped target and its element-type checks.
            T[] arr = new T[Count];
            CopyTo(arr, 0);
            arr.CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            // The adapter adds no locking of its own.
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // Returns the adaptee, so every adapter over the same list shares one lock object.
            get { return Adaptee; }
        }

        #endregion

        #region IEcoElement Members

        /// <summary>
        /// The service provider for this element.
        /// </summary>
        public IEcoServiceProvider ServiceProvider {
            get {
                // Forwards to the adaptee.
                return Adaptee.ServiceProvider;
            }
        }

        #endregion
    }
}
