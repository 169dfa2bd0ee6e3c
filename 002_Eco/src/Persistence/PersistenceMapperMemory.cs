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
    /// evaluates over the stored objects. It is not versioned and does not synchronize between
    /// mappers.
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

        /// <summary>
        /// Answers class extent conditions (AllInstancesCondition: the ids of the class and its
        /// subclasses) and OCL conditions (the objects the expression gives).
        /// </summary>
        public void FetchIDListWithCondition(AbstractCondition condition, out ObjectIdList result, int maxResults, int offset)
        {
            List<ObjectContents> found = new List<ObjectContents>();
            if (condition is AllInstancesCondition)
                found = AllInstances(m_TypeSystem.AllClasses[condition.ClassId]);
            else if (condition is TBoldOclCondition)
                found = AsList(new OlwEvaluator(this, (TBoldOclCondition)condition).Evaluate(((TBoldOclCondition)condition).RootNode));
            else
                throw new NotSupportedException(condition.GetType().Name + " is not supported by " + GetType().Name);
            result = new ObjectIdList();
            for (int i = Math.Max(offset, 0); i < found.Count; i++)
            {
                if (maxResults >= 0 && result.Count >= maxResults)
                    break;
                result.Add(found[i].ObjectId);
            }
        }

        private List<ObjectContents> AllInstances(IClassifier umlClass)
        {
            List<ObjectContents> result = new List<ObjectContents>();
            foreach (ObjectContents stored in m_Objects.Values)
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
                m_Mapper.FetchMember(owner.ObjectId, owner, node.MemberMeta, value);
                if (!value.IsMemberAssigned(node.MemberIndex))
                    return null;
                object member = value.GetMember(node.MemberIndex);
                if (member is SingleAssociationEnd)
                    return m_Mapper.Stored(((SingleAssociationEnd)member).Id);
                if (member is MultiAssociationEnd)
                    return ExternalValue(((MultiAssociationEnd)member).List);
                return member;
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
                    case "=": return Equals(args[0], args[1]);
                    case "<>": return !Equals(args[0], args[1]);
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

            private static int Compare(object[] args)
            {
                if (args[0] == null || args[1] == null)
                    return args[0] == null ? (args[1] == null ? 0 : -1) : 1;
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
