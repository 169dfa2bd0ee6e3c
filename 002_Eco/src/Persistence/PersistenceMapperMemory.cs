using System;
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.Ocl.Impl;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Persistence
{
    /// <summary>
    /// Persistence mapper that keeps the saved objects in memory, for as long as the mapper lives:
    /// object spaces that share one mapper share its objects. It stores what an update sends
    /// (attributes and links stored in the object), gives new objects their permanent ids, answers
    /// fetches (computing links kept at the other end from the stored opposite links), class
    /// extent conditions and OCL conditions (TBoldOclCondition), whose light-weight tree it
    /// evaluates over the stored objects. Each update is a new version with its time; it refuses a
    /// stale save (the optimistic-locking precondition's timestamps and old values against what it
    /// holds), and keeps the saved states of versioned classes, so fetches at an old version answer
    /// from them. It does not synchronize between mappers.
    /// </summary>
    public class PersistenceMapperMemory : PersistenceMapper, IPersistenceMapper
    {
        private readonly Dictionary<string, ObjectContents> m_Objects = new Dictionary<string, ObjectContents>();
        private IEcoTypeSystem m_TypeSystem;
        private int m_Version;
        private readonly List<DateTime> m_Times = new List<DateTime> { DateTime.Now };
        private readonly Dictionary<string, List<ObjectContents>> m_History = new Dictionary<string, List<ObjectContents>>();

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
            if (id == null)
                return null;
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
            syncVersion = SyncVersion.None;
            result = Check(precondition as OptimisticLockingPrecondition);
            version = m_Version;
            if (result.Failed)
                return;
            version = ++m_Version;
            m_Times.Add(DateTime.Now);
            List<ObjectContents> written = new List<ObjectContents>();
            foreach (ObjectContents contents in datablock)
            {
                ObjectId id = contents.ObjectId;
                if (contents.ExistenceState == ExistenceState.Deleted)
                {
                    m_Objects.Remove(KeyOf(id));
                    KeepVersion(id, null);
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
                stored.Timestamp = version;
                translationList.AddTranslation(id, storedId, version);
                written.Add(stored);
            }
            // Links to objects saved in the same update now name their permanent ids.
            foreach (ObjectContents stored in written)
            {
                stored.ApplyTranslationList(translationList);
                KeepVersion(stored.ObjectId, stored);
            }
        }

        /// <summary>
        /// The objects of the precondition whose timestamp or old member values differ from what is
        /// stored, or that are no longer stored.
        /// </summary>
        private UpdateResult Check(OptimisticLockingPrecondition precondition)
        {
            OptimisticLockingResult result = new OptimisticLockingResult();
            if (precondition == null)
                return new OkResult();
            foreach (ObjectContents expected in precondition.Datablock)
            {
                ObjectContents stored = Stored(expected.ObjectId);
                bool stale = stored == null || (expected.Timestamp != -1 && expected.Timestamp != stored.Timestamp);
                IStructuralFeatureCollection features = m_TypeSystem.AllClasses[expected.ObjectId.ClassId].AllStructuralFeatures;
                for (int m = 0; !stale && m < expected.MemberCount; m++)
                {
                    if (!expected.IsMemberAssigned(m))
                        continue;
                    ObjectContents now = new ObjectContents(stored.ObjectId);
                    FetchMember(stored.ObjectId, stored, features[m], now, m_Objects.Values);
                    stale = !SameValue(expected.GetMember(m), now.IsMemberAssigned(m) ? now.GetMember(m) : null);
                }
                if (stale)
                    result.Conflicts.GetEnsuredObjectContents(expected.ObjectId).ExistenceState = stored == null ? ExistenceState.Deleted : ExistenceState.Existing;
            }
            return result.Failed ? result : (UpdateResult)new OkResult();
        }

        private static bool SameValue(object a, object b)
        {
            if (a is SingleAssociationEnd && b is SingleAssociationEnd)
                return KeyOf(((SingleAssociationEnd)a).Id) == KeyOf(((SingleAssociationEnd)b).Id);
            if (a is MultiAssociationEnd && b is MultiAssociationEnd)
                return new HashSet<string>(KeysOf(((MultiAssociationEnd)a).List)).SetEquals(KeysOf(((MultiAssociationEnd)b).List));
            if (a is IndirectMultiAssociationEnd && b is IndirectMultiAssociationEnd)
                return new HashSet<string>(KeysOf(((IndirectMultiAssociationEnd)a).List1)).SetEquals(KeysOf(((IndirectMultiAssociationEnd)b).List1));
            return Equals(a, b);
        }

        private static IEnumerable<string> KeysOf(ObjectIdList ids)
        {
            foreach (ObjectId id in ids)
                yield return KeyOf(id);
        }

        /// <summary>Keeps a copy of the saved state (null: deleted) of an object of a versioned class.</summary>
        private void KeepVersion(ObjectId id, ObjectContents stored)
        {
            if (!m_TypeSystem.AllClasses[id.ClassId].Versioned)
                return;
            ObjectContents copy = new ObjectContents(id) { Timestamp = m_Version, ExistenceState = ExistenceState.Deleted };
            if (stored != null)
            {
                copy.ExistenceState = ExistenceState.Existing;
                for (int m = 0; m < stored.MemberCount; m++)
                    if (stored.IsMemberAssigned(m))
                        copy.SetMember(m, stored.GetMember(m));
            }
            List<ObjectContents> history;
            if (!m_History.TryGetValue(KeyOf(id), out history))
                m_History[KeyOf(id)] = history = new List<ObjectContents>();
            history.Add(copy);
        }

        /// <summary>
        /// The objects as saved at a version: the kept state of versioned classes, the current one
        /// of the others.
        /// </summary>
        private Dictionary<string, ObjectContents> ObjectsAt(int version)
        {
            if (version >= m_Version)
                return m_Objects;
            Dictionary<string, ObjectContents> result = new Dictionary<string, ObjectContents>();
            foreach (KeyValuePair<string, ObjectContents> current in m_Objects)
                if (!m_TypeSystem.AllClasses[current.Value.ObjectId.ClassId].Versioned)
                    result.Add(current.Key, current.Value);
            foreach (KeyValuePair<string, List<ObjectContents>> history in m_History)
            {
                ObjectContents found = history.Value.FindLast(c => c.Timestamp <= version);
                if (found != null && found.ExistenceState != ExistenceState.Deleted)
                    result.Add(history.Key, found);
            }
            return result;
        }

        public void Fetch(ObjectIdList idList, out Datablock datablock, int[] memberIdList, FetchStrategy fetchStrategy)
        {
            datablock = new Datablock();
            foreach (ObjectId id in idList)
            {
                // An id with a timestamp asks for the object as saved at that version.
                Dictionary<string, ObjectContents> objects = ObjectsAt(id.Timestamp);
                ObjectContents result = datablock.GetEnsuredObjectContents(id);
                ObjectContents stored;
                if (!objects.TryGetValue(KeyOf(id), out stored))
                {
                    result.ExistenceState = ExistenceState.Deleted;
                    continue;
                }
                result.Timestamp = stored.Timestamp;
                result.ExistenceState = ExistenceState.Existing;
                IClass umlClass = m_TypeSystem.AllClasses[id.ClassId];
                IStructuralFeatureCollection features = umlClass.AllStructuralFeatures;
                if (memberIdList != null && memberIdList.Length > 0)
                {
                    foreach (int m in memberIdList)
                        FetchMember(id, stored, features[m], result, objects.Values);
                }
                else
                {
                    for (int m = 0; m < features.Count; m++)
                        if (features[m].Persistent && !features[m].IsDerived)
                            FetchMember(id, stored, features[m], result, objects.Values);
                }
                for (int m = 0; id.Timestamp != int.MaxValue && m < result.MemberCount; m++)
                    if (result.IsMemberAssigned(m))
                        result.SetMember(m, LinksAt(result.GetMember(m), id.Timestamp));
            }
        }

        /// <summary>Links of an object fetched at a version name the versioned objects at that version.</summary>
        private object LinksAt(object member, int version)
        {
            SingleAssociationEnd single = member as SingleAssociationEnd;
            if (single != null)
                return new SingleAssociationEnd(IdAt(single.Id, version), single.OrderNo);
            if (!(member is MultiAssociationEnd))
                return member;
            ObjectIdList ids = new ObjectIdList();
            foreach (ObjectId id in ((MultiAssociationEnd)member).List)
                ids.Add(IdAt(id, version));
            return new MultiAssociationEnd(ids);
        }

        private ObjectId IdAt(ObjectId id, int version)
        {
            if (id is DefaultId && m_TypeSystem.AllClasses[id.ClassId].Versioned)
                return ((DefaultId)id).CloneWithTimestamp(version);
            return id;
        }

        private void FetchMember(ObjectId id, ObjectContents stored, IStructuralFeature feature, ObjectContents result, IEnumerable<ObjectContents> objects)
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
            string key = KeyOf(id);
            if (end.AssociationClass != null)
            {
                // A link kept in link objects: those whose end pointing here names this object,
                // each with the object its end pointing away names.
                int hereIndex = end.AssociationClassEndPointingHere.IndexInAllStructuralFeatures, awayIndex = end.AssociationClassEndPointingAway.IndexInAllStructuralFeatures;
                ObjectIdList links = new ObjectIdList(), others = new ObjectIdList();
                foreach (ObjectContents other in objects)
                {
                    SingleAssociationEnd here = m_TypeSystem.AllClasses[other.ObjectId.ClassId].IsA(end.AssociationClass) && other.IsMemberAssigned(hereIndex) ? other.GetMember(hereIndex) as SingleAssociationEnd : null;
                    if (here == null || here.Id == null || KeyOf(here.Id) != key)
                        continue;
                    links.Add(other.ObjectId);
                    others.Add(((SingleAssociationEnd)other.GetMember(awayIndex)).Id);
                }
                if (end.Multiplicity.IsSingle)
                    result.SetMember(index, new IndirectSingleAssociationEnd(links.Count > 0 ? links[0] : null, links.Count > 0 ? others[0] : null));
                else
                    result.SetMember(index, new IndirectMultiAssociationEnd(links, others));
                return;
            }
            // A link kept at the other end: the objects whose opposite end points here.
            int oppositeIndex = end.OppositeEnd.IndexInAllStructuralFeatures;
            ObjectIdList linked = new ObjectIdList();
            List<int> orderNos = new List<int>();
            foreach (ObjectContents other in objects)
            {
                if (!other.IsMemberAssigned(oppositeIndex) || !m_TypeSystem.AllClasses[other.ObjectId.ClassId].IsA(end.Type_))
                    continue;
                SingleAssociationEnd link = other.GetMember(oppositeIndex) as SingleAssociationEnd;
                if (link != null && link.Id != null && KeyOf(link.Id) == key)
                {
                    linked.Add(other.ObjectId);
                    orderNos.Add(link.OrderNo);
                }
            }
            // An ordered end lists them by the order numbers they were saved with.
            if (end.Ordering == OrderingKind.Ordered)
            {
                ObjectId[] ids = linked.ToArray();
                Array.Sort(orderNos.ToArray(), ids);
                linked.Clear();
                linked.AddRange(ids);
            }
            if (end.Multiplicity.IsSingle)
                result.SetMember(index, new SingleAssociationEnd(linked.Count > 0 ? linked[0] : null, -1));
            else
                result.SetMember(index, new MultiAssociationEnd(linked));
        }

        /// <summary>
        /// Answers class extent conditions (AllInstancesCondition: the ids of the class and its
        /// subclasses as saved at the condition's version) and OCL conditions (the objects the
        /// expression gives).
        /// </summary>
        public void FetchIDListWithCondition(AbstractCondition condition, out ObjectIdList result, int maxResults, int offset)
        {
            List<ObjectContents> found = new List<ObjectContents>();
            if (condition is AllInstancesCondition)
                found = AllInstances(m_TypeSystem.AllClasses[condition.ClassId], condition.Version);
            else if (condition is TBoldOclCondition)
                found = AsList(new OlwEvaluator(this, (TBoldOclCondition)condition).Evaluate(((TBoldOclCondition)condition).RootNode));
            else
                throw new NotSupportedException(condition.GetType().Name + " is not supported by " + GetType().Name);
            result = new ObjectIdList();
            for (int i = Math.Max(offset, 0); i < found.Count; i++)
            {
                if (maxResults >= 0 && result.Count >= maxResults)
                    break;
                result.Add(IdAt(found[i].ObjectId, condition.Version));
            }
        }

        private List<ObjectContents> AllInstances(IClassifier umlClass, int version = VersionConst.CurrentVersion)
        {
            List<ObjectContents> result = new List<ObjectContents>();
            foreach (ObjectContents stored in ObjectsAt(version).Values)
                if (m_TypeSystem.AllClasses[stored.ObjectId.ClassId].IsA(umlClass))
                    result.Add(stored);
            return result;
        }

        private static List<ObjectContents> AsList(object value)
        {
            List<ObjectContents> list = value as List<ObjectContents>;
            if (list != null)
                return list;
            list = new List<ObjectContents>();
            if (value is ObjectContents)
                list.Add((ObjectContents)value);
            return list;
        }

        /// <summary>
        /// Evaluates a condition's light-weight OCL tree over the stored objects: objects are
        /// ObjectContents, lists are lists of them, other values are plain values.
        /// </summary>
        private sealed class OlwEvaluator
        {
            private readonly PersistenceMapperMemory m_Mapper;
            private readonly Dictionary<TBoldOLWVariableBinding, object> m_Variables = new Dictionary<TBoldOLWVariableBinding, object>();

            public OlwEvaluator(PersistenceMapperMemory mapper, TBoldOclCondition condition)
            {
                m_Mapper = mapper;
                foreach (TBoldOLWVariableBinding binding in condition.Env)
                    m_Variables[binding] = ExternalValue(binding.ExternalVarvalue);
            }

            private object ExternalValue(object value)
            {
                if (value is ObjectIdList)
                {
                    List<ObjectContents> list = new List<ObjectContents>();
                    foreach (ObjectId id in (ObjectIdList)value)
                        if (m_Mapper.Stored(id) != null)
                            list.Add(m_Mapper.Stored(id));
                    return list;
                }
                if (value is ObjectId)
                    return m_Mapper.Stored((ObjectId)value);
                return value;
            }

            public object Evaluate(TBoldOLWNode node)
            {
                if (node is TBoldOLWLiteral)
                    return ((TBoldOLWLiteral)node).Value;
                if (node is TBoldOLWVariableReference)
                    return m_Variables[((TBoldOLWVariableReference)node).VariableBinding];
                if (node is TBoldOLWListCoercion)
                    return AsList(Evaluate(((TBoldOLWListCoercion)node).Child));
                if (node is TBoldOLWMember)
                    return Member((TBoldOLWMember)node);
                if (node is TBoldOLWTypeNode)
                    return m_Mapper.m_TypeSystem.AllClasses[((TBoldOLWTypeNode)node).TopSortedIndex];
                if (node is TBoldOLWIteration)
                    return Iterate((TBoldOLWIteration)node);
                if (node is TBoldOLWOperation)
                    return Operation((TBoldOLWOperation)node);
                throw new NotSupportedException(node.GetType().Name);
            }

            private object Member(TBoldOLWMember node)
            {
                object owner = Evaluate(node.MemberOf);
                if (owner is List<ObjectContents>)
                {
                    List<ObjectContents> result = new List<ObjectContents>();
                    foreach (ObjectContents o in (List<ObjectContents>)owner)
                        result.AddRange(AsList(MemberOf(o, node)));
                    return result;
                }
                return owner == null ? null : MemberOf((ObjectContents)owner, node);
            }

            private object MemberOf(ObjectContents owner, TBoldOLWMember node)
            {
                ObjectContents value = new ObjectContents(owner.ObjectId);
                m_Mapper.FetchMember(owner.ObjectId, owner, node.MemberMeta, value, m_Mapper.m_Objects.Values);
                if (!value.IsMemberAssigned(node.MemberIndex))
                    return null;
                object member = value.GetMember(node.MemberIndex);
                if (member is SingleAssociationEnd)
                    return m_Mapper.Stored(((SingleAssociationEnd)member).Id);
                if (member is MultiAssociationEnd)
                    return ExternalValue(((MultiAssociationEnd)member).List);
                if (member is IndirectMultiAssociationEnd)
                    return ExternalValue(((IndirectMultiAssociationEnd)member).List2);
                if (member is IndirectSingleAssociationEnd)
                    return m_Mapper.Stored(((IndirectSingleAssociationEnd)member).Id2);
                // An enumeration value is its integer, as the literal it is compared with.
                return member is Enum ? (object)Convert.ToInt32(member) : member;
            }

            private object Iterate(TBoldOLWIteration node)
            {
                List<ObjectContents> source = AsList(Evaluate(node.Args[0]));
                List<ObjectContents> selected = new List<ObjectContents>();
                List<object> collected = new List<object>();
                foreach (ObjectContents o in source)
                {
                    m_Variables[node.LoopVar] = o;
                    object value = Evaluate(node.Args[1]);
                    if (value is bool && (bool)value)
                        selected.Add(o);
                    collected.Add(value);
                }
                switch (node.OperationName)
                {
                    case "select": return selected;
                    case "reject": return source.FindAll(o => !selected.Contains(o));
                    case "exists": return selected.Count > 0;
                    case "forAll": return selected.Count == source.Count;
                    case "collect":
                        List<ObjectContents> objects = new List<ObjectContents>();
                        foreach (object c in collected)
                            objects.AddRange(AsList(c));
                        return objects;
                }
                throw new NotSupportedException(node.OperationName);
            }

            private object Operation(TBoldOLWOperation node)
            {
                object[] args = new object[node.Args.Count];
                for (int i = 0; i < args.Length; i++)
                    args[i] = node.Args[i] == null ? null : Evaluate(node.Args[i]);
                switch (node.OperationName)
                {
                    case "allInstances": return m_Mapper.AllInstances((IClassifier)args[0]);
                    case "=": return Same(args);
                    case "<>": return !Same(args);
                    case "<": return Compare(args) < 0;
                    case ">": return Compare(args) > 0;
                    case "<=": return Compare(args) <= 0;
                    case ">=": return Compare(args) >= 0;
                    case "and": return (bool)args[0] && (bool)args[1];
                    case "or": return (bool)args[0] || (bool)args[1];
                    case "xor": return (bool)args[0] ^ (bool)args[1];
                    case "implies": return !(bool)args[0] || (bool)args[1];
                    case "not": return !(bool)args[0];
                    case "isNull": return args[0] == null;
                    case "size": return AsList(args[0]).Count;
                    case "isEmpty": return AsList(args[0]).Count == 0;
                    case "notEmpty": return AsList(args[0]).Count > 0;
                    case "includes": return AsList(args[0]).Contains(args[1] as ObjectContents);
                }
                throw new NotSupportedException("Operation " + node.OperationName + " is not supported by the memory mapper");
            }

            /// <summary>Values (an Integer and a Double too) are equal as Compare orders them.</summary>
            private static bool Same(object[] args)
            {
                return args[0] is ValueType && args[1] is ValueType ? Compare(args) == 0 : Equals(args[0], args[1]);
            }

            /// <summary>A Double is compared with an Integer as a Double, so the Integer side is converted.</summary>
            private static int Compare(object[] args)
            {
                if (args[0] == null || args[1] == null)
                    return args[0] == null ? (args[1] == null ? 0 : -1) : 1;
                if (args[1] is double && !(args[0] is double))
                    return -Compare(new[] { args[1], args[0] });
                object right = Convert.ChangeType(args[1], args[0].GetType(), System.Globalization.CultureInfo.InvariantCulture);
                return ((IComparable)args[0]).CompareTo(right);
            }
        }

        public void FetchDatablockWithCondition(AbstractCondition condition, out Datablock result, int maxResults, int offset)
        {
            ObjectIdList ids;
            FetchIDListWithCondition(condition, out ids, maxResults, offset);
            Fetch(ids, out result, new int[0], FetchStrategy.FetchObjects);
        }

        /// <summary>The last version saved at or before the time (0 before the first save).</summary>
        public void VersionForTime(DateTime clockTime, out int version)
        {
            version = m_Times.FindLastIndex(t => t <= clockTime);
            if (version < 0)
                version = 0;
        }

        /// <summary>The time a version was saved; a version not yet saved is the current time.</summary>
        public void TimeForVersion(int version, out DateTime clockTime)
        {
            if (version < 0)
                throw new ArgumentOutOfRangeException("version");
            clockTime = version < m_Times.Count ? m_Times[version] : DateTime.Now;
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
