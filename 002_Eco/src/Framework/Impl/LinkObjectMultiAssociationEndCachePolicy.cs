/*
 * Holds the list of link objects for an indirect multi end, but hands persistence state, ordering
 * and the count to the matching IndirectMultiAssociationEndCachePolicy. That policy is found in
 * Pass2, and it is in turn the one that reads and resorts this list, so the two lists share one
 * state and one order. Only SaveOldValue copies this policy's own list; clearing old values is
 * left to the main policy.
 */
using Eco.UmlRt;

namespace Eco.Framework.Impl
{
    public class LinkObjectMultiAssociationEndCachePolicy
        : MultiAssociationEndCachePolicy
    {
        private IndirectMultiAssociationEndCachePolicy m_MainEndPolicy = null;
        public LinkObjectMultiAssociationEndCachePolicy(
            ClassCachePolicy owner,
            IAssociationEnd associationEnd,
            int memberContentIndex,
            int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
        }

        public override void Pass2()
        {
            base.Pass2();
            // Every delegating member needs this; before Pass2 the field is null. The cast throws
            // if the main end has another policy type.
            m_MainEndPolicy =
                (IndirectMultiAssociationEndCachePolicy)Owner.GetMemberPolicy(AssociationEnd.MainAssociationEnd);
        }

        public override Eco.Cache.PersistenceState GetPersistenceState(object[] objectContents)
        {
            return m_MainEndPolicy.GetPersistenceState(objectContents);
        }

        /// <override />
        public override void SetPersistenceState(object[] objectContents, CacheLocator locator, Eco.Cache.PersistenceState value)
        {
            m_MainEndPolicy.SetPersistenceState(objectContents, locator, value);
        }


        /// <override />
        public override void EnsureOrder(
            CacheLocator owningObject)
        {
            // indirect main end remains responsible for ordering all its lists
            m_MainEndPolicy.EnsureOrder(owningObject);
        }

        /// <override />
        public override void SaveOldValue(
            object[] objectContents)
        {
            CopyOldLocatorList(objectContents);
        }

        /// <override />
        public override void ClearOldValue(
            object[] objectContents)
        {
            // Main policy is responsible for clearing out these lists...!
        }


        /// <summary>
        /// No recursion happens here: the main policy's GetCount reads this policy's list directly.
        /// </summary>
        public override int GetCount(CacheLocator owningObject)
        {
            return m_MainEndPolicy.GetCount(owningObject);
        }


    }
}
