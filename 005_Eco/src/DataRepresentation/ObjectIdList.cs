/*
 * A List of ObjectIds that, unlike ObjectIdCollection, keeps insertion order and allows
 * duplicates. It adds in-place id translation, a shallow Clone, and lookup of the stored equal
 * instance. It also appends another list and provides a Sort by ObjectId.Compare, which looks at
 * keys only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Eco.DataRepresentation {

    /// <summary>
    /// A list of ObjectIds.
    /// </summary>
    [Serializable()]
    public sealed class ObjectIdList : List<ObjectId>{

        /// <summary>
        /// Delegates to ObjectId.Compare, so ids are ordered by key type name and then by key, with
        /// ClassId ignored.
        /// </summary>
        private class DefaultIdComparer : IComparer<ObjectId> {
            int IComparer<ObjectId>.Compare(ObjectId x, ObjectId y) {
                return x.Compare(y);
            }
        }

        /// <exclude/>
        public ObjectIdList() {
        }

        /// <exclude/>
        public ObjectIdList(ObjectId id) {
            this.Add(id);
        }

        /// <exclude/>
        public ObjectIdList(System.Collections.IEnumerable e) : base() {
            // Each element is cast to ObjectId, so an element of another type throws
            // InvalidCastException.
            foreach (ObjectId id in e)
                this.Add(id);
        }

        /// <summary>
        /// Applies a translation list to this ObjectIdList. 
        /// </summary>
        /// <param name="translationList">The translation list to apply.</param>
        public void ApplyTranslationList(IdTranslationList translationList) {
            if (translationList == null)
                throw new ArgumentNullException("translationList");
            // Replaces entries in place, keeping positions; two old ids may map to the same new
            // id, which leaves duplicates.
            for (int i = 0; i < this.Count; i++) {
                ObjectId oldId = this[i];
                ObjectId newId = translationList.TranslateToNewId(oldId);
                // A null translation or an unchanged id leaves the entry as it is.
                if (newId != null && !newId.Equals(oldId)) {
                    this[i] = newId;
                }
            }
        }

        /// <summary>
        /// Returns a clone of this ObjectIdList.
        /// </summary>
        public ObjectIdList Clone() {
            // A shallow copy through the IEnumerable constructor: a new list holding the same
            // ObjectId instances in the same order.
            return new ObjectIdList(this);
        }

        /// <summary>
        /// Returns all <c>ObjectId</c>s as an array in no particular order.
        /// </summary>
        /// <exclude/>
        public ObjectId[] GetAsArray() {
            ObjectId[] ids = Array.CreateInstance(typeof(ObjectId), this.Count) as ObjectId[];
            // The array follows the current list order.
            this.CopyTo(ids, 0);
            return ids;
        }

        /// <summary>
        /// Returns the ObjectId that is equal to the parameter. If no such ObjectId is found, <c>null</c> is returned.
        /// </summary>
        /// <param name="id">The id that we search for</param>
        /// <returns>An ObjectId that is equal to the parameter. If no such ObjectId is found, <c>null</c> is returned.</returns>
        public ObjectId IdById(ObjectId id) {
            // IndexOf uses ObjectId.Equals, so this returns the first stored id equal to the
            // argument, possibly a different instance.
            int i = IndexOf(id);
            return i == -1 ? null : this[i];
        }
	
        /// <summary>
        /// Adds all ids from another list.
        /// </summary>
        /// <param name="list">The list to be added.</param>
        public void AddList(ObjectIdList list) 
        {
            if (list == null)
                return;
            // Appends in order without any duplicate check.
            foreach (ObjectId id in list)
                base.Add(id);
        }

        /// <summary>
        /// Lists all ids as a comma separated string.
        /// </summary>
        /// <returns>A comma separated string.</returns>
        public string CommaSeparatedIdList() {
            StringBuilder result = new StringBuilder();
            bool first = true;
            foreach (ObjectId id in this) {
                if (!first)
                    result.Append(", ");
                first = false;
                result.Append(id.Key);
            }
            return result.ToString();
        }

        /// <exclude/>
        public void Sort() {
            // List.Sort is not stable, so ids whose keys compare equal, e.g. the same key in
            // different classes, may end up in any relative order.
            this.Sort(new DefaultIdComparer());
     	}
    }
}
