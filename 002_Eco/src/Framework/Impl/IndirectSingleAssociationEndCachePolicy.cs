/*
 * Presents an association that runs through a link object as an ordinary single end. Two slots on
 * the owner work together: this end's slot holds the target object, and m_LinkObjectEndPolicy's
 * slot holds the link object, with the target read from the link object through m_InnerEndPolicy.
 * The link and unlink methods update both slots together, plus their fetched copies when an old
 * value is held, and each change also raises a change on the link-object end. Pass2 must run
 * before use, because it resolves both helper policies. The current value cannot be set directly:
 * SetLocator_Current only checks that the value given matches the stored one.
 */
using System;
using System.IO;
using System.Diagnostics;
using Eco.Handles;
using Eco.UmlRt;
using Eco.Cache;

namespace Eco.Framework.Impl
{
    /// <summary>
    /// Handles the effects of inter-associations: association with link
    /// objects. These are presented to the framework as ordinary single
    /// link ends
    /// </summary>
    public class IndirectSingleAssociationEndCachePolicy
        : SingleAssociationEndCachePolicy, IOtherEndController, IIndirectController
    {
        /// <summary>
        /// Resolved in Pass2; it is null until then, so any linking before Pass2 fails.
        /// </summary>
        LinkObjectSingleAssociationEndCachePolicy m_LinkObjectEndPolicy = null;
        InnerAssociationEndCachePolicy m_InnerEndPolicy = null;

        public IndirectSingleAssociationEndCachePolicy(
            ClassCachePolicy owner,
            IAssociationEnd associationEnd,
            int memberContentIndex,
            int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
        }

        /// <override />
        public override void SetLocator_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // Any value other than the one already stored throws ArgumentException. The slot
            // changes only through the link, unlink and adjust methods.
            if(!object.Equals(GetContents(owningObject), newLocator))
            {
                throw new ArgumentException(HandlesStringRes.sCacheContentMismatch);
            }
        }

        /// <summary>
        /// Returns the target held in the link object's inner end; this is null when the link
        /// object has no target.
        /// </summary>
        private CacheLocator GetLinkObjectOtherLinkLocator(
            CacheLocator LinkObjectLocator)
        {
            return m_InnerEndPolicy.GetContentsAsLocator(LinkObjectLocator);
        }

        /// <summary>
        /// This method is used both as an indirect controller, ie called from the inner
        /// ends of an indirect association, but also for the LinkTo for straight associations
        /// which are really indirect under the hood
        /// </summary>
        /// <param name="ReferredLocator"></param>
        /// <param name="owningObject"></param>
        public void AdjustIndirectAdd(
            CacheLocator ReferredLocator,
            CacheLocator owningObject)
        {
            // The adjust methods update only the target slot; the link-object slot is left as it
            // is.
            SetContents(owningObject, ReferredLocator);
        }

        public void AdjustIndirectRemove(CacheLocator referredLocator, CacheLocator owningObject)
        {
            SetContents(owningObject, null);
        }

        /// <override />
        public void LinkTo_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            Debug.Assert(newLocator != null);
            // Whether the end is linked is judged by the link-object slot, not by the target slot.
            if (GetLinkObjectLocator(owningObject) != null)
            {
                throw new InvalidOperationException(
                    HandlesStringRes.sCannotLinkAssignedSingleLink);
            }

            PreChange(owningObject);
            // The link object is stored first, and the target is then taken from it. That target
            // can be null if the link object's inner end is not set.
            m_LinkObjectEndPolicy.SetContents(owningObject, newLocator);

