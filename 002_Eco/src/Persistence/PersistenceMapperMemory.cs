using System;
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Persistence
{
    /// <summary>
    /// Persistence mapper that keeps the saved objects in memory, for as long as the mapper lives:
    /// object spaces that share one mapper share its objects. It stores what an update sends
    /// (attributes and links stored in the object), gives new objects their permanent ids, answers
    /// fetches (computing links kept at the other end from the stored opposite links) and class
    /// extent conditions. It is not versioned and does not synchronize between mappers.
    /// </summary>
    public class PersistenceMapperMemory : PersistenceMapper, IPersistenceMapper
    {
        private readonly Dictionary<string, ObjectContents> m_Objects = new Dictionary<string, ObjectContents>();
        private IEcoTypeSystem m_TypeSystem;
        private int m_Version;

        public override IPersistenceMapper GetPersistenceMapper(ITypeSystemService typeSystemService)
        {
            if (typeSystemService == null)
                throw new ArgumentNullException("typeSystemService");
            m_TypeSystem = typeSystemService.TypeSystem;
            return this;
        }

        public override void ReturnPersistenceMapper(IPersistenceMapper persistenceMapper)
        {
        }

        /// <summary>The number of objects saved.</summary>
        public int Count
        {
            get { return m_Objects.Count; }
        }

        private static string KeyOf(ObjectId id)
        {
            return id.ClassId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + id.Key;
        }

        private ObjectContents Stored(ObjectId id)
        {
            ObjectContents result;
            if (id == null || !m_Objects.TryGetValue(KeyOf(id), out result))
                return null;
            return result;
        }

        public void Update(Datablock datablock, UpdatePrecondition precondition, out IdTranslationList translationList, out int version, out SyncVersion syncVersion, out UpdateResult result)
        {
            translationList = new IdTranslationList();
            List<ObjectContents> written = new List<ObjectContents>();
            foreach (ObjectContents contents in datablock)
            {
                ObjectId id = contents.ObjectId;
                if (contents.ExistenceState == ExistenceState.Deleted)
                {
                    m_Objects.Remove(KeyOf(id));
                    continue;
                }
                ObjectId storedId = id;
                if (!id.IsStorable)
                {
                    storedId = new DefaultId(Guid.NewGuid(), id.ClassId);
                    translationList.AddTranslation(id, storedId);
                }
                ObjectContents stored = Stored(storedId);
                if (stored == null)
                {
                    stored = new ObjectContents(storedId);
                    m_Objects[KeyOf(storedId)] = stored;
                }
                for (int m = 0; m < contents.MemberCount; m++)
                    if (contents.IsMemberAssigned(m))
                        stored.SetMember(m, contents.GetMember(m));
                written.Add(stored);
            }
            // Links to objects saved in the same update now name their permanent ids.
            foreach (ObjectContents stored in written)
                stored.ApplyTranslationList(translationList);
            m_Version++;
            version = m_Version;
            syncVersion = SyncVersion.None;
            result = new OkResult();
        }

        public void Fetch(ObjectIdList idList, out Datablock datablock, int[] memberIdList, FetchStrategy fetchStrategy)
        {
            datablock = new Datablock();
            foreach (ObjectId id in idList)
            {
                ObjectContents result = datablock.GetEnsuredObjectContents(id);
                result.Timestamp = -1;
                ObjectContents stored = Stored(id);
                if (stored == null)
                {
                    result.ExistenceState = ExistenceState.Deleted;
                    continue;
                }
                result.ExistenceState = ExistenceState.Existing;
                IClass umlClass = m_TypeSystem.AllClasses[id.ClassId];
                IStructuralFeatureCollection features = umlClass.AllStructuralFeatures;
                if (memberIdList != null && memberIdList.Length > 0)
                {
                    foreach (int m in memberIdList)
                        FetchMember(id, stored, features[m], result);
                }
                else
                {
                    for (int m = 0; m < features.Count; m++)
                        if (features[m].Persistent && !features[m].IsDerived)
                            FetchMember(id, stored, features[m], result);
                }
            }
        }

        private void FetchMember(ObjectId id, ObjectContents stored, IStructuralFeature feature, ObjectContents result)
        {
            int index = feature.IndexInAllStructuralFeatures;
            if (stored.IsMemberAssigned(index))
            {
                result.SetMember(index, stored.GetMember(index));
                return;
            }
            IAssociationEnd end = feature as IAssociationEnd;
            if (end == null || end.IsStoredInObject)
                return;
            // A link kept at the other end: the objects whose opposite end points here.
            int oppositeIndex = end.OppositeEnd.IndexInAllStructuralFeatures;
            string key = KeyOf(id);
            ObjectIdList linked = new ObjectIdList();
            foreach (ObjectContents other in m_Objects.Values)
            {
                if (!other.IsMemberAssigned(oppositeIndex) || !m_TypeSystem.AllClasses[other.ObjectId.ClassId].IsA(end.Type_))
                    continue;
                SingleAssociationEnd link = other.GetMember(oppositeIndex) as SingleAssociationEnd;
                if (link != null && link.Id != null && KeyOf(link.Id) == key)
                    linked.Add(other.ObjectId);
            }
            if (end.Multiplicity.IsSingle)
                result.SetMember(index, new SingleAssociationEnd(linked.Count > 0 ? linked[0] : null, -1));
            else
                result.SetMember(index, new MultiAssociationEnd(linked));
        }

        /// <summary>Answers class extent conditions (AllInstancesCondition): the ids of the class and its subclasses.</summary>
        public void FetchIDListWithCondition(AbstractCondition condition, out ObjectIdList result, int maxResults, int offset)
        {
            if (!(condition is AllInstancesCondition))
                throw new NotSupportedException(condition.GetType().Name + " is not supported by " + GetType().Name);
            IClass umlClass = m_TypeSystem.AllClasses[condition.ClassId];
            result = new ObjectIdList();
            int skipped = 0;
            foreach (ObjectContents stored in m_Objects.Values)
            {
                if (!m_TypeSystem.AllClasses[stored.ObjectId.ClassId].IsA(umlClass))
                    continue;
                if (skipped++ < offset)
                    continue;
                if (maxResults >= 0 && result.Count >= maxResults)
                    break;
                result.Add(stored.ObjectId);
            }
        }

        public void FetchDatablockWithCondition(AbstractCondition condition, out Datablock result, int maxResults, int offset)
        {
            ObjectIdList ids;
            FetchIDListWithCondition(condition, out ids, maxResults, offset);
            Fetch(ids, out result, new int[0], FetchStrategy.FetchObjects);
        }

        public void VersionForTime(DateTime clockTime, out int version)
        {
            version = VersionConst.CurrentVersion;
        }

        public void TimeForVersion(int version, out DateTime clockTime)
        {
            clockTime = DateTime.Now;
        }

        public bool SupportsSync
        {
            get { return false; }
        }

        public void GetChangesSince(SyncVersion syncVersion, SyncVersion[] excludeList, out DBChangeCollection changes, out SyncVersion lastSyncVersion)
        {
            changes = new DBChangeCollection();
            lastSyncVersion = SyncVersion.None;
        }

        public SyncVersion CurrentSyncVersion
        {
            get { return SyncVersion.None; }
        }
    }
}
