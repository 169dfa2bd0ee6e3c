/*
 * Holds serialized object contents keyed by ObjectId, stored either as a plain list or as a
 * dictionary but never both at once. Every read or write goes through EnsuredHashTable, which
 * builds the dictionary from the list on first use and drops the list. Strip does the reverse, so
 * a datablock serialized after Strip carries only the list. ApplyTranslationList re-keys entries
 * under their new ids and then translates the references inside every contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Eco.Support;

namespace Eco.DataRepresentation {
    /// <summary>
    /// Represents a collection of serialized objects, associated with object identities.
    /// <para>
    /// This collection is used when objects are made persistent. It is also used when retrieving objects.
    /// </para>
    /// <para>
    /// This class contains a Hashtable to ensure good performance of operations such as locating an object.
    /// Unfortunately serialization does not preserve the ordering of a Hashtable, which may cause a significant
    /// number of memory alllocations before an entire datablock has been read. Therefore a list is used temporarily.
    /// Call the <c>Strip</c> method to remove the hashtable.
    /// </para>
    /// </summary>
    [Serializable()]
    public sealed class Datablock : IEnumerable {
        /// <summary>
        /// Non-null only between Strip and the next access to EnsuredHashTable.
        /// </summary>
        private List<ObjectContents> m_List = null;

        /// <summary>
        /// Null while the contents live in m_List; rebuilt lazily.
        /// </summary>
        private Dictionary<ObjectId, ObjectContents> m_Hashtable = null;

        /// <summary>
        /// Should be called after completing deserialization.
        /// </summary>
        public void Strip() {
            // Reading EnsuredHashTable first ensures any data still in m_List is included before
            // the dictionary is dropped; list order follows the dictionary's value order.
            m_List = new List<ObjectContents>(EnsuredHashTable.Values);
            m_Hashtable = null;
        }

        private Dictionary<ObjectId, ObjectContents> EnsuredHashTable {
            get {
                if (m_Hashtable == null) {
                    m_Hashtable = new Dictionary<ObjectId, ObjectContents>();
                    if (m_List != null) {
                        // Add throws ArgumentException if two contents in the list have equal
                        // ObjectIds, since keys must be unique.
                        foreach (ObjectContents contents in m_List)
                            m_Hashtable.Add(contents.ObjectId, contents);
                    }
                    // Dropping the list leaves the dictionary as the only store, so the two can
                    // never diverge.
                    m_List = null;
                }
                return m_Hashtable;
            }
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator() {
            return EnsuredHashTable.Values.GetEnumerator();
        }

        /// <summary>
        /// The number of <c>ObjectContents</c> stored in this datablock.
        /// </summary>
        public int Count {
            get {
                return EnsuredHashTable.Count;
            }
        }

        /// <summary>
        /// Removes all deleted objects.
        /// </summary>
        public void RemoveDeletedObjects() {
            List<ObjectContents> deletedContents = new List<ObjectContents>();
            // Deleted entries are collected first and removed in a second pass, because removing
            // from a dictionary while enumerating it invalidates the enumerator.
            foreach (ObjectContents contents in EnsuredHashTable.Values) {
                if (contents.ExistenceState == ExistenceState.Deleted)
                    deletedContents.Add(contents);
            }
            foreach (ObjectContents contents in deletedContents) {
                EnsuredHashTable.Remove(contents.ObjectId);
            }
        }

        /// <summary>
        /// Used when translating data in the cache to the presistent representation.
        /// </summary>
        /// <param name="translationList">A translation list.</param>
        /// <exception cref="ArgumentNullException">If translationList is <c>null</c>.</exception>
        public void ApplyTranslationList(IdTranslationList translationList) {
            if (translationList == null)
                throw new ArgumentNullException("translationList");
            // Picks the cheaper loop: e.g. with 3 stored objects and 100 translations, it checks
            // the 3 keys rather than looking up 100 old ids.
            if (translationList.Count > EnsuredHashTable.Count) {
                //this must be done by traversing the set of existing objects instead of iterating over the set of old ids.
                List<ObjectId> oldIds = new List<ObjectId>();
                // Ids to move are gathered before the dictionary is changed, since it cannot be
                // modified during its own enumeration.
                foreach (ObjectId id in EnsuredHashTable.Keys) {
                    if (!translationList.TranslateToNewId(id).Equals(id))
                        oldIds.Add(id);
                }
                foreach (ObjectId id in oldIds) {
                    ObjectContents contents = EnsuredHashTable[id];
                    ObjectId newId = translationList.TranslateToNewId(id);
                    // Remove followed by Add re-keys the entry, and Add throws if the new id
                    // already exists as a key. The contents' own ObjectId is updated too, so key
                    // and contents agree.
                    EnsuredHashTable.Remove(id);
                    contents.ObjectId = newId;
                    EnsuredHashTable.Add(newId, contents);
                }
            }
            else {
                // Old ids that are not stored in this datablock are simply skipped.
                foreach (ObjectId id in translationList.OldIds) {
                    ObjectContents contents = null;
                    if (EnsuredHashTable.TryGetValue(id, out contents)) {
                        ObjectId newId = translationList.TranslateToNewId(id);
                        EnsuredHashTable.Remove(id);
                        contents.ObjectId = newId;
                        EnsuredHashTable.Add(newId, contents);
                    }
                }
            }
            // After the keys are moved, the references held inside each contents (its association
            // ends) are translated as well.
            foreach (ObjectContents contents in EnsuredHashTable.Values)
                contents.ApplyTranslationList(translationList);
        }

        /// <summary>
        /// Returns the associated <c>ObjectContents</c>.
        /// </summary>
        /// <param name="objectId">Object id.</param>
        /// <returns>The associated <c>ObjectContents</c>, or <c>null</c> if no object contents was found.</returns>
        public ObjectContents GetObjectContents(ObjectId objectId) {
            ObjectContents result = null;
            EnsuredHashTable.TryGetValue(objectId, out result); // result is null if not found
            return result;
        }

        /// <summary>
        /// Returns the associated <c>ObjectContents</c>. If no such object was found, one is created and added. The new
        /// object contans no members at all.
        /// </summary>
        /// <param name="objectId">Object id.</param>
        /// <returns>The associated <c>ObjectContents</c></returns>
        public ObjectContents GetEnsuredObjectContents(ObjectId objectId) {
            ObjectContents result;
            // A missing id adds a fresh contents with state Existing, no members and timestamp -1;
            // a later call with an equal id returns that same instance.
            if (!EnsuredHashTable.TryGetValue(objectId, out result)) {
                result = new ObjectContents(objectId);
                EnsuredHashTable.Add(objectId, result);
            }
            return result;
        }
    }
}
