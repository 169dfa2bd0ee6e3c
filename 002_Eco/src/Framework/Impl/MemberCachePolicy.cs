/*
 * Base for the per-member cache rules of one class. Each instance knows where its member lives in
 * an object's contents array, which byte of the flags array at index 0 holds its flags, and which
 * slot of the old-values array holds its fetched value. Flags pack a two-bit persistence state
 * with Touched, MayBeOutOfOrder and HasOldValue bits. SetPersistenceState keeps the owning class
 * policy and the cache informed of dirtiness as the state moves into or out of Modified. InitState
 * picks starting flags from precomputed bytes, and the flags byte is what DoSerialize and
 * DoDeserialize exchange.
 */
using System;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.UmlRt;
using System.IO;
using Eco.Support;

namespace Eco.Framework.Impl
{
    public abstract class MemberCachePolicy
    {
        private ClassCachePolicy m_Owner = null;
        private readonly int m_MemberContentIndex = 0;
        private readonly int m_MemberFlagsIndex = 0;
        /// <summary>
        /// True only for persistent members that are stored in the object and are not
        /// delayed-fetch.
        /// </summary>
        private readonly bool m_IsDefaultFetch;
        /// <summary>
        /// Whole starting flag bytes for a new persistent object and for one loaded from storage;
        /// computed once in the constructor and copied by InitState.
        /// </summary>
        private readonly byte m_InitialFlagsNewPerisistentInstance;
        private readonly byte m_InitialFlagsOldInstance;
        public abstract Eco.UmlRt.IStructuralFeature StructuralFeature { get; }
        public abstract void SetCurrentValue(CacheLocator locator, object value);
        public abstract object GetCurrentValue(CacheLocator locator);

        public abstract void SetCurrentAndFetchedValue(Object value, CacheLocator locator);
        
        public abstract void SetFetchedValue(CacheLocator locator, Object value);
        public abstract object GetFetchedValue(CacheLocator locator);

        public abstract void SaveOldValue(object[] objectContents);
        public abstract void ClearOldValue(object[] objectContents);
        public abstract void Initialize(object[] objectContents);

        public MemberCachePolicy(ClassCachePolicy Owner, Eco.UmlRt.IStructuralFeature structuralFeature,
            int MemberContentIndex, int FlagIndex)
        {
            m_Owner = Owner;
            m_MemberContentIndex = MemberContentIndex;
            m_MemberFlagsIndex = FlagIndex;
            m_IsDefaultFetch = !structuralFeature.IsDelayedFetch && structuralFeature.Persistent && structuralFeature.IsStoredInObject;
            // For a non-persistent class, both bytes get all persistence bits set. For a
            // persistent feature, a new object starts Modified and a loaded one starts Invalid. A
            // non-persistent inner or indirect association end gets all bits set when new but
            // Invalid when loaded. Any other member gets all bits set in both cases, and other
            // flag bits start cleared.
            if (!m_Owner.UmlClass.Persistent)
            {
                m_InitialFlagsNewPerisistentInstance = MemberFlags.PersistenceStateMask;
                m_InitialFlagsOldInstance = MemberFlags.PersistenceStateMask;
            }
            else if (structuralFeature.Persistent)
            {
                m_InitialFlagsNewPerisistentInstance = (byte)PersistenceState.Modified;
                m_InitialFlagsOldInstance = (byte)PersistenceState.Invalid;
            }
            else if (IsInnerOrIndirectAassociationEnd(structuralFeature))
            {
                m_InitialFlagsNewPerisistentInstance = MemberFlags.PersistenceStateMask;
                m_InitialFlagsOldInstance = (byte)PersistenceState.Invalid;
            }
            else
            {
                m_InitialFlagsNewPerisistentInstance = MemberFlags.PersistenceStateMask;
                m_InitialFlagsOldInstance = MemberFlags.PersistenceStateMask;
            }
        }

        /// <summary>
        /// True for association ends whose kind is anything other than Normal; every other feature
        /// type returns false.
        /// </summary>
        private static bool IsInnerOrIndirectAassociationEnd(Eco.UmlRt.IStructuralFeature structuralFeature)
        {
            if (structuralFeature.FeatureType != Eco.UmlRt.FeatureType.AssociationEnd)
                return false;
            AssociationEndKind kind = ((Eco.UmlRt.IAssociationEnd)structuralFeature).AssociationEndKind;
            return kind != AssociationEndKind.Normal;
        }



