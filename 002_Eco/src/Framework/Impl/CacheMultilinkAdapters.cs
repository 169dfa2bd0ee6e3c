/*
 * Gives read-only IList views over the targets of one cached object's multi-valued association
 * end. The abstract base throws NotSupportedException for every change and enumerates by position
 * through CacheMultilinkEnumerator. The current-value adapter asks MultiAssociationEndCachePolicy
 * for each element by index. The fetched-value adapter reads the old member content, a
 * List<CacheLocator>, from the object's content array. Neither adapter copies data, so each read
 * reflects the cache at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Eco.Handles;

namespace Eco.Framework.Impl
{
  public abstract class CacheMultilinkAdapter : IList, ICollection, IEnumerable
  {
    private readonly MultiAssociationEndCachePolicy m_ListController;
    private readonly CacheLocator m_Locator;

    public abstract int Count { get; }
    public abstract bool Contains(object value);
    public abstract int IndexOf(object value);

    protected MultiAssociationEndCachePolicy ListController
    {
      get { return m_ListController; }
    }

    protected CacheLocator Locator
    {
      get { return m_Locator; }
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public bool IsFixedSize
    {
      get { return false; }
    }

    /// <summary>
    /// The base getter returns null; subclasses override it to return real elements, and setting an
    /// element always throws.
    /// </summary>
    public virtual object this[int index]
    {
      get { return null; }
      set { throw new NotSupportedException(HandlesStringRes.sListIsReadOnly); }
    }

    /// <summary>
    /// All adapters built on the same policy share it as their SyncRoot.
    /// </summary>
    public object SyncRoot
    {
      get { return m_ListController; }
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public int Add(object value)
    {
      throw new NotSupportedException(HandlesStringRes.sListIsReadOnly);
    }

    public void Clear()
    {
      throw new NotSupportedException(HandlesStringRes.sListIsReadOnly);
    }

    /// <summary>
    /// Copies Count elements into arr starting at arr[index]. Example: with Count 3 and index 2, it
    /// fills arr[2], arr[3] and arr[4]; an array that is too short throws from its indexer.
    /// </summary>
    public void CopyTo(Array arr, int index)
    {
      IList list = arr;
      for (int i = 0; i < Count; i++)
        list[i + index] = this[i];
    }

    public CacheMultilinkAdapter(CacheLocator locator, MultiAssociationEndCachePolicy listController)
    {
      m_ListController = listController;
      m_Locator = locator;
    }

    public IEnumerator GetEnumerator()
    {
      return new CacheMultilinkEnumerator(this);
    }

    public void Insert(int index, object value)
    {
      throw new NotSupportedException(HandlesStringRes.sListIsReadOnly);
    }

    public void Remove(object value)
    {
      throw new NotSupportedException(HandlesStringRes.sListIsReadOnly);
    }

    public void RemoveAt(int index)
    {
      throw new NotSupportedException(HandlesStringRes.sListIsReadOnly);
    }
  }

  /// <summary>
  /// Lists up the current values in a link system.
  /// </summary>
  public class CacheMultilinkCurrentValueAdapter : CacheMultilinkAdapter
  {
    public CacheMultilinkCurrentValueAdapter(CacheLocator OwningObject, MultiAssociationEndCachePolicy ListController)
      : base(OwningObject, ListController)
    {
    }

    public override object this[int index]
    {
      get
      {
        return ListController.GetLocator(index,Locator);
      }
    }

    public override int Count
    {
      get { return ListController.GetCount(Locator); }
    }

    public override bool Contains(object value)
    {
      return ListController.IncludesLocator((CacheLocator)value,Locator);
    }

    public override int IndexOf(object value)
    {
      return ListController.IndexOfLocator((CacheLocator)value, Locator);
    }


  }

  /// <summary>
  /// Lists up the values as they were in the database at fetch time.
  /// </summary>
  public class CacheMultilinkFetchedValueAdapter : CacheMultilinkAdapter
  {
    public CacheMultilinkFetchedValueAdapter(CacheLocator OwningObject, MultiAssociationEndCachePolicy ListController)
      : base(OwningObject, ListController)
    {
    }

    public override object this[int index]
    {
      get { return this.GetList()[index]; }
    }

    public override int Count
    {
      get { return GetList().Count; }
    }

    public override int IndexOf(object value)
    {
      return this.GetList().IndexOf((CacheLocator)value);
    }

    public override bool Contains(object value)
    {
      return GetList().Contains((CacheLocator)value);
    }

    /// <summary>
    /// The old member content must be a List&lt;CacheLocator&gt;; it is fetched again on every call
    /// instead of being kept.
    /// </summary>
    private List<CacheLocator> GetList()
    {
      object obj = this.ListController.GetOldMemberContent(ListController.GetObjectContents(Locator));
      return (List<CacheLocator>)obj;
    }

  }

  public class CacheMultilinkEnumerator : IEnumerator
  {
    /// <summary>
    /// Starts at -1 so that the first MoveNext moves to element 0.
    /// </summary>
    private int m_Index = -1;
    private readonly CacheMultilinkAdapter m_Adapter;

    public object Current
    {
      get { return m_Adapter[m_Index]; }
    }

    public CacheMultilinkEnumerator(CacheMultilinkAdapter adapter)
    {
      m_Adapter = adapter;
    }

    /// <summary>
    /// Count is read again on each step, so the adapter's current length decides where enumeration
    /// stops.
    /// </summary>
    public bool MoveNext()
    {
      m_Index++;
      return m_Index < m_Adapter.Count;
    }

    public void Reset()
    {
      this.m_Index = -1;
    }
  }

}