            SetContents(owningObject, GetLinkObjectOtherLinkLocator(newLocator));
            ValueChanged(owningObject);
        }

        /// <override />
        public void Unlink_Current(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            Debug.Assert(GetLinkObjectLocator(owningObject) == oldLocator);
            Debug.Assert(oldLocator != null);
            PreChange(owningObject);
            m_LinkObjectEndPolicy.SetContents(owningObject, null);
            SetContents(owningObject, null);
            ValueChanged(owningObject);
        }

        public void LinkTo_CurrentAndFetched(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            Debug.Assert(newLocator != null);
            // The linked check comes before the fetched state is updated, so an exception leaves
            // that state unchanged.
            if (GetLinkObjectLocator(owningObject) != null)
            {
                throw new InvalidOperationException(HandlesStringRes.sCannotLinkAssignedSingleLink);
            }

            if (GetHasOldValue(GetObjectContents(owningObject)))
            {
                LinkTo_fetched(newLocator, owningObject);
            }

            m_LinkObjectEndPolicy.SetContents(owningObject, newLocator);

            SetContents(owningObject, GetLinkObjectOtherLinkLocator(newLocator));
            ValueChanged(owningObject);
        }

        public void Unlink_CurrentAndFetched(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            // Precondition: oldLocator is the link object stored now. Both slots are cleared after
            // the fetched copies.
            Debug.Assert(GetLinkObjectLocator(owningObject) == oldLocator);
            Debug.Assert(oldLocator != null);
            if (GetHasOldValue(GetObjectContents(owningObject)))
            {
                Unlink_fetched(oldLocator, owningObject);
            }
            m_LinkObjectEndPolicy.SetContents(owningObject, null);
            SetContents(owningObject, null);
            ValueChanged(owningObject);
        }

        /// <summary>
        /// Reads the link object, not the target, from the paired link-object end on the same
        /// owner.
        /// </summary>
        public CacheLocator  GetLinkObjectLocator(CacheLocator owningObject)
        {
            return m_LinkObjectEndPolicy.GetContentsAsLocator(owningObject);
        }

        /// <summary>
        /// Observers of the link-object end are notified as well, since both slots change together.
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
        /// The casts throw if the model maps these ends to other policy types.
        /// </summary>
        public override void Pass2()
        {
            base.Pass2();
            m_LinkObjectEndPolicy = (LinkObjectSingleAssociationEndCachePolicy)
                Owner.GetMemberPolicy(AssociationEnd.EndPointingToAssociationClass);
            m_InnerEndPolicy = (InnerAssociationEndCachePolicy)
                OwningCache.GetMemberPolicy(AssociationEnd.AssociationClassEndPointingAway);
        }

        /// <override />
        public override void SaveOldValue(
            object[] objectContents)
        {
            // For indirect associations, the owned end is responsible for collecting
            // link or inner object locators. The main class need only locators for
            // linked objects
            CopyOldMemberContent(objectContents);
            // The link-object end copies its own slot into the same old-values array.
            m_LinkObjectEndPolicy.SaveOldValue(objectContents);
        }

        /// <override />
        public override void ClearOldValue(
            object[] objectContents)
        {
            // For indirect associations, the owned end is responsible for clearing inner 
            // objects references
        }

        /// <override />
        public override void DoDeserialize(CacheLocator locator, Stream source)
        {
            base.DoDeserialize(locator, source);
        }

        /// <override />
        public override void DoSerialize(CacheLocator locator, Stream target, EcoSpaceSerializationConfig config)
        {
            // This end is always written in the non-embedded form, whatever IsStoredInObject says.
            SerializeNonEmbeddedLink(locator, target, config);
        }


        /// <summary>
        /// The fetched target is taken from the link object's current inner-end value, not from its
        /// fetched one.
        /// </summary>
        public void LinkTo_fetched(CacheLocator newLocator, CacheLocator owningObject)
        {
            SetOldMemberContent(GetObjectContents(owningObject),
                GetLinkObjectOtherLinkLocator(newLocator));
            m_LinkObjectEndPolicy.SetOldMemberContent(GetObjectContents(owningObject),
                newLocator);
        }

        /// <summary>
        /// Clears both fetched slots. Neither the link object nor the opposite end is contacted.
        /// </summary>
        public void Unlink_fetched(CacheLocator oldLocator, CacheLocator owningObject)
        {
            SetOldMemberContent(GetObjectContents(owningObject), null);
            m_LinkObjectEndPolicy.SetOldMemberContent(GetObjectContents(owningObject), null);
        }
    }
}
