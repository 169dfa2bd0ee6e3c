using System;
using System.Collections.Generic;

namespace Eco.DataRepresentation
{
    /// <summary>
    /// Pairs of ids: the id an object had before a save (e.g. a new object's internal id) and the id
    /// the persistence layer gave it. An id without a translation translates to itself.
    /// </summary>
    [Serializable]
    public sealed class IdTranslationList
    {
        private readonly List<ObjectId> m_OldIds = new List<ObjectId>();
        private readonly Dictionary<ObjectId, ObjectId> m_NewIdByOldId = new Dictionary<ObjectId, ObjectId>();
        private readonly Dictionary<ObjectId, int> m_Timestamps = new Dictionary<ObjectId, int>();

        /// <summary>A translation that also gives the object's committed timestamp.</summary>
        public void AddTranslation(ObjectId oldId, ObjectId newId, int timestamp)
        {
            AddTranslation(oldId, newId);
            m_Timestamps[oldId] = timestamp;
        }

        public void AddTranslation(ObjectId oldId, ObjectId newId)
        {
            if (oldId == null)
                throw new ArgumentNullException("oldId");
            if (!m_NewIdByOldId.ContainsKey(oldId))
                m_OldIds.Add(oldId);
            m_NewIdByOldId[oldId] = newId;
        }

        public ObjectId TranslateToNewId(ObjectId oldId)
        {
            ObjectId newId;
            if (oldId != null && m_NewIdByOldId.TryGetValue(oldId, out newId))
                return newId;
            return oldId;
        }

        /// <summary>
        /// The committed timestamp an update gave the object: the one given with its translation, or
        /// the timestamp of its new id, or -1 when it has neither.
        /// </summary>
        public int TranslateTimestamp(ObjectId oldId)
        {
            ObjectId newId;
            int timestamp;
            if (oldId != null && m_Timestamps.TryGetValue(oldId, out timestamp))
                return timestamp;
            if (oldId != null && m_NewIdByOldId.TryGetValue(oldId, out newId) && newId != null
                && newId.Timestamp != int.MaxValue)
                return newId.Timestamp;
            return -1;
        }

        public ICollection<ObjectId> OldIds
        {
            get { return m_OldIds; }
        }

        public int Count
        {
            get { return m_OldIds.Count; }
        }
    }
}
