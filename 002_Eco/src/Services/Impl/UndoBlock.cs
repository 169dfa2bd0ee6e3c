/*
 * Holds one named undo step: for each object touched, a snapshot of its existence and persistence
 * states and the prior value of each member changed while the block was current. HandleCacheMember
 * and HandleCacheObject record a value or state only the first time they see it, so the block
 * keeps what was there before its first change. Merge and IsDependentOn let the owning list
 * combine blocks and decide whether one block may pass another. DoSerialize and DoDeserialize
 * write and read the same field order, using the owning list's cache and type system to map
 * locators to ids and member indexes to features.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.Support;
using Eco.UmlRt;
using Eco.Subscription;
using ExistenceState = Eco.Cache.ExistenceState;


namespace Eco.Services.Impl
{
    /// <summary>
    /// Implementation of the <see cref="IUndoBlock"/> interface.
    /// </summary>
    public class UndoBlock : IUndoBlock
    {
        #region Fields
        /// <summary>
        /// Per-object snapshots keyed by locator. This may be null until the ObjectContentList
        /// getter or setter creates it, which is why Contains and FreeLocators read the field
        /// directly instead of forcing creation.
        /// </summary>
        private ObjectContentList m_ObjectContentList = null;
        /// <summary>
        /// Set when a handler records a value or state, or combined with the other block's flag in
        /// Merge; it is written and read with the block.
        /// </summary>
        private bool m_ContainsChanges = false;
        /// <summary>
        /// Built on the first GetChangedObjects call; from then on ObjectChanged appends each newly
        /// touched object, so nothing is resolved into objects until someone asks for the list.
        /// </summary>
        private IObjectList m_ChangedObjects = null;
        /// <summary>
        /// Created by the first Subscribe; ObjectChanged sends an ElementChangedEventArgs through
        /// it for each object recorded.
        /// </summary>
        private Publisher m_UndoBlockPublisher = null;
        /// <summary>
        /// Gives access to the owner's cache, type system and object representation provider, which
        /// serialization and change notification use.
        /// </summary>
        private readonly UndoBlockList m_OwningList;
        private string m_Name = string.Empty;
        #endregion

        #region constructor
        ///<summary>
        /// Constructor.
        ///</summary>
        public UndoBlock(string Name, UndoBlockList owningList, ObjectContentList ValueSpace)
        {
            m_ContainsChanges = false;
            m_Name = Name;
            // ValueSpace may be null, and the getter then creates an empty list on first use.
            // m_ContainsChanges stays false here even if ValueSpace already holds data, unlike the
            // setter, which derives it from ContainsData.
            m_ObjectContentList = ValueSpace;
            m_OwningList = owningList;
        }
        #endregion

        #region Implementation of IUndoBlock

        ///<summary>
        /// Gets an <see cref="ObjectContentList"/> that this UndoBlock contains. Lazily instantiated.
        ///</summary>   
        public ObjectContentList ObjectContentList
        {
            get
            {
                if (m_ObjectContentList == null)
                    m_ObjectContentList = new ObjectContentList();

                return m_ObjectContentList;
            }
            set
            {
                m_ObjectContentList = value;
                // Replacing the contents also resets the change flag from what the new list holds,
                // so assigning an empty list marks the block as unchanged.
                m_ContainsChanges = value.ContainsData();
            }
        }

        /// <summary>
        /// Name of the block.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Lets a <see cref="ISubscriber"/> subscribe to my change events.
        /// </summary>
        /// <param name="subscriber">The subscriber</param>
        public void Subscribe(ISubscriber subscriber)
        {
            if (m_UndoBlockPublisher == null)
                m_UndoBlockPublisher = new Publisher();
            m_UndoBlockPublisher.AddSubscription(subscriber);
        }
        #endregion

        #region Helper Methods
        ///<summary>
        /// Helper method that deserializes undo blocks.
        ///</summary>
        ///<returns></returns>
        public DirectSingleLinkContent DoDeserialize_FromId(ICache cache, ObjectId id)
        {
            // Pairs with LocatorToId: an id with a null Key gives a link with no target. OrderNo
            // starts at -1 and is replaced only when the caller reads an order number.
            return (id.Key == null) ?
                new DirectSingleLinkContent(null, -1) :
                new DirectSingleLinkContent(cache.GetEnsuredLocatorById(id), -1);
        }


        ///<summary>
        /// Reads the contents of this block from the given stream.
        ///</summary>
        ///<param name="source"></param>
        public void DoDeserialize(Stream source)
        {
            // The stream must hold exactly what DoSerialize wrote, in the same order. The cache
            // resolves ids to locators, and the type system maps member indexes back to features.
            ICache cache = m_OwningList.Owner.Cache;

            BinaryReader reader = new BinaryReader(source);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The name and change flag come first and overwrite whatever the constructor set.
            m_Name = reader.ReadString();
            m_ContainsChanges = reader.ReadBoolean();

            // Read number of objects
            int numberOfObjects = reader.ReadInt32();

            for (int i = 0; i < numberOfObjects; i++)
            {
                // Each object record starts with its ObjectId; its ClassId picks the class so that
                // member indexes can be turned into features.
                var objectId = binaryFormatter.Deserialize(source) as ObjectId;
                IClass aClass = m_OwningList.Owner.TypeSystem.AllClasses[objectId.ClassId];
                // The ObjectContentList getter creates the list if the block was built with null,
                // as UndoBlockList.DoDeserialize does. GetEnsuredLocatorById gives a cache locator
                // for the id.
                var oc = ObjectContentList.GetEnsuredObjectContent(cache.GetEnsuredLocatorById(objectId));
                oc.ExistenceState = (ExistenceState)reader.ReadInt32();
                oc.PersistenceState = (PersistenceState)reader.ReadInt32();
                // Read number of features that contain values
                int numberOfStructuralFeatures = reader.ReadInt32();
                for (int valueCounter = 0; valueCounter < numberOfStructuralFeatures; valueCounter++)
                {
                    // Read index and value
                    int index = reader.ReadInt32();
                    // Only members that had values were written, so the count and the index read
                    // before each value decide which member slots get filled; the other slots stay
                    // empty.
                    MemberContent mo = oc.GetEnsuredMember(index);
                    mo.PersistenceState = (PersistenceState)reader.ReadInt32();
                    // If structural membercontent can be read without string representation
                    var aEnd = aClass.AllStructuralFeatures[index] as IAssociationEnd;
                    // The branch here is chosen by the feature at the index, while DoSerialize
                    // chooses by whether the stored content is a DirectSingleLinkContent. The two
                    // agree because HandleCacheMember stores association ends as
                    // DirectSingleLinkContent.
                    if (aEnd != null)
                    {
                        var linkContent = DoDeserialize_FromId(cache, binaryFormatter.Deserialize(source) as ObjectId);
                        // An order number follows the target id only when the opposite end is
                        // ordered and multi-valued, the same test DoSerialize uses; otherwise
                        // OrderNo stays -1.
                        if (aEnd.OppositeEnd.Ordering == OrderingKind.Ordered && !aEnd.OppositeEnd.Multiplicity.IsSingle)
                            linkContent.OrderNo = reader.ReadInt32();
                        mo.Contents = linkContent;
                    }
                    else
                    {
                        var attr = (IAttribute)aClass.AllStructuralFeatures[index];
                        // Attribute values are read by SerializationSupport using the attribute's
                        // runtime type and nullability, which must match what DoSerialize passed
                        // to SerializationSupport.Write.
                        mo.Contents = SerializationSupport.Read(source, attr.Type_.ObjectType, attr.AllowNull);
                    }
                }
            }
        }

        ///<summary>
        /// Turns a locator into an objectId, may return a null ObjectId.
        ///</summary>
        ///<param name="cache"> </param>
        ///<param name="l"> </param>
        ///<returns></returns>
        public ObjectId LocatorToId(ICache cache, Locator l)
        {
            // A missing link target becomes an id built from null and -1, so a record is written
            // for the link even when it points nowhere.
            return l != null ? cache.GetIdByLocator(l) : new InternalObjectId(null, -1);
        }

        ///<summary>
        /// Writes the contents of this block to the given stream.
        ///</summary>
        ///<param name="target"></param>
        public void DoSerialize(Stream target)
        {
            // Writes the layout DoDeserialize expects: name, change flag and object count, then
            // for each object its id, existence and persistence states, member count and the
            // indexed member records.
            ICache cache = m_OwningList.Owner.Cache;

            BinaryWriter writer = new BinaryWriter(target);
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            writer.Write(m_Name);
            writer.Write(m_ContainsChanges);

            // Write out number of objects
            writer.Write(ObjectContentList.AllLocators.Count);

            // The ObjectContentList getter on the line above has already created the list, so
            // m_ObjectContentList is non-null inside the loop.
            foreach (Locator locator in ObjectContentList.AllLocators)
            {
                ObjectContent oc = m_ObjectContentList.GetObjectContent(locator);
                // The ClassId of the cache's id selects the class whose structural features the
                // member indexes refer to.
                ObjectId objectId = cache.GetIdByLocator(locator);
                IClass aClass = m_OwningList.Owner.TypeSystem.AllClasses[objectId.ClassId];

                binaryFormatter.Serialize(target, objectId);
                writer.Write((int)oc.ExistenceState);
                writer.Write((int)oc.PersistenceState);

                // Write out number of featuers that contain values
                int singleAssocValueCount = 0;
                // The number of non-null member slots is written before the members so the reader
                // knows how many index/value records follow. For example, slots [v, null, v] write
                // 2, then records for indexes 0 and 2.
                for (int i = 0; i < oc.MemberCount; i++)
                    if (oc.ValueByIndex(i) != null)
                        singleAssocValueCount++;
                writer.Write(singleAssocValueCount);


                for (int i = 0; i < oc.MemberCount; i++)
                {

                    MemberContent mc = oc.ValueByIndex(i);
                    if (mc != null)
                    {
                        // Write out index and value
                        writer.Write(i);

                        // The member's persistence state comes before its value, matching the read
                        // order.
                        writer.Write((int)mc.PersistenceState);
                        var linkContent = mc.Contents as DirectSingleLinkContent;
                        // If structural membercontent can be read without string representation
                        if (linkContent != null)
                        {
                            // Write out association end value object id, or null
                            binaryFormatter.Serialize(target, LocatorToId(cache, linkContent.Locator));
                            // An order number follows only for an ordered, multi-valued opposite
                            // end, the same test DoDeserialize applies.
                            var aEnd = aClass.AllStructuralFeatures[i] as IAssociationEnd;
                            if (aEnd.OppositeEnd.Ordering == OrderingKind.Ordered &&
                                !aEnd.OppositeEnd.Multiplicity.IsSingle) writer.Write(linkContent.OrderNo);
                        }
                        else
                        {
                            var attr = aClass.AllStructuralFeatures[i] as IAttribute;
                            // Attribute values go through SerializationSupport with the
                            // attribute's nullability.
                            SerializationSupport.Write(target, mc.Contents, attr.AllowNull);
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Checks whether any member value held by this block is also held by the given block.
        ///</summary>
        ///<param name="block"></param>
        public bool IsDependentOn(UndoBlock block)
        {
            // Two blocks depend on each other when both hold a value for the same member of the
            // same object; one match is enough, and object-level states are not compared. For
            // example, if this block has slot 3 of object X and the other also has slot 3 of X,
            // the result is true; slot 2 against slot 3 gives false.
            foreach (Locator collLocator in this.ObjectContentList.AllLocators)
            {
                ObjectContent processedContent = this.ObjectContentList.GetObjectContent(collLocator);
                int index = 0;
                while (index < processedContent.MemberCount)
                {
                    if (processedContent.ValueByIndex(index) != null &&
                        block.ValueExists(collLocator, index)) return true;
                    index++;
                }
            }
            return false;
        }

        ///<summary>
        /// Merges the given block into this block. The values of this block are overwritten
        /// if the overwrite parameter is true.
        ///</summary>
        ///<param name="block"></param>
        ///<param name="overwrite"></param>
        public void Merge(UndoBlock block, bool overwrite)
        {
            // update collection states
            foreach (Locator collLocator in block.ObjectContentList.AllLocators)
            {
                ObjectContent otherContentObject = block.ObjectContentList.GetObjectContent(collLocator);
                ObjectContent processedContent;
                // An object new to this block takes the other block's states whatever overwrite
                // is; an object already here keeps its own states unless overwrite is true.
                if (!this.ObjectContentList.ContainsKey(collLocator))
                {
                    processedContent = this.ObjectContentList.GetEnsuredObjectContent(collLocator);
                    processedContent.ExistenceState = otherContentObject.ExistenceState;
                    processedContent.PersistenceState = otherContentObject.PersistenceState;
                }
                else
                {
                    processedContent = ObjectContentList.GetObjectContent(collLocator);
                    if (overwrite)
                    {
                        processedContent.ExistenceState = otherContentObject.ExistenceState;
                        processedContent.PersistenceState = otherContentObject.PersistenceState;
                    }
                }
                int index = 0;
                // Member slots follow the same rule: a slot empty here is filled from the other
                // block, and a slot filled in both is replaced only when overwrite is true. For
                // example, here [a, null] and other [b, c] give [a, c] with overwrite false and
                // [b, c] with true.
                while (index < otherContentObject.MemberCount)
                {
                    if (otherContentObject.ValueByIndex(index) != null)
                    {
                        // The MemberCount check keeps ValueByIndex from reading past this object's
                        // slots; GetEnsuredMember then creates the missing slot.
                        if (processedContent.MemberCount > index &&
                            processedContent.ValueByIndex(index) != null)
                        {
                            if (overwrite) processedContent.ValueByIndex(index).AssignContent(otherContentObject.ValueByIndex(index));
                        }
                        else processedContent.GetEnsuredMember(index).AssignContent(otherContentObject.ValueByIndex(index));
                    }
                    index++;
                }
                // Every object of the other block is reported, including ones whose content here
                // did not change.
                ObjectChanged(collLocator);
            }
            // The merged block counts as changed if either input was.
            m_ContainsChanges = m_ContainsChanges || block.m_ContainsChanges;
        }

        ///<summary>
        /// Checks whether a value exists at the specified object 
        /// content index.
        ///</summary>
        ///<param name="locator"></param>
        ///<param name="memberIndex"> </param>
        public bool ValueExists(Locator locator, int memberIndex)
        {
            ObjectContent objectContent = this.ObjectContentList.GetObjectContent(locator);
            // Returns false when the object is absent or the index is past its slots, so callers
            // can ask about any member index.
            return objectContent != null && memberIndex < objectContent.MemberCount &&
                (objectContent.ValueByIndex(memberIndex) != null);
        }

        ///<summary>
        /// Handles the cache backup when a member is cached.
        ///</summary>
        ///<param name="cache"></param>
        ///<param name="locator"></param>
        ///<param name="StructuralFeature"></param>
        public void HandleCacheMember(ICache cache, Locator locator, IStructuralFeature StructuralFeature)
        {
            // Only for storable object structural features
            if (StructuralFeature.IsStoredInObject)
            {
                // If this member has NOT been backed up
                if (!ValueExists(locator, StructuralFeature.IndexInAllStructuralFeatures))
                {
                    // The value read below is the one in the cache at the time of the call, and
                    // the ValueExists check above means later changes in the same block never
                    // replace it.
                    m_ContainsChanges = true;
                    ObjectContent oc = this.ObjectContentList.GetObjectContent(locator);
                    // If Object content is NOT cached
                    if (oc == null)
                    {
                        oc = this.ObjectContentList.GetEnsuredObjectContent(locator);
                        // The first time this block sees the object, its existence and persistence
                        // states are also copied from the cache.
                        oc.SetStates(cache, locator);
                    }
                    object savedValue;
                    // If this is an association link, save only locator in stead of
                    // string representation, which is not always possible to read back
                    if (StructuralFeature.FeatureType == FeatureType.AssociationEnd)
                    {
                        // The target is taken as a Locator, and a current value that is not a
                        // Locator becomes null. The order number is saved alongside it so
                        // DoSerialize can write both.
                        var currentLocator = cache.GetCurrentValue(locator, StructuralFeature) as Locator;
                        savedValue = new DirectSingleLinkContent(currentLocator,
                         cache.GetCurrentOrderNo(locator, StructuralFeature));
                    }
                    else
                        savedValue = cache.GetCurrentValue(locator, StructuralFeature);
                    MemberContent mo = oc.GetEnsuredMember(StructuralFeature.IndexInAllStructuralFeatures);
                    mo.Contents = savedValue;
                    // The member's persistence state is saved with its value so both can be
                    // restored together.
                    mo.PersistenceState = cache.GetMemberPersistenceState(locator, StructuralFeature);
                    // Also mark collection content to notify change
                    ObjectChanged(locator);
                }
            }
        }

        /// <summary>
        /// Handles the cache backup when the states of an object are changed.
        /// </summary>
        /// <param name="cache"></param>
        /// <param name="locator"></param>
        /// <param name="regardAsExisting"></param>
        public void HandleCacheObject(ICache cache, Locator locator, bool regardAsExisting)
        {
            System.Diagnostics.Debug.Assert(locator != null);
            // Only the first state change of an object in this block is recorded; later calls
            // leave the snapshot as it is.
            if (this.ObjectContentList.GetObjectContent(locator) == null)
            {
                m_ContainsChanges = true;
                ObjectContent oc = this.ObjectContentList.GetEnsuredObjectContent(locator);
                oc.SetStates(cache, locator);
                // regardAsExisting replaces the copied states, so the snapshot describes an
                // existing object with Invalid persistence.
                if (regardAsExisting)
                {
                    oc.PersistenceState = PersistenceState.Invalid;
                    oc.ExistenceState = ExistenceState.Existing;

                }
                ObjectChanged(locator);
            }
        }

        /// <summary>
        /// Called when an object is changed. Notify that its collection has changed.
        /// </summary>
        /// <param name="locator">The object that has to be notified that the changes has changed.</param>
        private void ObjectChanged(Locator locator)
        {
            // Resolving the locator to an object is skipped unless a changed-object list has been
            // built or a subscriber exists.
            if (m_ChangedObjects != null || m_UndoBlockPublisher != null)
            {
                IObjectInstance changedObject = m_OwningList.Owner.ObjectRepresentationProvider.IObjectForLocator(locator);
                // The Contains check keeps each object in the list once, even though ObjectChanged
                // runs for every recorded member.
                if (m_ChangedObjects != null && !m_ChangedObjects.Contains(changedObject)) // It is not in the list yet.
                    m_ChangedObjects.Add(changedObject);
                if (m_UndoBlockPublisher != null)
                    m_UndoBlockPublisher.Send(this, new ElementChangedEventArgs(changedObject));
            }
        }

        ///<summary>
        /// Returns whether the undo block contains changes.
        ///</summary>
        public bool ContainsChanges
        {
            get
            {
                return m_ContainsChanges;
            }
        }

        ///<summary>
        /// Checks if the given locator is present within this undo block.
        ///</summary>
        ///<param name="l"></param>
        public bool Contains(Locator l)
        {
            // Reads the field so an unused block does not get an empty list created; returns false
            // when nothing was recorded.
            return m_ObjectContentList != null && m_ObjectContentList.ContainsKey(l);
        }


        ///<summary>
        /// Checks whether this undo block contains any of the given <paramref name="locatorList"/>
        ///</summary>
        ///<param name="locatorList"></param>
        public bool ContainsAny(ICollection<Locator> locatorList)
        {
            // Stops at the first locator this block holds; an empty collection gives false.
            foreach (Locator loc in locatorList) {
                if (Contains(loc)) return true;
            }
            return false;
        }

        ///<summary>
        /// Frees all the locators that are in this undoblock.
        ///</summary>
        public void FreeLocators(ICache cache)
        {
            if (m_ObjectContentList == null) return;
            // Only objects the cache now reports as Deleted and not Modified are destroyed; all
            // others are left in the cache.
            foreach (Locator locator in m_ObjectContentList.AllLocators)
                if (cache.GetExistenceState(locator) == ExistenceState.Deleted && // Otherwise it won't be auto destroyed
                    cache.GetPersistenceState(locator) != PersistenceState.Modified) cache.DestroyObject(locator);
        }

        ///<summary>
        /// Gets a list of all the objects that have been changed in this UndoBlock.
        ///</summary>
        public IObjectList GetChangedObjects()
        {
            if (m_ChangedObjects == null)
                m_ChangedObjects = m_OwningList.Owner.ObjectRepresentationProvider.LocatorCollectionToIObjectList(ObjectContentList.AllLocators, null);
            return m_ChangedObjects;
        }

        #endregion
    }
}
