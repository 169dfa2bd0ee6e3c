using System;
using Eco.Handles;
using Eco.UmlRt;
using Eco.Cache;

namespace Eco.Framework.Impl
{
    /// <summary>
    /// This is the single end that points to the link object. It can only be changed by the main
    /// indirect end.
    /// </summary>
    public class LinkObjectSingleAssociationEndCachePolicy
        : SingleAssociationEndCachePolicy
    {
        private IndirectSingleAssociationEndCachePolicy m_MainEndPolicy = null;
        public LinkObjectSingleAssociationEndCachePolicy(
            ClassCachePolicy owner,
            IAssociationEnd associationEnd,
            int memberContentIndex,
            int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
        }

        /// <summary>
        /// The persistence state is shared with the main end, so both ends always report the same
        /// state.
        /// </summary>
        public override Eco.Cache.PersistenceState GetPersistenceState(object[] objectContents)
        {
            return m_MainEndPolicy.GetPersistenceState(objectContents);
        }

        /// <override />
        public override void SetPersistenceState(object[] objectContents, CacheLocator locator, Eco.Cache.PersistenceState value)
        {
            // Propagate down to correct main ends controller
            m_MainEndPolicy.SetPersistenceState(objectContents, locator, value);
        }

        /// <override />
        public override void SetLocator_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // Link object references can only be changed by the main indirect end and are never
            // set directly.
            throw new InvalidOperationException(HandlesStringRes.sCannotSetLinkObjectReference);
        }

        public override void Pass2()
        {
            base.Pass2();
            m_MainEndPolicy = (IndirectSingleAssociationEndCachePolicy)
                Owner.GetMemberPolicy(AssociationEnd.MainAssociationEnd);
        }

        /// <override />
        public override void SaveOldValue(
            object[] objectContents)
        {
            // For indirect associations, the owned end is responsible for collecting
            // link or inner object locators. The main class need only locators for
            // linked objects
           CopyOldMemberContent(objectContents);
        }

        /// <override />
        public override void ClearOldValue(
            object[] objectContents)
        {
            // For indirect associations, the owned end is responsible for clearing inner and link
            // objects references

        }

     }
}
