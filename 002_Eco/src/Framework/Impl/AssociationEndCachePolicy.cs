/*
 * Holds the per-member cache rules shared by association ends: the end itself, the main end on its
 * opposite side, and a controller for that opposite end that is looked up only once every member
 * policy exists. The contents slot starts as null instead of taking an initial value. Direct
 * assignment through SetCurrentAndFetchedValue is refused. SerializeNonEmbeddedLink writes just
 * one flags byte for a link and no values.
 */
using System;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Handles;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.UmlRt;
using Eco.Support;
using System.IO;
namespace Eco.Framework.Impl
{
    public abstract class AssociationEndCachePolicy : MemberCachePolicy
    {
        #region IMemberPolicy Members

        private readonly IAssociationEnd m_AssociationEnd = null;
        /// <summary>
        /// Taken from the opposite end's MainAssociationEnd rather than from OppositeEnd itself, so
        /// an end that subsets another still reaches the main opposite end's policy.
        /// </summary>
        private readonly IAssociationEnd m_MainOppositeEnd = null;
        /// <summary>
        /// Null until Pass2 runs; it cannot be set in the constructor because the opposite end's
        /// policy may not exist yet.
        /// </summary>
        private IOtherEndController m_MainOppositeEndController = null;
        public IAssociationEnd AssociationEnd
        {
            get { return m_AssociationEnd; }
        }
        public IAssociationEnd MainOppositeEnd
        {
            get { return m_MainOppositeEnd; }
        }
        public IOtherEndController MainOppositeEndController
        {
            get { return m_MainOppositeEndController; }
        }

        #region Overrides
        public override IStructuralFeature StructuralFeature
        {
            get
            {
                return m_AssociationEnd;
            }
        }
        public override void Initialize(object[] objectContents)
        {
            SetContents(objectContents, null);
        }

        public override void SetCurrentAndFetchedValue(object value, CacheLocator owningLocator)
        {
            throw new InvalidOperationException(HandlesStringRes.sCannotSetAssociationEndDirectly);
        }
        #endregion

        #region Other methods

        public AssociationEndCachePolicy(ClassCachePolicy owner,
            IAssociationEnd associationEnd, int memberContentIndex, int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
            m_AssociationEnd = associationEnd;

			// This is needed to work with subsets
			m_MainOppositeEnd = associationEnd.OppositeEnd.MainAssociationEnd;
        }

        public override void Pass2()
        {
			base.Pass2();
			// The cast requires the policy registered for the main opposite end to implement
			// IOtherEndController, otherwise an InvalidCastException is thrown here.
			m_MainOppositeEndController = (IOtherEndController)OwningCache.GetMemberPolicy(MainOppositeEnd);
        }
        #endregion
        #endregion

        #region Serialization / Deserialization / MemberContentSerialization

        protected void SerializeNonEmbeddedLink(CacheLocator locator, System.IO.Stream target, EcoSpaceSerializationConfig config)
        {
            BinaryWriter writer = new BinaryWriter(target);
            // HasOldValue is masked out because this method writes no values, so a reader must not
            // expect an old value after the byte.
            byte memberFlags = (byte)(GetMemberFlags(GetObjectContents(locator))
                & ~MemberFlags.HasOldValue);
            // The state bits are forced to Invalid in two cases: an explicit object set is
            // serialized with no optimistic-locking precondition, or a precondition exists but its
            // datablock lacks this member for the object. The Touched and MayBeOutOfOrder bits are
            // kept in both cases.
            if ((config.ObjectsToSerialize != null) && (config.OptimisticLockingPrecondition == null))
            {
                // It is del-transaction ok to treat this is as if it were an owner
                memberFlags = UpdatePersistenceStateFlags(memberFlags, PersistenceState.Invalid);
            }
            else if (config.OptimisticLockingPrecondition != null &&
                !MemberExistsInDatablock(locator, config.OptimisticLockingPrecondition.Datablock)
                )
            {
                //It is del-transaction ok to treat this is as if it were an owner
                memberFlags = UpdatePersistenceStateFlags(memberFlags, PersistenceState.Invalid);
            }
            writer.Write((byte)memberFlags);
        }
        #endregion

    }
}