        #region General members
        #region Virtual functions
        /// <summary>
        /// Subclasses that hold values override this to drop the content when the state becomes
        /// Invalid.
        /// </summary>
        public virtual void FreeMemberContent(object[] objectContents)
        {
            // do nothing in general
        }
        #endregion


        #region Get/Set values
        protected ClassCachePolicy ClassCachePolicy
        {
            get
            {
                return m_Owner;
            }
        }
        public int MemberContentIndex
        {
            get
            {
                return m_MemberContentIndex;
            }
        }
        public int MemberFlagIndex
        {
            get
            {
                return m_MemberFlagsIndex;
            }
        }
        public ClassCachePolicy Owner
        {
            get
            {
                return m_Owner;
            }
        }
        public CacheImpl OwningCache
        {
            get
            {
                return m_Owner.Owner;
            }
        }
        public bool IsDefaultFetch
        {
            get
            {
                return m_IsDefaultFetch;
            }
        }
        #endregion

        #region Getting and setting values
        /// <summary>
        /// Uses the contents cached on the locator when present and asks the owning cache only when
        /// that is null.
        /// </summary>
        public object[] GetObjectContents(CacheLocator locator)
        {
            // note this violates procedure of going through cache (may not be to self, even though we are cache)
            //		but going to cache would just return exactly the same
            object[] ret = locator.Contents;
            if (ret == null)
                ret = OwningCache.GetObjectContents(locator);	// go to cache
            return ret;
        }

        #endregion

        #region Low level get/set
        #region Main value
        #region Get/set individual member
        public object GetContents(object[] objectContents)
        {
            return objectContents[MemberContentIndex];
        }
        public void SetContents(object[] objectContents, object value)
        {
            objectContents[MemberContentIndex] = value;
        }
        /// <summary>
        /// Returns at once if the state is unchanged; otherwise it resets the owner's
        /// default-fetched-known flag and discards any old value when leaving Modified. Entering
        /// Modified marks the owner as having a modified member and marks the object dirty. Leaving
        /// Modified while the owner records a modified member only makes that record unknown and
        /// tells the cache the object may be cleaner. Entering Invalid frees the content and raises
        /// a change notification.
        /// </summary>
        public virtual void SetPersistenceState(object[] objectContents, CacheLocator locator, PersistenceState value)
        {
            PersistenceState oldValue = GetPersistenceState(objectContents);
            if (value == oldValue)
                return;

            Owner.SetIsDefaultFetchedKnown(objectContents, false);
            if (oldValue == PersistenceState.Modified)
            {
                // NOTE: This is for the constructor function, and is only effective for 
                //  normal attributes which means that all state saving has the same aditional consequence.
                ClearOldValue(objectContents);
            }

            InternalSetPersistenceState(objectContents, value);
            if (value == PersistenceState.Modified)
            {
                Owner.SetHasModifedMember(objectContents, true);
                Owner.SetHasModifedMemberKnown(objectContents, true);
                OwningCache.MarkObjectDirty(locator);
            }
            else if (oldValue == PersistenceState.Modified)
            {
                if (Owner.GetHasModifedMember(objectContents))
                {
                    Owner.SetHasModifedMemberKnown(objectContents, false);
                    OwningCache.MarkObjectPossiblyCleaner(locator);
                }
            }

            // Free memory if necessary
            if (value == PersistenceState.Invalid)
            {
                FreeMemberContent(objectContents);
                Changed(locator);
            }
        }

        /// <summary> Copies MemberContent to OldMemberContent.
        /// <note type="inherit">Should not be done sutch that type becomes immutable</note>
        /// </summary>
        public void CopyOldMemberContent(object[] objectContents)
        {
            SetOldMemberContent(objectContents, GetContents(objectContents));
        }

        /// <summary> Gets the <see cref="OldMemberContent"/>, saving it if necessary. 
        /// </summary>
        /// <remarks> Mutable types should override this function such that a copy is returned.</remarks>
        public object GetEnsuredOldMemberContent(object[] objectContents)
        {
            // The first call saves the current value, so later calls return that same saved value.
            if (!GetHasOldValue(objectContents))
                SaveOldValue(objectContents);
            return GetOldMemberContent(objectContents);
        }
        #endregion

