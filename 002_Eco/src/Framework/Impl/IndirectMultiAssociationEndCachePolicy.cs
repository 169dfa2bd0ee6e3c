using System.Collections.Generic;
using System.Diagnostics;
using Eco.UmlRt;
using Eco.Cache;

namespace Eco.Framework.Impl
{
    /// <summary>
    /// Handles indirect multi associations. These are presented to the
    /// framework as ordinary multi ends
    /// </summary>
    public class IndirectMultiAssociationEndCachePolicy 
        : MainMultiAssociationEndCachePolicy, IIndirectController, IOtherEndController 
    {
        /// <summary>
        /// The three policies below are resolved in Pass2 and stay null until then, so no link
        /// method may run before Pass2 has completed.
        /// </summary>
        InnerAssociationEndCachePolicy m_InnerEndPointingAwayPolicy = null;
        LinkObjectMultiAssociationEndCachePolicy m_IndirectEndPolicy = null;
        InnerAssociationEndCachePolicy m_InnerEndPointingHerePolicy = null;

        public IndirectMultiAssociationEndCachePolicy(
            ClassCachePolicy Owner,
            Eco.UmlRt.IAssociationEnd AssociationEnd,
            int MemberContentIndex,
            int FlagIndex)
            : base(Owner, AssociationEnd, MemberContentIndex, FlagIndex)
        {
        }

        /// <summary>
        /// Changing the visible end must also notify the end that points to the link objects, since
        /// both present the same association.
        /// </summary>
        protected override void Changed(
            CacheLocator locator)
        {
            base.Changed(locator);
            OwningCache.MemberChanged(
                locator,
                AssociationEnd.EndPointingToAssociationClass);
        }

        /// <summary>
        /// Adds a link object to both the current and the fetched state. The link object list
        /// always gets the new locator, while the target list gets an entry only when the link
        /// object already points somewhere.
        /// </summary>
        public void LinkTo_CurrentAndFetched(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // The fetched lists are updated only if an old value has been saved, so a member that
            // was never loaded gets no old value created for it.
            if (GetHasOldValue(GetObjectContents(owningObject)))
            {
                LinkTo_fetched(newLocator, owningObject);
            }
            m_IndirectEndPolicy.InternalAddLocator(owningObject, newLocator);
            CacheLocator linkTargetLocator =
                GetLinkObjectOtherLinkLocator(newLocator);
            if (linkTargetLocator != null)
            {
                InternalAddLocator(owningObject, linkTargetLocator);
            }
            ValueChanged(owningObject);
        }

        /// <summary>
        /// This is the reverse of LinkTo_CurrentAndFetched. The fetched state is removed first,
        /// then the link object by index, then its target.
        /// </summary>
        public void Unlink_CurrentAndFetched(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            if (GetHasOldValue(GetObjectContents(owningObject)))
            {
                Unlink_fetched(oldLocator, owningObject);
            }
            Debug.Assert(GetEnsuredLinkLocatorList(owningObject).Contains(oldLocator));
            CacheLocator linkTargetLocator;
            // The link object is removed by position after the assert has checked that it is
            // present. A missing entry would give -1, and RemoveAt would then throw.
            int index = GetEnsuredLinkLocatorList(owningObject).IndexOf(oldLocator);
            GetEnsuredLinkLocatorList(owningObject).RemoveAt(index);
            linkTargetLocator = GetLinkObjectOtherLinkLocator(oldLocator);
            if (linkTargetLocator != null)
            {
                // Remove takes out the first equal entry. If two link objects point to the same
                // target, the target list ends up the same length as the link list, but the
                // removed target may not be in the same position as the removed link object.
                GetEnsuredContentAsLocatorList(owningObject).Remove(linkTargetLocator);
            }
            ValueChanged(owningObject);

        }

        /// <summary>
        /// Freeing would clear lists that the link object end also uses, so this override does
        /// nothing.
        /// </summary>
        public override void FreeContent()
        {
            //Do not free content for indirect ends
            // they share lists...
        }

        /// <summary>
        /// Both lists are sorted by the order numbers of the link objects. Each call gets its own
        /// copy of the key array because ResortContents may reorder the array it is given, and both
        /// lists must be sorted by identical starting keys. For example, order numbers {2,0,1} sort
        /// both lists into the positions 1,2,0.
        /// </summary>
        protected override void Resort(CacheLocator owningObject)
        {
            int count = GetCount(owningObject);
            if (count < 2)
                return;
            int[] importance = new int[count];
            int[] importancesecondlist = new int[count];
            for (int i = 0; i < count; i++)
            {
                importance[i] = GetLinkObjectOwnLinkOrderNo(i, owningObject);
                importancesecondlist[i] = importance[i];
            }
            ResortContents(owningObject, importance);
            m_IndirectEndPolicy.ResortContents(owningObject, importancesecondlist);
            ValueChanged(owningObject);
            Debug.Assert(IsInOrder(owningObject));
        }

        /// <summary>
        /// An unordered end counts as in order without checking, because only an ordered end keeps
        /// its own order numbers.
        /// </summary>
        protected override bool IsInOrder(CacheLocator owningObject)
        {
            int count = GetCount(owningObject);
            if (count < 2 || AssociationEnd.Ordering != OrderingKind.Ordered)
                return true;
            int teststart = GetLinkObjectOwnLinkOrderNo(0, owningObject); ;

            for (int index = 1; index < count; index++)
            {
                int testimportance = GetLinkObjectOwnLinkOrderNo(index, owningObject);
                // Link objects whose contents are null are skipped, so they do not break the
                // ascending sequence.
                if (GetObjectContents(GetEnsuredLinkLocatorList(owningObject)[index]) != null)
                {
                    if (teststart > testimportance)
                        return false;
                    teststart = testimportance;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the inner end that points away from the owner to reach the object that the link
        /// object connects to. The result is null when the link object is not linked there.
        /// </summary>
        private CacheLocator GetLinkObjectOtherLinkLocator(
            CacheLocator LinkObjectLocator)
        {
            return m_InnerEndPointingAwayPolicy.GetContentsAsLocator(LinkObjectLocator);
        }

        /// <override />
        public void Unlink_Current(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            Debug.Assert(GetEnsuredLinkLocatorList(owningObject).Contains(oldLocator));
            PreChange(owningObject);
            GetEnsuredLinkLocatorList(owningObject).Remove(oldLocator);

            CacheLocator linkTargetLocator =
                GetLinkObjectOtherLinkLocator(oldLocator);
            if (linkTargetLocator != null)
            {
                GetEnsuredContentAsLocatorList(owningObject).Remove(linkTargetLocator);
            }
            ValueChanged(owningObject);
        }

        /// <override />
        public void LinkTo_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            PreChange(owningObject);
            m_IndirectEndPolicy.InternalAddLocator(owningObject, newLocator);
            CacheLocator linkTargetLocator =
                GetLinkObjectOtherLinkLocator(newLocator);
            if (linkTargetLocator != null)
            {
                InternalAddLocator(owningObject, linkTargetLocator);
            }
            // For an ordered end, the new link object gets the number of its predecessor plus
            // one, or 0 when it is the only one. For example, if the last existing order number is
            // 4, the new one gets 5.
            if (AssociationEnd.Ordering == OrderingKind.Ordered)
            {
                int linkOrder;
                int linkCount = GetCount(owningObject);
                if (linkCount > 1)
                    linkOrder = GetLinkObjectOwnLinkOrderNo(linkCount - 2, owningObject) + 1;
                else
                    linkOrder = 0;
                SetLinkObjectOwnLinkOrderNo(linkCount - 1, owningObject, linkOrder);
            }
            ValueChanged(owningObject);
        }

        /// <summary>
        /// This method is used both as an indirect controller, ie called from the inner
        /// ends of an indirect association, but also for the LinkTo for straight associations
        /// which are really indirect under the hood
        /// </summary>
        /// <param name="referredLocator"></param>
        /// <param name="owningObject"></param>
        public void AdjustIndirectAdd(
            CacheLocator referredLocator,
            CacheLocator owningObject)
        {
            InternalAddLocator(owningObject, referredLocator);
            Debug.Assert(GetCount(owningObject) == m_IndirectEndPolicy.GetCount(owningObject));
        }

        public void AdjustIndirectRemove(CacheLocator referredLocator, CacheLocator owningObject)
        {
            GetEnsuredContentAsLocatorList(owningObject).Remove(referredLocator);
            Debug.Assert(GetCount(owningObject) == m_IndirectEndPolicy.GetCount(owningObject));
        }


        /// <summary>
        /// Gets the order of link object taken from the associated LinkObjectMultiEndPolicy
        /// </summary>
        /// <param name="index">index of link object to question</param>
        /// <param name="owningObject">Owning object</param>
        /// <returns>the order of the link object</returns>
        int GetLinkObjectOwnLinkOrderNo(int index, CacheLocator owningObject)
        {
            CacheLocator linkObjectLocator =
                GetEnsuredLinkLocatorList(owningObject)[index];
            return
                m_InnerEndPointingHerePolicy.GetOrderNo(linkObjectLocator);

        }

        /// <summary>
        /// Sets the order of a linkobject.
        /// For internal use, must be called regardless of the real indirect multiass type
        /// </summary>
        /// <param name="index"></param>
        /// <param name="owningObject"></param>
        /// <param name="value"></param>
        void SetLinkObjectOwnLinkOrderNo(int index, CacheLocator owningObject, int value)
        {
            CacheLocator linkObjectLocator =
                GetEnsuredLinkLocatorList(owningObject)[index];
            m_InnerEndPointingHerePolicy.SetOrderNo(linkObjectLocator, value);
        }

        /// <summary>
        /// Gets the ensured link object locator list.
        /// Is dangerous to keep instance around, since it might eg not be ordered by link object order.
        /// </summary>
        /// <param name="owningObject">Owning object.</param>
        /// <returns>the ensured link object list.</returns>
        public List<CacheLocator> GetEnsuredLinkLocatorList(CacheLocator owningObject)
        {
            return m_IndirectEndPolicy.GetEnsuredContentAsLocatorList(owningObject);

        }

        /// <summary>
        /// The indirect end belongs to this class. The two inner ends belong to the link object
        /// class, which is why they are looked up in OwningCache.
        /// </summary>
        public override void Pass2()
        {
            base.Pass2();
            m_IndirectEndPolicy = (LinkObjectMultiAssociationEndCachePolicy)
                Owner.GetMemberPolicy(AssociationEnd.EndPointingToAssociationClass);
            m_InnerEndPointingAwayPolicy = (InnerAssociationEndCachePolicy)
                OwningCache.GetMemberPolicy(AssociationEnd.AssociationClassEndPointingAway);
            m_InnerEndPointingHerePolicy = (InnerAssociationEndCachePolicy)
                OwningCache.GetMemberPolicy(AssociationEnd.AssociationClassEndPointingHere);
        }

        /// <override />
        public override void SaveOldValue(
            object[] objectContents)
        {
            // For indirect associations, the owned end is responsible for collecting
            // link or inner object locators. The main class need only locators for
            // linked objects
            CopyOldLocatorList(objectContents);

            // The old lists of both ends are saved together, so their lengths must match just like
            // the current lists do.
            m_IndirectEndPolicy.SaveOldValue(objectContents);
            Debug.Assert(((List<CacheLocator>)GetOldMemberContent(objectContents)).Count ==
                ((List<CacheLocator>)m_IndirectEndPolicy.GetOldMemberContent(objectContents)).Count);
        }

        /// <override />
        public override void ClearOldValue(
            object[] objectContents)
        {
        }

        /// <summary>
        /// The other end is looked up through the current inner value. If it is null, a null entry
        /// is added to the old target list.
        /// </summary>
        public void LinkTo_fetched(CacheLocator newLocator, CacheLocator owningObject)
        {
            ((List<CacheLocator>)GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Add(
                GetLinkObjectOtherLinkLocator(newLocator));
            ((List<CacheLocator>)m_IndirectEndPolicy.GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Add(
                newLocator);
        }

        public void Unlink_fetched(CacheLocator oldLocator, CacheLocator owningObject)
        {
            ((List<CacheLocator>)m_IndirectEndPolicy.GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Remove(
                oldLocator);
            // This reads the link object's fetched target rather than its current one, so a relink
            // after loading still removes the correct old target.
            CacheLocator targetLocator = (CacheLocator)
                m_InnerEndPointingAwayPolicy.GetEnsuredOldMemberContent(GetObjectContents(oldLocator));
            if (targetLocator != null)
            {
                ((List<CacheLocator>)GetEnsuredOldMemberContent(GetObjectContents(owningObject))).Remove(
                    targetLocator);
            }
        }

        /// <override />
        public override int GetCount(CacheLocator owningObject)
        {
            List<CacheLocator> list = m_IndirectEndPolicy.GetContentAsLocatorList(owningObject);
            if (list == null)
                return 0;
            else
                return list.Count;
        }


    }
}
