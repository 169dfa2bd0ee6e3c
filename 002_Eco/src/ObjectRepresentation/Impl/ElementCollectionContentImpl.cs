/*
 * Stores the elements of a collection value as a list, with an optional occurrence-count bag that
 * speeds up membership tests once the list holds at least CreateHashCount elements. Elements are
 * cloned read-only as they are added or inserted, and sets (no duplicates) skip or move an element
 * that is already present. Removals from a large list are only recorded in a second bag. The List
 * property applies all of them in one compacting pass the next time the list is read, while Count
 * subtracts them without compacting. Equality is checked either position by position or by
 * comparing bags.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Eco.ObjectRepresentation.Impl {
  internal sealed class ElementCollectionContentImpl<T> where T : class, IElement {
    // if there are more than CreateHashCount elements Bag will be a hash table instead of a vector search
    const int CreateHashCount = 12;
    /// <summary>
    /// Once a removal starts with Count at or below this, the bag is dropped, and membership falls
    /// back to a linear search until the bag is rebuilt.
    /// </summary>
    const int RemoveHashCount = 8;
    private readonly bool m_NoDuplicates;
    private static readonly object BoxedOne = 1;

    private readonly IList<T> m_List;
    private BagImpl m_BagImpl;
    private BagImpl m_delayedRemove;
    private IElementImplContext m_ElementImplContext;

    /// <summary>
    /// Applies pending removals before returning the list, so every member that reads through List
    /// sees them done. Each list entry matched in the pending bag is dropped and one pending
    /// occurrence is used up, so the earliest copies go. The survivors are shifted down by the
    /// number dropped so far, and the tail is trimmed. Example: [a,b,a,c] with a pending once
    /// becomes [b,a,c].
    /// </summary>
    private IList<T> List {
      get {
        if (m_delayedRemove != null) {
          int rot = 0;
          for (int i = 0, n = m_List.Count; i < n; i++) {
            T value = m_List[i];
            if (m_delayedRemove.Contains(value)) {
              rot++;
              m_delayedRemove.Remove(value);
            } else {
              if (rot > 0)
                m_List[i - rot] = value;
            }
          }
          while (rot-- > 0)
            m_List.RemoveAt(m_List.Count - 1);
          m_delayedRemove = null;
        }
        return m_List;
      }
    }

    /// <summary>
    /// Reading original.List applies the original's pending removals before copying. A mutable copy
    /// gets a growable List. Otherwise it gets a fixed-size array, through which IList inserts and
    /// removals are not supported. The bag is not copied and is rebuilt on demand.
    /// </summary>
    public ElementCollectionContentImpl(ElementCollectionContentImpl<T> original,
                                        bool mutable,
                                        IElementImplContext elementImplContext) {
      m_NoDuplicates = original.m_NoDuplicates;
      m_ElementImplContext = elementImplContext;

      if (mutable)
        m_List = new List<T>(original.List);
      else {
        var newArray = new T[original.Count];
        original.List.CopyTo(newArray, 0);
        m_List = newArray;
      }
    }

    public ElementCollectionContentImpl(bool NoDuplicates,
                                        System.Collections.IEnumerable collection,
                                        bool readOnly,
                                        Eco.UmlRt.IClassifier elementType,
                                        IElementImplContext elementImplContext) {
      if (collection == null)
        throw new ArgumentNullException("collection");

      this.m_NoDuplicates = NoDuplicates;
      this.m_ElementImplContext = elementImplContext;

      var elementDataType = elementType as Eco.UmlRt.IDataType;
      this.m_List = new List<T>();
      foreach (object o in collection) {
        var element = o as T;
        // An item that is already an element must have a type that IsA the element type, or the
        // constructor throws. msg names the expected type, or uses a fixed text when no element
        // type is given.
        if (element != null) {
          string msg = (elementType == null) ? Eco.Interfaces.InterfacesStringRes.sNoElementType
                                             : elementType.Name;
          if (!element.UmlType.IsA(elementType))
            throw new ArgumentNonConformException(element.UmlType.Name, msg);

          this.Add(element);
        } else if (elementDataType is Eco.UmlRt.ITupleType) {
          this.Add(TupleImpl.CreateTupleImpl(elementImplContext,
                                             elementDataType as Eco.UmlRt.ITupleType,
                                             o,
                                             true) as T);
        } else if (elementDataType != null) {
          this.Add(new PrimitiveConstantImpl(elementImplContext,
                                             elementDataType,
                                             o) as T);
        } else {
          IEcoObject eo = o as IEcoObject;
          if (eo != null) {
            IObjectInstance oi = eo.AsIObject().ObjectInstance;
            if (!oi.UmlType.IsA(elementType))
              throw new ArgumentTypeException(oi.UmlType.ObjectType,
                                              elementType.ObjectType);
            this.Add(oi as T);
          }
        }
      }
    }

    /// <summary>
    /// XOR of the element hashes, so the result does not depend on order and matches for contents
    /// that are equal as bags. Pairs of equal elements cancel out, for example [a,a] gives 0.
    /// </summary>
    public int GetIsEqualHashCode() {
      int r = 0;
      for (int i = 0, n = Count; i < n; i++) {
        T e = List[i];
        r ^= e.GetIsEqualHashCode();
      }
      return r;
    }

    /// <summary>
    /// Built lazily from the current list, then kept in step by Add, Insert, the indexer and
    /// RemoveFromHash until it is dropped.
    /// </summary>
    private BagImpl BagImpl {
      get {
        if (m_BagImpl == null) {
          m_BagImpl = new BagImpl(this.List.Count, ElementEqualHash.EqualityComparer);
          int i = this.Count;
          while (i-- > 0)
            m_BagImpl.Add(this.List[i]);
        }
        return m_BagImpl;
      }
    }

    /// <summary>
    /// The same reference short-cuts to true. For a set, equal totals plus each element of this
    /// list occurring exactly once in bi mean the same members. Otherwise per-element counts are
    /// compared.
    /// </summary>
    private bool IsEqual(BagImpl bi) {
      if (bi == BagImpl) return true;
      if (bi.Count != BagImpl.Count) return false;
      if (m_NoDuplicates) {
        foreach (var e in List)
          if (bi.Occurrence(e) != 1)
            return false;
        return true;
      } else
        return BagImpl.Equals(bi);
    }

    /// <summary>
    /// Ordered comparison walks both lists from the end using element IsEqual. Unordered comparison
    /// compares bags, building ec's bag if it does not exist yet.
    /// </summary>
    public bool IsEqual(ElementCollectionContentImpl<T> ec, bool ordered) {
      if (ec == null) throw new ArgumentNullException("ec");
      if (ordered) {
        if (Count != ec.Count)
          return false;
        int i = Count;
        while (i-- > 0) {
          T e = ec[i];
          if (!e.IsEqual(this[i]))
            return false;
        }
        return true;
      } else
        return IsEqual(ec.BagImpl);
    }

    public bool IsEqual(IElementCollection coll, bool ordered) {
      if (coll == null) throw new ArgumentNullException("coll");
      if (Count != coll.Count) return false;
      if (ordered) {
        int i = Count;
        while (i-- > 0)
          if (!coll[i].IsEqual(this[i]))
            return false;
        return true;
      }
      else {
        // When the collection exposes its content, the comparison reuses that content's bag.
        // Otherwise a temporary bag is built from coll's elements.
        var impl = coll as ICollectionContentImplProvider<T>;
        if (impl != null)
          return IsEqual(impl.GetContent(), ordered);
        var bi = new BagImpl(coll.Count, ElementEqualHash.EqualityComparer);
        int i = coll.Count;
        while (i-- > 0)
          bi.Add(coll[i]);
        return IsEqual(bi);
      }
    }

    public System.Collections.IEnumerator GetEnumerator() {
      return List.GetEnumerator();
    }

    public void CopyTo(Array array, int index) {
      (List as System.Collections.ICollection).CopyTo(array, index);
    }

    /// <summary>
    /// In a set, an element already present is ignored. The stored object is a read-only clone, not
    /// the caller's instance.
    /// </summary>
    public void Add(T value) {
      if (m_NoDuplicates && Contains(value))
        return;

      if (value == null)
        throw new ArgumentNullException("value");
      T clone = value.CloneValue(true) as T;
      List.Add(clone);
      if (m_BagImpl != null)
        m_BagImpl.Add(clone);
    }

    public void Clear() {
      List.Clear();
      m_BagImpl = null;
    }

    /// <summary>
    /// Below CreateHashCount elements a linear IsEqual scan is used, which avoids the cost of
    /// building the bag.
    /// </summary>
    public bool Contains(T value) {
      if (Count >= CreateHashCount)
        return BagImpl.Contains(value);
      else
        return IndexOf(value) != -1;
    }

    /// <summary>
    /// toPos counts positions after the element has been taken out, so Move(0,2) on [a,b,c] gives
    /// [b,c,a]. Membership does not change, so the bag is left as it is.
    /// </summary>
    public void Move(int fromPos, int toPos) {
      T tmp = List[fromPos];
      List.RemoveAt(fromPos);
      // The element ends up at toPos.
      List.Insert(toPos, tmp);
    }

    public int IndexOf(T value) {
      int n = Count, i = 0;
      while (i < n) {
        T v = this[i];
        if (v.IsEqual(value))
          return i;
        i++;
      }
      return -1;
    }

    /// <summary>
    /// In a set, an equal element that is already present gets moved. It is removed first, and if
    /// it sat before index, the target shifts down by one to make up for the removal. Example:
    /// inserting a at 2 into [a,b,c] gives index 1 and [b,a,c].
    /// </summary>
    public void Insert(int index, T value) {
      if (value == null)
        throw new ArgumentNullException("value");
      value = value.CloneValue(true) as T;
      if (m_NoDuplicates && Contains(value)) {
        if (IndexOf(value) < index)
          index = index - 1;
        Remove(value);
      }
      List.Insert(index, value);
      if (m_BagImpl != null)
        m_BagImpl.Add(value);
    }

    /// <summary>
    /// Called while Count still includes the element being taken out.
    /// </summary>
    private void RemoveFromHash(IElement value) {
      if (Count <= RemoveHashCount)
        m_BagImpl = null;
      if (m_BagImpl != null)
        m_BagImpl.Remove(value);
    }

    /// <summary>
    /// With at least CreateHashCount elements, the removal is only queued in the pending bag and
    /// taken off the hash bag. The list is compacted later by List, so several removals share one
    /// pass. Smaller lists remove the first equal element at once.
    /// </summary>
    public void Remove(T value) {
      if (Count >= CreateHashCount) {
        if (BagImpl.Contains(value)) {
          if (m_delayedRemove == null)
            m_delayedRemove = new BagImpl(ElementEqualHash.EqualityComparer);
          RemoveFromHash(value);
          m_delayedRemove.Add(value);
        }
      } else {
        int i = IndexOf(value);
        if (i != -1) {
          RemoveFromHash(value);
          List.RemoveAt(i);
        }
      }
    }

    public void RemoveAt(int index) {
      RemoveFromHash(List[index]);
      List.RemoveAt(index);
    }

    /// <summary>
    /// The setter stores value as given, without cloning it, and swaps the old element for the new
    /// one in the bag.
    /// </summary>
    public T this[int index] {
      get {
        return List[index];
      }
      set {
        RemoveFromHash(List[index]);
        List[index] = value;
        if (m_BagImpl != null)
          m_BagImpl.Add(value);
      }
    }

    /// <summary>
    /// While removals are pending, the count is the raw list length minus the pending total, which
    /// avoids a compaction just to count.
    /// </summary>
    public int Count {
      get {
        if (m_delayedRemove == null)
          return List.Count;
        else
          return m_List.Count - m_delayedRemove.Count;
      }
    }
  }
}