        #region Get/set old content
        /// <summary>
        /// The old-values array sits at the owner's OldValueIndex and is created on first use with
        /// the contents array's length, so every member's MemberContentIndex is valid in it.
        /// </summary>
        protected object[] GetEnsuredOldValues(object[] objectContents)
        {
            object[] ret = (object[])objectContents[Owner.OldValueIndex];
            if (ret == null)
            {
                ret = new object[objectContents.Length];
                objectContents[Owner.OldValueIndex] = ret;
            }
            return ret;
        }
        protected void RemoveOldMemberContent(object[] objectContents)
        {
            // Creates the old-values array if it is absent before clearing this member's slot.
            GetEnsuredOldValues(objectContents)[MemberContentIndex] = null;
            SetHasOldValue(objectContents, false);
        }
        public object GetOldMemberContent(object[] objectContents)
        {
            return GetEnsuredOldValues(objectContents)[MemberContentIndex];
        }
        public void SetOldMemberContent(object[] objectContents, object oldValue)
        {
            GetEnsuredOldValues(objectContents)[MemberContentIndex] = oldValue;
            SetHasOldValue(objectContents, true);
        }
        #endregion
        #endregion
        
        #region FlagState
        /// <summary>
        /// Each member has one flags byte: bits 0 and 1 hold the PersistenceState value and the
        /// higher bits are independent markers.
        /// </summary>
        protected static class MemberFlags
        {
            public const int PersistenceStateMask = 0x3;
            public const int Touched = 0x4;
            public const int MayBeOutOfOrder = 0x8;
            public const int HasOldValue = 0x10;
        }
        
        /// <summary>
        /// Sends the notification through the owning cache, naming this member's feature.
        /// </summary>
        protected virtual void Changed(CacheLocator locator)
        {
            OwningCache.MemberChanged(locator, StructuralFeature);
        }
        public virtual PersistenceState GetPersistenceState(object[] objectContents)
        {
            return (PersistenceState)(GetMemberFlags(objectContents) & MemberFlags.PersistenceStateMask);
        }
        public bool GetTouched(object[] objectContents)
        {
            return 0 != (GetMemberFlags(objectContents) & MemberFlags.Touched);
        }
        protected byte GetMemberFlags(object[] objectContents)
        {
            // Index 0 of every contents array is a byte array with one flags byte per member,
            // indexed by MemberFlagIndex.
            byte[] flags = (byte[])objectContents[0];
            return flags[MemberFlagIndex];
        }

        public void PreChange(CacheLocator locator)
        {
            // Members that cannot have an old value skip the save entirely.
            if (StructuralFeature.CanHaveOldValue)
            {
                object[] objectContents = GetObjectContents(locator);

                // Save the old Value if it is interesting
                if (!GetHasOldValue(objectContents))
                {
                    SaveOldValue(objectContents);
                }
            }
        }

        public bool GetMayBeOutOfOrder(object[] objectContents)
        {
            return MemberFlags.MayBeOutOfOrder == (GetMemberFlags(objectContents) & MemberFlags.MayBeOutOfOrder);
        }

