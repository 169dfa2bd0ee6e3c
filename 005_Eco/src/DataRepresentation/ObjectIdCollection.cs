/*
 * Keeps a set of ObjectIds in a Dictionary that maps each id to itself, so adding an equal id
 * again keeps one entry and membership follows ObjectId.Equals and GetHashCode. Enumeration, Any,
 * Clone, ExtractIds and CommaSeparatedIdList all walk the dictionary keys, so their order is not
 * defined. IdById returns the stored instance that equals a given id, which may be a different
 * object from the argument.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Eco.DataRepresentation {
    /// <summary>
    /// A collection of object ids.
    /// </summary>
    public sealed class ObjectIdCollection : IEnumerable {
        private Dictionary<ObjectId,ObjectId> m_Hashtable = new Dictionary<ObjectId, ObjectId>();

        /// <exclude />
        public ObjectIdCollection() {
        }

        /// <exclude />
        public ObjectIdCollection(ObjectIdList list) {
            // A null list leaves the collection empty instead of throwing; duplicates in the list
            // collapse to one entry.
            if (list == null)
                return;
            foreach (ObjectId item in list)
                Add(item);
        }

        /// <exclude />
        public ObjectIdCollection(ObjectIdCollection list) {
            if (list == null)
                return;
            foreach (ObjectId item in list)
                Add(item);
        }

        /// <SUMMARY>
        /// Whether this collection is empty
        /// </SUMMARY>
        public bool IsEmpty {
            get { return m_Hashtable.Count == 0; }
        }

        /// <summary>
        /// Removes and returns a number of ids.
        /// </summary>
        /// <param name="numberOfIds">The number od ids to extract</param> 
        public ObjectIdCollection ExtractIds(int numberOfIds) {
            // Example: from five ids, ExtractIds(2) copies the first two enumerated ids into l and
            // then removes them, leaving three.
            ObjectIdCollection l = new ObjectIdCollection();
            foreach (ObjectId id in this) {
                l.Add(id);
                // The ids are copied into l first and removed only after the loop, because the
                // source cannot be modified while it is being enumerated.
                if (l.Count == numberOfIds)
                    break;
            }
            // When all ids are requested, one Clear replaces removing them one by one.
            if (numberOfIds >= this.Count)
                m_Hashtable.Clear();
            else
                foreach (ObjectId id in l)
                    this.Remove(id);

            return l;
        }

        /// <summary>
        /// Number of ids
        /// </summary>
        public int Count {
            get { return m_Hashtable.Count; }
        }

        /// <summary>
        /// Adds an id.
        /// </summary>
        /// <param name="value">The id to be added.</param>
        public void Add(ObjectId value) {
            // Indexer assignment overwrites an equal key, so duplicates are absorbed; a null id
            // makes the dictionary throw ArgumentNullException.
            m_Hashtable[value] = value;
        }

        /// <summary>
        /// Adds all ids from a collection.
        /// </summary>
        /// <param name="list">The collection of ids to be added.</param>
        public void Add(ObjectIdCollection list) {
            if (list == null)
                return;
            foreach (ObjectId id in list)
                this.Add(id);
        }

        /// <summary>
        /// Any id in the collection, or <c>null</c> if the collection is empty.
        /// </summary>
        public ObjectId Any {
            get {
                // Returns the first id of the enumeration; which one that is depends on dictionary
                // order.
                foreach (ObjectId id in this) 
                    return id;
                return null;
            }
        }

        /// <exclude />
        public IEnumerator GetEnumerator() {
            // Exposes the live key collection; changing this collection while enumerating makes
            // the enumerator throw.
            return m_Hashtable.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns a clone of this collection.
        /// </summary>
        /// <returns>The clone.</returns>
        public ObjectIdCollection Clone() {
            // The copy is shallow: the new collection holds the same ObjectId instances.
            ObjectIdCollection result = new ObjectIdCollection();
            foreach (ObjectId id in this) {
                result.Add(id);
            }
            return result;
        }

        /// <summary>
        /// Which <c>ObjectId</c> is equal to the parameter? <c>null</c> if no <c>ObjectId</c> is equal to the paramter.
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public ObjectId IdById(ObjectId id)
        {
            ObjectId result;
            // TryGetValue leaves result null when no equal id is stored.
            m_Hashtable.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Whether this collection includes an id that is equal to the parameter
        /// </summary>
        /// <param name="id">Id</param>
        public bool Contains(ObjectId id) {
            return m_Hashtable.ContainsKey(id);
        }

        /// <summary>
        /// Removes an id.
        /// </summary>
        /// <param name="value">The id to be removed.</param>
        public void Remove(ObjectId value) {
            // Removing an id that is absent does nothing.
            m_Hashtable.Remove(value);
        }

        /// <summary>
        /// Lists the keys in this collection.
        /// </summary>
        /// <returns>A string containing a comma separated list of the keys in this collection.</returns>
        public string CommaSeparatedIdList() {
            StringBuilder result = new StringBuilder();
            foreach (ObjectId id in this) {
                if (result.Length != 0)
                    result.Append(", ");
                // Only keys are listed and class ids are omitted, so ids of different classes with
                // equal keys look alike.
                result.Append(id.Key);
            }
            return result.ToString();
        }
    }




}
