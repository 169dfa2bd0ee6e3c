/*
 * Stores a multi-valued association end as a List of locators in the owning object's content slot,
 * created on first use. The end is exposed through current and fetched value adapters, and its
 * whole value cannot be assigned. Subclasses supply counting and ordering. Index lookups go
 * through EnsureOrder first, and ResortContents reorders the list by keys the subclass computes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eco.DataRepresentation;

namespace Eco.Framework.Impl {
  public abstract class MultiAssociationEndCachePolicy : AssociationEndCachePolicy {

    #region Constructors

    public MultiAssociationEndCachePolicy(ClassCachePolicy owner, Eco.UmlRt.IAssociationEnd associationEnd, int memberContentIndex, int flagIndex) : base(owner, associationEnd, memberContentIndex, flagIndex) {
    }
    #endregion Constructors

    #region Public Methods

    public override void DoDeserialize(CacheLocator locator, System.IO.Stream source) {
      BinaryReader r = new BinaryReader(source);
      object[] contents = GetObjectContents(locator);
      // The stored member flags are replaced by the byte read, except that bit value 16 stays set
      // if it already was.
      SetMemberFlags(contents, (byte)((r.ReadByte()) | (GetMemberFlags(contents) & 16)));
    }

    public override void DoSerialize(CacheLocator locator, Stream target, EcoSpaceSerializationConfig config) {
      SerializeNonEmbeddedLink(locator, target, config);
    }

    /// <summary>
    /// Creates and stores an empty list on first use, so callers can add to the result.
    /// </summary>
    public List<CacheLocator> GetEnsuredContentAsLocatorList(CacheLocator owningObject) {
      List<CacheLocator> result = GetContentAsLocatorList(owningObject);
      if (result == null) {
        result = new List<CacheLocator>();
        SetContents(owningObject, result);
      }
      return result;
    }

    public List<CacheLocator> GetContentAsLocatorList(CacheLocator owningObject) {
      return (List<CacheLocator>)GetContents(owningObject);
    }

    /// <summary>
    /// Multi-valued ends cannot be assigned as a whole; changes go through the link methods
    /// instead.
    /// </summary>
    public override void SetFetchedValue(CacheLocator owningObject, object value) {
      throw new InvalidOperationException(Eco.Handles.HandlesStringRes.sMultiLinksNotModifiableInICache);
    }

    public override object GetFetchedValue(CacheLocator owningObject) {
      return new CacheMultilinkFetchedValueAdapter(owningObject, this);
    }

    public virtual void FreeContent() {
    }

    public override void SetCurrentValue(CacheLocator owningObject, object value) {
      throw new InvalidOperationException();
    }

    public override object GetCurrentValue(CacheLocator owningObject) {
      return new CacheMultilinkCurrentValueAdapter(owningObject, this);
    }

    // primitives


    public int IndexOfLocator(CacheLocator item, CacheLocator owningObject) {
      // An empty end returns -1 before any ordering or list allocation.
      if (GetCount(owningObject) == 0)
        return -1;
      EnsureOrder(owningObject);
      return GetEnsuredContentAsLocatorList(owningObject).IndexOf(item);
    }

    public bool IncludesLocator(CacheLocator item, CacheLocator owningObject) {
      // Membership does not depend on order, so EnsureOrder is not called here.
      if (GetCount(owningObject) == 0)
        return false;
      return GetEnsuredContentAsLocatorList(owningObject).Contains(item);
    }

    /// <summary>
    /// The index refers to the ordered list; an out-of-range index throws from List.
    /// </summary>
    public CacheLocator GetLocator(int index, CacheLocator owningObject) {
      EnsureOrder(owningObject);
      return GetEnsuredContentAsLocatorList(owningObject)[index];
    }

    /// <summary>
    /// The old value is a separate copy, or an empty list when there is no current list yet.
    /// </summary>
    protected void CopyOldLocatorList(object[] objectContents) {
      List<CacheLocator> oldList = (List<CacheLocator>)GetContents(objectContents);
      if (oldList != null)
        SetOldMemberContent(objectContents, new List<CacheLocator>(oldList));
      else
        SetOldMemberContent(objectContents, new List<CacheLocator>());
    }

    public void InternalAddLocator(CacheLocator owningObject, CacheLocator locator) {
      List<CacheLocator> list = GetEnsuredContentAsLocatorList(owningObject);
      list.Add(locator);
    }

    public abstract void EnsureOrder(CacheLocator owningObject);

    public abstract int GetCount(CacheLocator owningObject);
    #endregion Public Methods

    #region Protected Methods

    public void ResortContents(CacheLocator owningObject, int[] keys) {
      List<CacheLocator> list = GetEnsuredContentAsLocatorList(owningObject);
      CacheLocator[] array = list.ToArray();
      // Sorts keys and locators together by key using the default comparer, and also sorts the
      // keys array in place. Array.Sort is not stable, so items with equal keys may swap. Example:
      // keys 5, 1, 3 with locators A, B, C give B, C, A.
      Array.Sort(keys, array, keys.GetLowerBound(0), keys.Length, null);
      // The sorted items go into a new list, which is stored back into the content slot.
      SetContents(owningObject, new List<CacheLocator>(array));
    }
    #endregion Protected Methods
  }
}
