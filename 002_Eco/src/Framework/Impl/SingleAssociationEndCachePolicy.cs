/*
 * Base for single association ends. One member slot holds the target locator, and for ends whose
 * opposite is an ordered multi end, the next slot holds the end's order number, with -1 meaning
 * "no position". Fetched values live in the old-member content and the old-values array. Current
 * values are set through the abstract SetLocator_Current, which each subclass defines.
 */
using System;
using Eco.DataRepresentation;
using Eco.Handles;
using Eco.UmlRt;
using Eco.Framework.Impl;

namespace Eco.Framework.Impl
{
    public abstract class SingleAssociationEndCachePolicy
        : AssociationEndCachePolicy
    {
        /// <summary>
        /// Example: with memberContentIndex 7 on an ordered opposite multi end, the order number
        /// sits at index 8 and GetMemberSlots returns 2; otherwise the index is -1 and only one
        /// slot is used.
        /// </summary>
        public SingleAssociationEndCachePolicy(
            ClassCachePolicy owner,
            IAssociationEnd associationEnd,
            int memberContentIndex,
            int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
            // An order number slot is only kept when the opposite end is a multi end and
            // ordered. In that case this end stores its position within the opposite list.
            if ((associationEnd.AssociationEndKind == AssociationEndKind.Normal
             || associationEnd.AssociationEndKind ==  AssociationEndKind.InnerLink)
             && !((IStructuralFeature)associationEnd.OppositeEnd).Multiplicity.IsSingle
             && associationEnd.OppositeEnd.Ordering == OrderingKind.Ordered)
                m_OrderNoIndex = memberContentIndex + 1;
            else
                m_OrderNoIndex = -1;
        }
        /// <summary>
        /// The field initializer runs before the constructor body, which always overwrites it with
        /// an index or -1.
        /// </summary>
        private int m_OrderNoIndex = 0;


        protected int OrderNoIndex
        {
            get { return m_OrderNoIndex; }
        }

        /// <override />
        public override int GetMemberSlots()
        {
            if (m_OrderNoIndex == -1)
                return 1;
            else
                return 2;
        }

        public int GetOrderNo(CacheLocator locator)
        {
            return GetOrderNo(GetObjectContents(locator));
        }
        public int GetOrderNo(object[] objectContents)
        {
            // The slot must hold a boxed int, which Initialize guarantees by setting it to -1 for
            // new objects.
            if (m_OrderNoIndex == -1)
                return -1;
            else
                return (int)objectContents[m_OrderNoIndex];
        }
        public void SetOrderNo(CacheLocator locator, int value)
        {
            SetOrderNo(GetObjectContents(locator), value);
        }
        public void SetOrderNo(object[] objectContents, int value)
        {
            // On an unordered end, -1 is accepted and ignored, and any other value throws.
            if (m_OrderNoIndex == -1 && value != -1)
                throw new ArgumentException("Internal error, SetOrderNo on unordered end", "value");
            if (m_OrderNoIndex != -1)
                objectContents[m_OrderNoIndex] = value;
        }

        /// <override />
        public override void Initialize(object[] objectContents)
        {
            base.Initialize(objectContents);
            if (m_OrderNoIndex != -1)
                objectContents[m_OrderNoIndex] = ClassCachePolicy.BoxedMinusOne;
        }

        public abstract void SetLocator_Current(CacheLocator newLocator, CacheLocator owningObject);

        public CacheLocator GetContentsAsLocator(CacheLocator owningObject)
        {
            return (CacheLocator)GetContents(owningObject);
        }

        /// <summary>
        /// By default the order number is not changed here; the direct end overrides this.
        /// </summary>
        public virtual void SetOrderNo_cache(int orderNo, CacheLocator owningObject)
        {
        }

        /// <override />
        public override void SetFetchedValue(
            CacheLocator owningObject,
            object value)
        {
            if (!((IStructuralFeature)AssociationEnd).IsStoredInObject)
                throw new InvalidOperationException(HandlesStringRes.sCannotSetValueOfNonembeddedLinkInCache);
            if (((IStructuralFeature)AssociationEnd).IsStoredInObject)
            {
                CacheLocator newLocator = (CacheLocator)value;
                // The previous fetched value is read before it is overwritten, so the opposite
                // end's fetched link can be moved from the old target to the new one.
                CacheLocator oldLocator = (CacheLocator)OwningCache.GetFetchedValue(owningObject, AssociationEnd);
                if (oldLocator != null)
                    MainOppositeEndController.Unlink_fetched(owningObject, oldLocator);
                if (newLocator != null)
                    MainOppositeEndController.LinkTo_fetched(owningObject, newLocator);
            }
            SetOldMemberContent(GetObjectContents(owningObject), value);
        }

        public override object GetFetchedValue(CacheLocator owningObject)
        {
            return GetOldMemberContent(GetObjectContents(owningObject));
        }
        
        /// <override />
        public override void SetCurrentValue(
            CacheLocator owningObject,
            object value)
        {
            // The value must be a CacheLocator or null, otherwise the cast throws.
            CacheLocator newLocator = (CacheLocator)value;
            SetLocator_Current(newLocator, owningObject);
        }

        /// <override />
        public override object GetCurrentValue(
            CacheLocator owningObject)
        {
            return GetContents(owningObject);
        }

        public int GetFetchedOrderNo(CacheLocator locator)
        {
            // An unordered end gives -1. Otherwise the old-values array at the order slot must
            // already hold an int, as SaveOldValue or deserialization leave it.
            if (m_OrderNoIndex == -1)
                return -1;
            else
                return (int)GetEnsuredOldValues(GetObjectContents(locator))[OrderNoIndex];
        }
    }
}
