/*
 * Provides list-backed collection bases with indexed read access, membership tests, copying,
 * sorting and enumeration. CollectionBaseX and CollectionBaseY are identical generic wrappers
 * around a private List. The two model element variants also keep a dictionary from Name to
 * element, filled by Add. That dictionary ignores case and culture, so name lookups are fast while
 * the list keeps insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Interfaces;

namespace Eco.UmlRt.Impl
{
  public class CollectionBaseX<T> : ICollection, IEnumerable<T>
  {
    // collection m_List
    private List<T> m_List;

    // construction
    protected CollectionBaseX()
    {
      m_List = new List<T>();
    }

    #region Base collection methods

    public virtual void Add(T Item)
    {
      m_List.Add(Item);
    }

    protected T BaseGetItem(int index)
    {
      return m_List[index];
    }

    #endregion

    #region implemetation of collection methods

    public T this[int index]
    {
      get { return m_List[index]; }
    }

    public bool Contains(T item)
    {
      return m_List.Contains(item);
    }

    /// <summary>
    /// Copies through the non-generic ICollection view of the list, so any compatible Array can
    /// receive the items starting at index.
    /// </summary>
    public void CopyTo(Array arr, int index)
    {
      ((ICollection)m_List).CopyTo(arr, index);
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    /// <summary>
    /// SyncRoot is the inner list and IsSynchronized is false, so callers that share the collection
    /// across threads lock on it themselves.
    /// </summary>
    public object SyncRoot
    {
      get { return m_List; }
    }

    /// <summary>
    /// Both this enumerator and the explicit generic one return the inner list's enumerator. Adding
    /// items during a foreach therefore makes the enumeration throw InvalidOperationException.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    public void Sort(IComparer<T> comparer)
    {
      m_List.Sort(comparer);
    }

    public int Count
    {
      get { return m_List.Count; }
    }

    #endregion
  }

  /// <summary>
  /// Same members and behaviour as CollectionBaseX.
  /// </summary>
  public class CollectionBaseY<T> : ICollection, IEnumerable<T>
  {
    // collection m_List
    private List<T> m_List;

    // construction
    protected CollectionBaseY()
    {
      m_List = new List<T>();
    }

    #region Base collection methods

    public virtual void Add(T Item)
    {
      m_List.Add(Item);
    }

    protected T BaseGetItem(int index)
    {
      return m_List[index];
    }

    #endregion

    #region implemetation of collection methods

    public T this[int index]
    {
      get { return m_List[index]; }
    }

    public bool Contains(T item)
    {
      return m_List.Contains(item);
    }

    public void CopyTo(Array arr, int index)
    {
      ((ICollection)m_List).CopyTo(arr, index);
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return m_List; }
    }

    public IEnumerator GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    public void Sort(IComparer<T> comparer)
    {
      m_List.Sort(comparer);
    }

    public int Count
    {
      get { return m_List.Count; }
    }

    #endregion
  }

  /// <summary>
  /// Non-generic model element collection that adds name lookup on top of CollectionBaseX.
  /// </summary>
  public class ModelElementNamedCollectionBase : CollectionBaseX<IModelElement>, IModelElementCollection
  {
    //to have a default constructor
    public ModelElementNamedCollectionBase() { }

    //empty dictionary with a comparer that ignores case and culture issues
    private Dictionary<string, IModelElement> m_NameDictionary = new Dictionary<string,IModelElement>(StringComparer.InvariantCultureIgnoreCase);

    public override void Add(IModelElement item)
    {
      base.Add(item);
      // Names must be unique ignoring case: adding both Order and ORDER makes the dictionary throw
      // ArgumentException.
      m_NameDictionary.Add(item.Name, item);
    }

    protected object BaseGetItemByName(string name)
    {
      return GetItemByName(name);
    }

    // Get by name
    public IModelElement GetItemByName(string Name)
    {
      IModelElement found;
      // A missing name yields null instead of throwing.
      m_NameDictionary.TryGetValue(Name, out found);
      return found;
    }
    
    #region IModelElementCollection Members

    IModelElement IModelElementCollection.GetItemByName(string Name)
    {
      // Through the interface, an unknown name throws KeyNotFoundException, unlike the public
      // GetItemByName.
      return m_NameDictionary[Name];
    }

    IModelElement IModelElementCollection.this[int index]
    {
      get { return this[index]; }
    }
    
    bool IModelElementCollection.Contains(IModelElement item)
    {
      // A null item is reported as absent without searching the list.
      if (item != null)
        return Contains(item);
      else
        return false;
    }

    #endregion

    /// <summary>
    /// Returns a sorted copy and leaves the collection's own order unchanged. string.Compare is
    /// culture-sensitive and case-sensitive, so this order can differ from the case-insensitive
    /// name matching.
    /// </summary>
    public IList<IModelElement> OrderedByName()
    {
      var result = new List<IModelElement> ();
      foreach (IModelElement item in this) result.Add (item);
      result.Sort (new NameComparer ());
      return result;
    }

    private class NameComparer : IComparer<IModelElement>
    {
      public int Compare (IModelElement x, IModelElement y)
      {
        return string.Compare (x.Name, y.Name);
      }
    }
  }

  /// <summary>
  /// Typed variant whose indexer, enumerator and GetItemByName return T; names are unique ignoring
  /// case, as in the class above.
  /// </summary>
  public class ModelElementCollectionBaseY<T> : IEnumerable<T>, IModelElementCollection where T : IModelElement
  {
    // list of objects
    private List<T> m_List;

    //empty dictionary with a comparer that ignores case and culture issues
    private Dictionary<string, T> m_NameDictionary = new Dictionary<string, T>(StringComparer.InvariantCultureIgnoreCase);

    // construction
    protected ModelElementCollectionBaseY()
    {
      m_List = new List<T>();
    }

    #region Base collection methods

    protected T BaseGetItem(int index)
    {
      return m_List[index];
    }

    #endregion

    #region implemetation of collection methods

    public T this[int index]
    {
      get { return m_List[index]; }
    }

    public bool Contains(T item)
    {
      return m_List.Contains(item);
    }

    public void CopyTo(Array arr, int index)
    {
      ((ICollection)m_List).CopyTo(arr, index);
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return m_List; }
    }

    public IEnumerator GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
      return m_List.GetEnumerator();
    }

    public void Sort(IComparer<T> comparer)
    {
      m_List.Sort(comparer);
    }

    public int Count
    {
      get { return m_List.Count; }
    }

    #endregion

    public virtual void Add(T item)
    {
      m_List.Add(item);
      // A second item whose name matches an existing one, ignoring case, makes this throw
      // ArgumentException.
      m_NameDictionary.Add(item.Name, item);
    }

    protected object BaseGetItemByName(string name)
    {
      return GetItemByName(name);
    }

    // Get by name
    public T GetItemByName(string Name)
    {
      T found;
      // A missing name yields default(T), which is null for reference types.
      m_NameDictionary.TryGetValue(Name, out found);
      return found;
    }

    #region IModelElementCollection Members

    IModelElement IModelElementCollection.GetItemByName(string Name)
    {
      // The interface lookup throws KeyNotFoundException for an unknown name.
      return m_NameDictionary[Name];
    }

    IModelElement IModelElementCollection.this[int index]
    {
      get { return (IModelElement)this[index]; }
    }

    bool IModelElementCollection.Contains(IModelElement item)
    {
      // Items that are not a T, including null, are reported as absent.
      if (item is T)
        return Contains((T)item);
      else
        return false;
    }

    #endregion
  }
}
