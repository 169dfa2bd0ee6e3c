/*
 * Exposes a multi-valued association of one object as both a non-generic IList and a typed
 * IEcoList<T>. The plain adapter forwards every call, paired with its locator, to the association
 * end's policy, which holds the actual links. The derived adapter evaluates the derivation through
 * the policy again on each read and throws InvalidOperationException for every change. Both
 * adapters are walked by one shared enumerator that steps through positions using the typed
 * indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Handles;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Cache;

namespace Eco.Framework.Impl.Frontside
{
    /// <summary>
    /// Holds no items itself; each member looks them up through the policy with m_Locator, so
    /// results reflect the association's state at the time of the call.
    /// </summary>
    public class FrontsideMultilinkAdapter<T> : IList, IEcoList<T> where T : class, IEcoObject
    {
        private readonly DefaultFrontsideLocator m_Locator;
        private readonly MultAssociationEndFrontsidePolicy m_Policy;

        /// <summary>
        /// A new ObjectListPropertyAdapter is created on every access, over the same locator and
        /// policy.
        /// </summary>
        public IObjectList AsIObjectList { get { return new ObjectListPropertyAdapter(m_Locator, m_Policy); } }

        private List<T> _DebugContents { get { return new List<T>(this); } } // for debugging...

        public T this[int index]
        {
            get
            {
                // The cast throws InvalidCastException if the policy returns an object that is not
                // a T.
                return (T)m_Policy.GetItem(m_Locator, index);
            }
            set
            {
                m_Policy.SetItem(m_Locator, index, value);
            }
        }

        public bool IsReadOnly { get { return m_Policy.GetIsReadOnly(m_Locator); } }
        /// <summary>
        /// Tied to IsReadOnly, so a writable association also reports a variable size.
        /// </summary>
        public bool IsFixedSize { get { return IsReadOnly; } }

        public int Count { get { return m_Policy.GetCount(m_Locator); } }
        /// <summary>
        /// The locator serves as the lock object; IsSynchronized is false, so callers must do their
        /// own locking.
        /// </summary>
        public object SyncRoot { get { return m_Locator; } }
        public bool IsSynchronized { get { return false; } }


        public void Add(T value)
        {
            m_Policy.Add(m_Locator, value);
        }

        public int Add(object value)
        {
            return m_Policy.Add(m_Locator, value);
        }

        public void Clear()
        {
            m_Policy.Clear(m_Locator);
        }

        public bool Contains(object value)
        {
            return m_Policy.Contains(m_Locator, value);
        }

        public bool Contains(T value)
        {
            return m_Policy.Contains(m_Locator, value);
        }

        public void CopyTo(T[] arr, int index)
        {
            if (arr == null)
                throw new ArgumentNullException("arr");
            // index must leave room for Count items: with arr.Length 5 and Count 3, index may be 0
            // to 2, and 3 throws.
            if (index < 0 || index > arr.Length - Count)
                throw new ArgumentOutOfRangeException("index");
            if (arr.Rank != 1)
                throw new ArgumentException("The dimensionality of the array is not valid", "arr");
            // Count and this[i] are both read through the policy on every iteration.
            for (int i = 0; i < Count; i++)
                arr[i + index] = this[i];
        }

        public void CopyTo(Array arr, int index)
        {
            // Copies into a temporary T[] first, then lets Array.CopyTo check the target's bounds
            // and element type.
            T[] elements = new T[Count];
            CopyTo(elements, 0);
            elements.CopyTo(arr, index);
        }

        public FrontsideMultilinkAdapter(DefaultFrontsideLocator locator, MultAssociationEndFrontsidePolicy policy)
        {
            m_Locator = locator;
            m_Policy = policy;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new MultiLinkAdapterEnumerator<T>(this); ;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MultiLinkAdapterEnumerator<T>(this);
        }

        object IList.this[int index]
        {
            get
            {
                return m_Policy.GetItem(m_Locator, index);
            }
            set
            {
                m_Policy.SetItem(m_Locator, index, value);
            }
        }

        public int IndexOf(T value)
        {
            return m_Policy.IndexOf(m_Locator, value);
        }

        public int IndexOf(object value)
        {
            return m_Policy.IndexOf(m_Locator, value);
        }

        public void Insert(int index, T value)
        {
            m_Policy.Insert(m_Locator, index, value);
        }

        public void Insert(int index, object value)
        {
            m_Policy.Insert(m_Locator, index, value);
        }

        public void Remove(object value)
        {
            // Unlike Remove(T), this goes straight to the policy without checking membership
            // first.
            m_Policy.Remove(m_Locator, value);
        }

        public bool Remove(T value)
        {
            // Checks membership first so the result can say whether anything was removed; the
            // policy's Remove is called only when the value is present.
            bool contained = Contains(value);
            if (contained)
                m_Policy.Remove(m_Locator, value);
            return contained;
        }

        public void RemoveAt(int index)
        {
            m_Policy.RemoveAt(m_Locator, index);
        }
        
        #region IEcoList<T> Members

        public IEcoServiceProvider ServiceProvider
        {
            // Resolved through the policy's owner chain on every access, not cached.
            get { return m_Policy.Owner.Owner.ServiceProvider; }
        }
        #endregion
    }

    /// <summary>
    /// Read-only view of a derived association whose items come from the derived value of the
    /// policy's feature. Nothing is cached, so every read runs GetList again.
    /// </summary>
    public class FrontsideDerivedMultilinkAdapter<T> : IList, IEcoList<T> where T : class, IEcoObject
    {
        public T this[int index]
        {
            get
            {
                // The cast throws InvalidCastException when the derived list holds an item that is
                // not a T.
                return (T)this.GetList()[index];
            }
            set
            {
                throw new InvalidOperationException("derived association is read-only");
            }
        }

        private IList GetList()
        {
            // Evaluated anew on every call, so Count, the indexer, Contains and IndexOf each
            // trigger the derivation.
            object result = m_Policy.GetDerivedValue(m_Locator);
            // A null result, or one that is not an IList, throws, naming the member as
            // Owner.Feature in the message.
            if (result == null)
                throw new InvalidOperationException(string.Format("Derivation of {0}.{1} failed, returned null", m_Policy.Feature.Owner.Name, m_Policy.Feature.Name));
            IList ilist = result as IList;
            if (ilist == null)
                throw new InvalidOperationException(string.Format("Derivation of {0}.{1} failed. Didn't return an IList", m_Policy.Feature.Owner.Name, m_Policy.Feature.Name));
            return ilist;
        }

        /// <summary>
        /// Reports true, since every change throws.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return this.GetList().Count;
            }
        }

        public object SyncRoot
        {
            get
            {
                return m_Locator;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public IObjectList AsIObjectList
        {
            get
            {
                return new ObjectListPropertyAdapter(m_Locator, m_Policy);
            }
        }

        /// <summary>
        /// Like every other mutating member here, this always throws.
        /// </summary>
        public int Add(object value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public void Add(T value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public void Clear()
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public bool Contains(object value)
        {
            // Delegates to the derived list's own Contains, so equality is whatever that list
            // uses.
            return this.InternalContains(value);
        }

        private bool InternalContains(object value)
        {
            return this.GetList().Contains(value);
        }

        private readonly DefaultFrontsideLocator m_Locator;
        private readonly DerivedMemberFrontsidePolicy m_Policy;

        public FrontsideDerivedMultilinkAdapter(DefaultFrontsideLocator locator, DerivedMemberFrontsidePolicy policy)
        {
            m_Locator = locator;
            m_Policy = policy;
        }

        public void CopyTo(T[] arr, int index)
        {
            if (arr == null)
                throw new ArgumentNullException("arr");
            if (index < 0 || index > arr.Length - Count)
                throw new ArgumentOutOfRangeException("index");
            if (arr.Rank != 1)
                throw new ArgumentException("The dimensionality of the array is not valid", "arr");
            for (int i = 0; i < Count; i++)
                arr[i + index] = this[i];
        }

        public void CopyTo(Array arr, int index)
        {
            T[] elements = new T[Count];
            CopyTo(elements, 0);
            elements.CopyTo(arr, index);
        }

        object IList.this[int index]
        {
            get
            {
                return this.GetList()[index];
            }
            set
            {
                throw new InvalidOperationException("derived association is read-only");
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MultiLinkAdapterEnumerator<T>(this); ;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new MultiLinkAdapterEnumerator<T>(this);
        }

        public int IndexOf(object value)
        {
            return this.InternalIndexOf(value);
        }

        public int IndexOf(T value)
        {
            return this.InternalIndexOf(value);
        }

        public void Insert(int index, T value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public void Insert(int index, object value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        private int InternalIndexOf(object value)
        {
            return this.GetList().IndexOf(value);
        }

        public void Remove(object value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public bool Remove(T value)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public void RemoveAt(int index)
        {
            throw new InvalidOperationException("derived association is read-only");
        }

        public bool Contains(T value)
        {
            return InternalContains(value);
        }
        #region IEcoList<T> Members

        public IEcoServiceProvider ServiceProvider
        {
            get { return m_Policy.Owner.Owner.ServiceProvider; }
        }

        #endregion
    }


    /// <summary>
    /// Walks an IList&lt;T&gt; by position from -1 up to Count - 1, reading each item through the
    /// list's indexer.
    /// </summary>
    public class MultiLinkAdapterEnumerator<T> : IEnumerator<T>
    {
        #region IEnumerator<T> Members
        public T Current
        {
            get
            {
                // Before the first MoveNext, or after Reset, the index is -1, so Current throws.
                if (m_CurrentIndex < 0)
                    throw new InvalidOperationException("Enumerator is positioned before first element");
                else if (m_CurrentIndex > m_Count - 1)
                    throw new InvalidOperationException("Enumerator is positioned after last element");
                else
                    return m_Adapter[m_CurrentIndex];
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            m_Adapter = null;
        }
        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (m_CurrentIndex < 0)
                    throw new InvalidOperationException("Enumerator is positioned before first element");
                else if (m_CurrentIndex > m_Count - 1)
                    throw new InvalidOperationException("Enumerator is positioned after last element");
                else
                    return m_Adapter[m_CurrentIndex];
            }
        }

        public bool MoveNext()
        {
            // Advances only while another item remains within the count taken at construction.
            // With Count 3 it yields indices 0, 1 and 2, then returns false; with Count 0 it
            // returns false at once.
            if (m_CurrentIndex < (m_Count - 1))
            {
                m_CurrentIndex++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            // Moves back before the first item; the count is not read again.
            m_CurrentIndex = -1;
        }

        #endregion

        private IList<T> m_Adapter = null;
        /// <summary>
        /// -1 means before the first item; the constructor and Reset both set it.
        /// </summary>
        private int m_CurrentIndex = 0;
        /// <summary>
        /// Captured once from the list in the constructor; MoveNext never looks past it, even if
        /// the list grows later.
        /// </summary>
        private int m_Count = 0;

        public MultiLinkAdapterEnumerator(IList<T> Adapter)
        {
            m_Adapter = Adapter;
            m_CurrentIndex = -1;
            m_Count = Adapter.Count;
        }
    }
}
