using System;
using System.Collections;
using System.Collections.Generic;

namespace Eco.Framework.Impl.Frontside
{
    /// <summary>
    /// Typed view (IList&lt;T&gt;) of an untyped list; every call goes to the list it wraps.
    /// </summary>
    public sealed class ObjectListAdapterX<T> : IList<T>
    {
        private readonly IList m_List;

        public ObjectListAdapterX(IList list)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            m_List = list;
        }

        public T this[int index]
        {
            get { return (T)m_List[index]; }
            set { m_List[index] = value; }
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public bool IsReadOnly
        {
            get { return m_List.IsReadOnly; }
        }

        public int IndexOf(T item)
        {
            return m_List.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            m_List.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_List.RemoveAt(index);
        }

        public void Add(T item)
        {
            m_List.Add(item);
        }

        public void Clear()
        {
            m_List.Clear();
        }

        public bool Contains(T item)
        {
            return m_List.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_List.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            int index = m_List.IndexOf(item);
            if (index < 0)
                return false;
            m_List.RemoveAt(index);
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (object item in m_List)
                yield return (T)item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