        /// <summary>
        /// True only when the datablock holds contents for this object id and has this member
        /// assigned at its index among all structural features.
        /// </summary>
        protected bool MemberExistsInDatablock(CacheLocator locator, Datablock block)
        {
            ObjectContents oc = block.GetObjectContents(locator.ObjectId);
            return (oc != null) && oc.IsMemberAssigned(StructuralFeature.IndexInAllStructuralFeatures);
        }
        protected void SetMemberFlags(object[] objectContents, byte value)
        {
            byte[] flags = (byte[])objectContents[0];
            flags[MemberFlagIndex] = value;
        }
        /// <summary>
        /// Sets or clears the given bits in this member's byte without touching the others; for
        /// example, clearing flag 0x10 in byte 0x13 gives 0x03.
        /// </summary>
        protected void SetFlag(object[] objectContents, int flag, bool value)
        {
            byte[] flags = (byte[])objectContents[0];
            if (value)
                flags[MemberFlagIndex] = (byte)(flags[MemberFlagIndex] | flag);
            else
                flags[MemberFlagIndex] = (byte)(flags[MemberFlagIndex] & ~flag);
        }
        public void SetMayBeOutOfOrder(object[] objectContents, bool value)
        {
            SetFlag(objectContents, MemberFlags.MayBeOutOfOrder, value);
        }
        /// <summary>
        /// Replaces only the two state bits: flags 0x17 with a state whose value is 1 give (0x17
        /// &amp; ~0x3) | 1 = 0x15, keeping Touched and HasOldValue.
        /// </summary>
        public byte UpdatePersistenceStateFlags(byte flags, PersistenceState value)
        {
            return (byte)(
                (flags & ~MemberFlags.PersistenceStateMask) |
                (int)value);
        }
        public void InternalSetPersistenceState(object[] objectContents, PersistenceState value)
        {
            SetMemberFlags(objectContents, UpdatePersistenceStateFlags(GetMemberFlags(objectContents), value));
        }

        public void SetTouched(object[] objectContents, bool value)
        {
            SetFlag(objectContents, MemberFlags.Touched, value);
        }

        protected void ValueChanged(CacheLocator locator)
        {
            // Notifications for Invalid members are suppressed; the state is read through the
            // cache rather than straight from the flags byte.
            if (OwningCache.GetMemberPersistenceState(locator, StructuralFeature) != PersistenceState.Invalid)
            {
                Changed(locator);
            }
        }

        #endregion
        #endregion

        #region Locator value methods
        public object GetContents(CacheLocator locator)
        {
            return GetContents(GetObjectContents(locator));
        }
        public void SetContents(CacheLocator locator, object value)
        {
            SetContents(GetObjectContents(locator), value);
        }
        #endregion
        #endregion

        #region Serialization / Deserialization / MemberContentSerialization

        /// <summary>
        /// Base members take one slot in the contents array.
        /// </summary>
        public virtual int GetMemberSlots()
        {
            return 1;
        }

        /// <summary>
        /// Hook called after construction; subclasses that need other members' policies resolve
        /// them here.
        /// </summary>
        public virtual void Pass2()
        {
            // Do nothing in general
        }

        /// <summary>
        /// Writes exactly one flags byte; overrides that add values must have DoDeserialize read
        /// them back in the same order.
        /// </summary>
        public virtual void DoSerialize(CacheLocator locator, System.IO.Stream target, EcoSpaceSerializationConfig config)
        {
            BinaryWriter writer = new BinaryWriter(target);
            // Write FlagsState
            writer.Write(GetMemberFlags(GetObjectContents(locator)));
        }

        public virtual void DoDeserialize(CacheLocator locator, System.IO.Stream source)
        {
            // Read Flags
            BinaryReader reader = new BinaryReader(source);
            SetMemberFlags(GetObjectContents(locator), (byte)reader.ReadByte());
        }

        #endregion

        public bool GetIsPersistent(object[] objectContents)
        {
            // Requires both the owning object and the feature to be persistent.
            return Owner.GetPersistent(objectContents) && StructuralFeature.Persistent;
        }
        public void InitState(object[] objectContents, bool persistentObject, bool isNew)
        {
            // Objects that are not persistent get all persistence bits set and every other flag
            // cleared, ignoring the precomputed bytes.
            if (!persistentObject)
            {
                // Static types and objects assigned from code should have a fixed value.
                SetMemberFlags(objectContents, MemberFlags.PersistenceStateMask);
            }
            else if (isNew)
            {
                SetMemberFlags(objectContents, m_InitialFlagsNewPerisistentInstance);
            }
            else
            {
                SetMemberFlags(objectContents, m_InitialFlagsOldInstance);
            }
        }

        #region True/false
        public bool GetHasOldValue(object[] objectContents)
        {
            // Tested against the flags byte, which SetOldMemberContent and RemoveOldMemberContent
            // keep in step with the old slot.
            return MemberFlags.HasOldValue == (GetMemberFlags(objectContents) & MemberFlags.HasOldValue);
        }
        public void SetHasOldValue(object[] objectContents, bool value)
        {
            SetFlag(objectContents, MemberFlags.HasOldValue, value);
        }
        #endregion
    }
}
