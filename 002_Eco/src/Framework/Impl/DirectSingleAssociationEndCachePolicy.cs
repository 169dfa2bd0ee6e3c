/*
 * Keeps the value of a single association end that is stored as a locator in the owning object,
 * and keeps the opposite end in step with it. Setters unlink the owner from the old target through
 * MainOppositeEndController, store the new locator, and then link the owner to the new target. The
 * "_Current" methods change only the current value and call PreChange first, while the
 * "_CurrentAndFetched" methods also update the fetched (old) value when one is held.
 * LinkTo_Current, Unlink_Current and the "_fetched" methods change only this end's own slots and
 * never call the opposite end. DoSerialize writes the flags, the current id, the order number and,
 * when present, the fetched id and fetched order number, and DoDeserialize reads them back in that
 * same order.
 */
using System;
using System.Diagnostics;
using System.IO;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.Handles;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl
{
    public class DirectSingleAssociationEndCachePolicy
        : SingleAssociationEndCachePolicy, IOtherEndController
    {
        public DirectSingleAssociationEndCachePolicy(
            ClassCachePolicy owner,
            IAssociationEnd associationEnd,
            int memberContentIndex,
            int flagIndex)
            : base(owner, associationEnd, memberContentIndex, flagIndex)
        {
        }

        /// <summary>
        /// Reads the locator that was just stored and links the owner into that target's opposite
        /// end, for both the current and the fetched value; a null value links nothing.
        /// </summary>
        private void AddToOtherEnd_CurrentAndFetched(
            CacheLocator owningObject)
        {
            CacheLocator newLocator = GetContentsAsLocator(owningObject);
            // An old version's link to an object of another version (the current one, whose class
            // is not versioned) is no part of that object's links.
            if (newLocator != null && newLocator.ObjectId.Timestamp == owningObject.ObjectId.Timestamp)
                MainOppositeEndController.LinkTo_CurrentAndFetched(owningObject, newLocator);
        }
        /// <summary>
        /// Current-only form of the method above, with no timestamp filter, so any non-null target
        /// is linked.
        /// </summary>
        private void AddToOtherEnd_Current(
            CacheLocator owningObject)
        {
            CacheLocator newLocator = GetContentsAsLocator(owningObject);
            if (newLocator != null)
                MainOppositeEndController.LinkTo_Current(owningObject, newLocator);
        }

        /// <summary>
        /// Called from the opposite end when it links to this object. The fetched value is updated
        /// first when one is held. The current value changes only if it differs, and the new link
        /// is stored through InternalSetLocator, so no link request is sent back to the opposite
        /// end.
        /// </summary>
        public void LinkTo_CurrentAndFetched(CacheLocator newLocator, CacheLocator owningObject)
        {
            if (GetHasOldValue(GetObjectContents(owningObject)))
                LinkTo_fetched(newLocator, owningObject);
            if (GetContentsAsLocator(owningObject) != newLocator)
            {
                // This must run while the previous target is still stored, because it reads the
                // contents to find the target to detach from.
                RemoveFromOtherEnd_CurrentAndFetched(owningObject);
                InternalSetLocator(newLocator, owningObject);
            }
        }

        /// <summary>
        /// Counterpart of AddToOtherEnd_CurrentAndFetched: it unlinks the owner from the target
        /// stored now, skipping a target whose timestamp differs from the owner's.
        /// </summary>
        private void RemoveFromOtherEnd_CurrentAndFetched(
            CacheLocator owningObject)
        {
            CacheLocator oldLocator = GetContentsAsLocator(owningObject);
            if (oldLocator != null && oldLocator.ObjectId.Timestamp == owningObject.ObjectId.Timestamp)
                MainOppositeEndController.Unlink_CurrentAndFetched(owningObject,
                    oldLocator);
        }
        /// <summary>
        /// Current-only unlink of the stored target; null contents unlink nothing.
        /// </summary>
        private void RemoveFromOtherEnd_Current(
            CacheLocator owningObject)
        {
            CacheLocator oldLocator = GetContentsAsLocator(owningObject);
            if (oldLocator != null)
                MainOppositeEndController.Unlink_Current(owningObject,
                    oldLocator);
        }

        /// <override />
        public void SetLocator_CurrentAndFetched(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // The order of the steps matters: the removal must read the old contents, and the add
            // must read the new ones, so SetContents has to sit between them. If the value is
            // equal, nothing happens.
            if (GetCurrentValue(owningObject) != newLocator)
            {
                RemoveFromOtherEnd_CurrentAndFetched(owningObject);
                SetContents(owningObject, newLocator);
                AddToOtherEnd_CurrentAndFetched(owningObject);
                ValueChanged(owningObject);
            }
        }

        /// <override />
        public override void SetLocator_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // Links not stored in the object, such as AggregatedBy, cannot be set directly and
            // throw instead.
            if (!((IStructuralFeature)AssociationEnd).IsStoredInObject)
                throw new InvalidOperationException(HandlesStringRes.sCannotSetValueOfNonembeddedLinkInCache);
            // The old target is unlinked and the new one linked only when the value changes.
            if (GetContentsAsLocator(owningObject) != newLocator)
            {
                // PreChange runs before anything is touched. ValueChanged fires before the new
                // target is linked.
                PreChange(owningObject);
                RemoveFromOtherEnd_Current(owningObject);
                SetContents(owningObject, newLocator);
                // A cleared link cannot keep an order number, because SetOrderNo_cache rejects any
                // value other than -1 on an unassigned link.
                if (newLocator == null && OrderNoIndex != -1)
                    SetOrderNo(owningObject, -1);
                ValueChanged(owningObject);
                AddToOtherEnd_Current(owningObject);
            }
        }

        /// <summary>
        /// Stores a locator without contacting the opposite end, for changes that the opposite end
        /// is already driving. Like SetLocator_Current, it resets the order number to -1 when the
        /// link is cleared.
        /// </summary>
        private void InternalSetLocator(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            if (GetContentsAsLocator(owningObject) != newLocator)
            {
                SetContents(owningObject, newLocator);
                if (newLocator == null && OrderNoIndex != -1)
                    SetOrderNo(owningObject, -1);
                ValueChanged(owningObject);
            }
        }


        /// <override />
        public void Unlink_CurrentAndFetched(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            // Precondition: this end is already empty or points at oldLocator. The fetched value
            // is cleared first when one is held, and then the current value is cleared without
            // calling back to the opposite end.
            Debug.Assert(GetContentsAsLocator(owningObject) == null
                || GetContentsAsLocator(owningObject) == oldLocator);
            if (GetHasOldValue(GetObjectContents(owningObject)))
                Unlink_fetched(oldLocator, owningObject);
            InternalSetLocator(null, owningObject);
        }

        /// <override />
        public void LinkTo_Current(
            CacheLocator newLocator,
            CacheLocator owningObject)
        {
            // Only an empty end can be linked; if a target is already set, an exception is thrown,
            // so callers must unlink first. The opposite end is not called.
            Debug.Assert(newLocator != null);
            if (GetContentsAsLocator(owningObject) != null)
                throw new InvalidOperationException(HandlesStringRes.sCannotLinkLinkedSingleLink);
            PreChange(owningObject);
            SetContents(owningObject, newLocator);
            ValueChanged(owningObject);
        }

        /// <override />
        public void Unlink_Current(
            CacheLocator oldLocator,
            CacheLocator owningObject)
        {
            // Clears only the current value. Callers must pass the locator that is stored now.
            Debug.Assert(GetContentsAsLocator(owningObject) == oldLocator);
            Debug.Assert(oldLocator != null);
            PreChange(owningObject);
            SetContents(owningObject, null);
            ValueChanged(owningObject);
        }

        /// <summary>
        /// An unchanged number is ignored. On an unassigned link, only -1 is allowed. After
        /// storing, the target's opposite list is marked possibly out of order. The cast requires
        /// the opposite controller to be a MainMultiAssociationEndCachePolicy, which fits, because
        /// an order slot only exists when the opposite end is multi and ordered.
        /// </summary>
        public override void SetOrderNo_cache(int orderNo, CacheLocator owningObject)
        {
            if (orderNo != GetOrderNo(owningObject))
            {
                if (GetContentsAsLocator(owningObject) == null && orderNo != -1)
                {
                    throw new InvalidOperationException(HandlesStringRes.sCannotSetOrderNumOnUnassignedLink);
                }
                SetOrderNo(owningObject, orderNo);

                if (GetContentsAsLocator(owningObject) != null)
                {
                    Debug.Assert(GetContentsAsLocator(owningObject) != null);
                    ((MainMultiAssociationEndCachePolicy)MainOppositeEndController).MarkPossiblyOutOfOrder(GetContentsAsLocator(owningObject));
                }
            }
        }

        public override void SetCurrentAndFetchedValue(
            object value,
            CacheLocator owningObject)
        {
            if (!((IStructuralFeature)AssociationEnd).IsStoredInObject)
            {
                throw new InvalidOperationException(HandlesStringRes.sCannotSetValueOfNonembeddedLinkInCache);
            }

            // The value must be a CacheLocator or null, otherwise the cast throws.
            CacheLocator newLocator = (CacheLocator)value;
            SetLocator_CurrentAndFetched(newLocator, owningObject);
        }


        /// <override />
        public override void SaveOldValue(
            object[] objectContents)
        {
            // The order number is copied into the old-values array at the same index as its
            // current slot, where GetFetchedOrderNo reads it.
            CopyOldMemberContent(objectContents);
            if (OrderNoIndex != -1)
            {
                GetEnsuredOldValues(objectContents)[OrderNoIndex] = objectContents[OrderNoIndex];
            }
        }

        /// <override />
        public override void ClearOldValue(
            object[] objectContents)
        {
            // AggregatedBy isn't stored in the object, and has no old value
            if (((IStructuralFeature)AssociationEnd).IsStoredInObject)
            {
                // The member content is removed, and the old order number is set to null rather
                // than removed.
                RemoveOldMemberContent(objectContents);
                if (OrderNoIndex != -1)
                {
                    GetEnsuredOldValues(objectContents)[OrderNoIndex] = null;
                }
            }
        }


        /// <summary>
        /// A null object gives a null id, so an empty link is still written as an id entry.
        /// </summary>
        public ObjectId DoSerialize_ToId(object obj)
        {
            if (obj == null)
                return null;
            return ((CacheLocator)obj).ObjectId;
        }

        /// <override />
        public override void DoSerialize(CacheLocator locator, Stream target, EcoSpaceSerializationConfig config)
        {
            // Layout for an embedded link: a flags byte, the current id, an Int32 order number if
            // the end is ordered, and then, only when an old value is held, the fetched id and the
            // fetched order number. DoDeserialize depends on this exact order.
            if (!((IStructuralFeature)AssociationEnd).IsStoredInObject)
            {
                SerializeNonEmbeddedLink(locator, target, config);
            }
            else
            {
                object[] contents = GetObjectContents(locator);
                BinaryWriter writer = new BinaryWriter(target);
                writer.Write(GetMemberFlags(contents));
                ObjectId.SerializeId(target, DoSerialize_ToId(GetContents(contents)));
                if (OrderNoIndex != -1)
                {
                    writer.Write(GetOrderNo(contents));
                }

                if (GetHasOldValue(contents))
                {
                    ObjectId.SerializeId(target, DoSerialize_ToId(GetOldMemberContent(contents)));
                    if (OrderNoIndex != -1)
                    {
                        writer.Write(GetFetchedOrderNo(locator));
                    }
                }

            }

        }

        /// <summary>
        /// The inverse of DoSerialize_ToId: a null id gives a null locator, and any other id is
        /// resolved through the owning cache.
        /// </summary>
        public Locator DoDeserialize_FromId(ObjectId id)
        {
            if (id == null)
                return null;
            return OwningCache.GetEnsuredLocatorById(id);
        }

        /// <override />
        public override void DoDeserialize(CacheLocator locator, Stream source)
        {
            // The flags byte is read and applied even for non-embedded links. Bit 16 is kept from
            // the local flags, and all other bits come from the stream. Example: stream 0x05 with
            // local 0x10 gives (0x05 & ~16) | 0x10 = 0x15.
            BinaryReader reader = new BinaryReader(source);
            object[] contents = GetObjectContents(locator);
            byte flags = reader.ReadByte();
            //set old flag to persisted just before setting member flags to remove any hasOldFlag
            SetMemberFlags(contents, (byte)((flags & ~16) |
                (GetMemberFlags(contents) & 16)));


            // Just ignore this for none embedded peeps
            if (((IStructuralFeature)AssociationEnd).IsStoredInObject)
            {
                // Whether a fetched section follows is decided by the stream's flags, not the
                // local ones.
                bool bHasOldValue =
                    (flags & 16) != 0;
                Eco.DataRepresentation.ObjectId id = ObjectId.DeserializeId(source);
                // The current value goes through SetLocator_CurrentAndFetched, so the opposite end
                // is linked as well.
                SetCurrentAndFetchedValue(DoDeserialize_FromId(id), locator);

                if (OrderNoIndex != -1)
                {
                    // The order number read is stored directly, without SetOrderNo_cache's checks
                    // or out-of-order marking.
                    SetOrderNo(contents, reader.ReadInt32());
                }

                if (bHasOldValue)
                {
                    id = ObjectId.DeserializeId(source);
                    // SetFetchedValue also moves the opposite end's fetched link from the old
                    // target to this one.
                    SetFetchedValue(locator, DoDeserialize_FromId(id));

                    if (OrderNoIndex != -1)
                    {
                        // The fetched order number goes into the old-values array, matching what
                        // SaveOldValue keeps there.
                        GetEnsuredOldValues(contents)[OrderNoIndex] = reader.ReadInt32();
                    }
                }

            }

        }
        /// <summary>
        /// The fetched and unlink-fetched methods change only this end's old content and do not
        /// contact the opposite end.
        /// </summary>
        public void LinkTo_fetched(CacheLocator newLocator, CacheLocator owningObject)
        {
            SetOldMemberContent(GetObjectContents(owningObject), newLocator);
        }

        public void Unlink_fetched(CacheLocator oldLocator, CacheLocator owningObject)
        {
            SetOldMemberContent(GetObjectContents(owningObject), null);
        }

    }
}
