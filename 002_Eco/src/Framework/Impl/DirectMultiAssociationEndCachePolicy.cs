/*
 * Keeps the many side of a direct association as a list of locators in the owning object's
 * content, plus an optional copy of the fetched list as its old value. For ordered ends, the order
 * numbers live on the objects at the other end. They are read and written through the opposite
 * DirectSingleAssociationEndCachePolicy, found in Pass2, so ordering works only after Pass2. The
 * link and unlink methods change the current list, the fetched copy or both, and the ones that
 * touch the current list end with ValueChanged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Eco.DataRepresentation;

namespace Eco.Framework.Impl {
  public class DirectMultiAssociationEndCachePolicy : MainMultiAssociationEndCachePolicy, IOtherEndController {

    #region Fields

    /// <summary>
    /// Set in Pass2; null until then.
    /// </summary>
    protected DirectSingleAssociationEndCachePolicy m_OppositeEndPolicy = null;
    #endregion Fields

    #region Constructors

    public DirectMultiAssociationEndCachePolicy(ClassCachePolicy Owner, Eco.UmlRt.IAssociationEnd AssociationEnd, int MemberContentIndex, int FlagIndex) : base(Owner, AssociationEnd, MemberContentIndex, FlagIndex) {

    }
    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// A list that was never created counts as empty, without allocating one.
    /// </summary>
    public override int GetCount(CacheLocator owningObject) {
      List<CacheLocator> l = GetContentAsLocatorList(owningObject);
      if (l == null)
        return 0;
      else
        return l.Count;
    }

    /// <summary>
    /// The fetched copy is updated only when an old value has been saved; the current list gets the
    /// locator either way.
    /// </summary>
    public void LinkTo_CurrentAndFetched(CacheLocator newLocator, CacheLocator owningObject) {
      if (GetHasOldValue(GetObjectContents(owningObject)))
        LinkTo_fetched(newLocator, owningObject);
      InternalAddLocator(owningObject,newLocator);
      ValueChanged(owningObject);
    }

    public void LinkTo_Current(CacheLocator newLocator, CacheLocator owningObject) {
      PreChange(owningObject);
      // New
      EnsureOrder(owningObject);
      // The list was put in order just before this append, so the new locator can take an order
      // number after the current last one.
      InternalAddLocator(owningObject,newLocator);
      if (AssociationEnd.Ordering == Eco.UmlRt.OrderingKind.Ordered) {
        int newOrderNo;
        int count = GetCount(owningObject);
        // The new item gets the previous last item's order number plus one, or 0 when it is alone.
        // Example: order numbers 0 and 3 before the add give count 3 and the new number 4 at index
        // 2.
        if (count > 1)
          newOrderNo = GetOtherEndOrderNo(count - 2, owningObject) + 1;
        else
          newOrderNo = 0;
        SetOtherEndOrderNo(count - 1, owningObject, newOrderNo);
      }
      // Old
      ValueChanged(owningObject);
    }

    public void Unlink_CurrentAndFetched(CacheLocator oldLocator, CacheLocator owningObject) {
      if (GetHasOldValue(GetObjectContents(owningObject)))
        Unlink_fetched(oldLocator, owningObject);

      // The assertion runs only in debug builds; List.Remove drops the first match and does
      // nothing if the locator is missing.
      Debug.Assert(IncludesLocator(oldLocator, owningObject));
      GetEnsuredContentAsLocatorList(owningObject).Remove(oldLocator);

      ValueChanged(owningObject);
    }

    public void Unlink_Current(CacheLocator oldLocator, CacheLocator owningObject) {
      Debug.Assert(IncludesLocator(oldLocator, owningObject));

      PreChange(owningObject);
      // New
      GetEnsuredContentAsLocatorList(owningObject).Remove(oldLocator);
      // Old
      ValueChanged(owningObject);
    }

    public override void FreeContent() {
    }
    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Collects each item's opposite-end order number as a sort key and lets ResortContents reorder
    /// the list by those keys.
    /// </summary>
    protected override void Resort(CacheLocator owningObject) {
      int count = GetCount(owningObject);
      if (count < 2)
        return;
      int[] keys = new int[count];
      for (int i = 0; i < count; i++) {
        keys[i] = GetOtherEndOrderNo(i, owningObject);
      }
      ResortContents(owningObject,keys);
      Debug.Assert(IsInOrder(owningObject));
    }

    /// <summary>
    /// Unordered ends and lists of fewer than two items count as in order. Equal order numbers are
    /// allowed; only a decrease fails.
    /// </summary>
    protected override bool IsInOrder(CacheLocator owningObject) {
      int count = GetCount(owningObject);
      if (count < 2 || AssociationEnd.Ordering != Eco.UmlRt.OrderingKind.Ordered)
        return true;

      int oldOrderNo = GetOtherEndOrderNo(0, owningObject);
      for (int i = 1; i < count; i++) {
        int newOrderNo = GetOtherEndOrderNo(i, owningObject);
        if (oldOrderNo > newOrderNo)
          return false;
        oldOrderNo = newOrderNo;
      }
      return true;
    }

    /// <summary>
    /// The order number is stored on the linked object through the opposite single-end policy.
    /// </summary>
    protected void SetOtherEndOrderNo(int index, CacheLocator owningObject, int value) {
      CacheLocator locator = GetEnsuredContentAsLocatorList(owningObject)[index];
      m_OppositeEndPolicy.SetOrderNo(locator, value);
    }

    public override void Pass2() {
      base.Pass2();
      // The opposite end must use DirectSingleAssociationEndCachePolicy, or this cast throws.
      m_OppositeEndPolicy = (DirectSingleAssociationEndCachePolicy)OwningCache.GetMemberPolicy(AssociationEnd.OppositeEnd);
    }

    /// <summary>
    /// Saves a copy, so later edits of the current list leave the fetched value unchanged.
    /// </summary>
    public override void SaveOldValue(object[] objectContents) {
      CopyOldLocatorList(objectContents);
    }

    public override void ClearOldValue(object[] objectContents) {
    }
    #endregion Protected Methods

    #region IOtherEndController Members

    /// <summary>
    /// Edits only the saved fetched list and raises no ValueChanged.
    /// </summary>
    public void LinkTo_fetched(CacheLocator newLocator, CacheLocator owningObject) {
      ((List<CacheLocator>)GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Add(newLocator);
    }

    public void Unlink_fetched(CacheLocator oldLocator, CacheLocator owningObject) {
      ((List<CacheLocator>)GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Remove(oldLocator);
    }

    protected int GetOtherEndOrderNo(int index, CacheLocator owningObject) {
      CacheLocator locator = GetEnsuredContentAsLocatorList(owningObject)[index];
      return m_OppositeEndPolicy.GetOrderNo(locator);
    }
    #endregion
  }
}
