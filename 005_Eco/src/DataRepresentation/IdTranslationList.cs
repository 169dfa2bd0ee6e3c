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
        /// The committed timestamp an update gave the object: the timestamp of its new id, or -1
        /// when the id has no translation or the new id carries no timestamp.
        /// </summary>
        public int TranslateTimestamp(ObjectId oldId)
        {
            ObjectId newId;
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
