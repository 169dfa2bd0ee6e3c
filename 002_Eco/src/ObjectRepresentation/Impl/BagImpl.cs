using System;
using System.Collections.Generic;

namespace Eco.ObjectRepresentation.Impl {
  /// <summary>
  /// A hash table that keeps track of how many times an element have been inserted, i.e. how many times it is present as a key in the table
  /// </summary>
  internal sealed class BagImpl {
    private static readonly object BoxedOne = 1;
    private int m_Count;
    private readonly Dictionary<IElement, int> m_Hashtable;

    public BagImpl(int capacity, IEqualityComparer<IElement> ec) {
      m_Hashtable = new Dictionary<IElement, int>(capacity, ec);
    }

    public BagImpl(IEqualityComparer<IElement> ec) {
      m_Hashtable = new Dictionary<IElement, int>(ec);
    }

    /// <summary>
    /// The number of elements in this set.
    /// </summary>
    public int Count {
      get { return m_Count; }
    }

    /// <summary>
    /// Computes the occurrence of an element in this set.
    /// </summary>
    public int Occurrence(IElement value) {
      int i = 0;
      // A missing key leaves i at 0, so an absent element has occurrence 0.
      m_Hashtable.TryGetValue(value, out i);
      return i;
    }

    /// <summary>
    /// Determines whether an element is present in this set.
    /// </summary>
    public bool Contains(IElement value) {
      return m_Hashtable.ContainsKey(value);
    }

    /// <summary>
    /// Determines whether this set is equal to the specified set
    /// </summary>
    public bool Equals(BagImpl bi) {
      // Matching distinct keys and matching totals, plus per-key counts, are needed to prove the
      // two bags equal.
      if (m_Hashtable.Count != bi.m_Hashtable.Count) return false;
      if (Count != bi.Count) return false;
      foreach (IElement element in m_Hashtable.Keys)
        if (!m_Hashtable[element].Equals(bi.Occurrence(element)))
          return false;

      return true;
    }

    /// <summary>
    /// Adds an element to this set.
    /// </summary>
    public void Add(IElement value) {
      m_Hashtable[value] = Occurrence(value) + 1;
      m_Count++;
    }

    /// <summary>
    /// Removed an element from this set.
    /// </summary>
    public void Remove(IElement value) {
      int occ = Occurrence(value);
      // Removing an absent element does nothing and leaves Count unchanged.
      if (occ == 0)
        return;
      // The key is dropped at its last occurrence so that Contains and the key count stay exact.
      if (occ == 1)
        m_Hashtable.Remove(value);
      else
        m_Hashtable[value] = occ - 1;
      m_Count--;
    }

  }
}
