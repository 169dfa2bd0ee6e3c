/*
 * Keeps named variables for expression evaluation and answers version queries for an EcoSpace.
 * VariableListImpl holds an ordered list of named variables. Each change to it publishes a
 * notification, and reads through IExternalVariableList first register the context's current
 * auto-subscriber, so that subscriber hears of later changes. EmptyVariableListImpl is one shared
 * list with no variables. VersionServiceImpl reads an object's version from the timestamp in its
 * cached ObjectId and fetches another version by cloning that id with a new timestamp. It also
 * remembers version-to-time lookups and builds change-point conditions for sets of objects;
 * DoActivate must run after Cache, ObjectRepresentationProvider and PersistenceHandler are set.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Eco.Framework;
using Eco.Handles;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.Persistence;
using Eco.Services;
using Eco.Subscription;

namespace Eco.Services.Impl
{
    /// <summary>
    /// Offers two views of the same list: the explicit IExternalVariableList members auto-subscribe
    /// before reading, while the public Count, indexer and RemoveAt do not.
    /// </summary>
    internal sealed class VariableListImpl : IModifiableVariableList, IExternalVariableList
    {
        #region IExternalVariableList Members

        private readonly IElementImplContext m_ElementImplContext;
        public IElementImplContext ElementImplContext
        {
            get { return m_ElementImplContext; }
        }

        /// <summary>
        /// Registers whatever subscriber the element context has active at this moment with this
        /// list's publisher. When the context has none, nothing is registered.
        /// </summary>
        private void AutoSubscribe()
        {
            ISubscriber sub = m_ElementImplContext.CurrentAutoSubscriber;
            if (sub != null)
                Subscribe(sub);
        }

        /// <summary>
        /// Kept in insertion order; names are not checked on add, so two variables may share a
        /// name.
        /// </summary>
        private readonly List<IExternalVariable> m_Variables = new List<IExternalVariable>();
        private readonly Subscription.Publisher m_Publisher = new Subscription.Publisher();
        public VariableListImpl(IElementImplContext elementImplContext)
        {
            if (elementImplContext == null) throw new ArgumentNullException("elementImplContext");
            m_ElementImplContext = elementImplContext;
        }

        public int Count
        {
            get { return m_Variables.Count; }
        }

        /// <summary>
        /// Same value as the public Count, but the reader is subscribed first so it is told when
        /// the count later changes.
        /// </summary>
        int IExternalVariableList.Count
        {
            get
            {
                AutoSubscribe();
                return this.Count;
            }
        }

        /// <summary>
        /// Hands out the live list's enumerator, so adding or removing while enumerating makes
        /// List&lt;T&gt;'s enumerator throw on its next step.
        /// </summary>
        IEnumerator IExternalVariableList.GetEnumerator()
        {
            AutoSubscribe();
            return m_Variables.GetEnumerator();
        }

        public IExternalVariable this[int index]
        {
            get { return m_Variables[index]; }
        }

        IExternalVariable IExternalVariableList.this[int index]
        {
            get
            {
                AutoSubscribe();
                return m_Variables[index];
            }
        }

        /// <summary>
        /// Returns null when no variable has the name.
        /// </summary>
        IExternalVariable IExternalVariableList.this[string name]
        {
            get
            {
                AutoSubscribe();

                // Scans from the last entry back to index 0, so with duplicate names the most
                // recently added one wins. Example: "x" at index 0 and again at index 2 with Count
                // 3 checks index 2 first and returns that one.
                for (int i = this.Count; i-- > 0; )
                {
                    if (this[i].Name == name)
                        return this[i];
                }
                return null;
            }
        }

        public void Subscribe(Subscription.ISubscriber subscriber)
        {
            m_Publisher.AddSubscription(subscriber);
        }

        #endregion

        #region IModifiableVariableList Members

        /// <summary>
        /// Removes every variable with the name, sending one notification per removal; a name with
        /// no match changes nothing and sends nothing.
        /// </summary>
        void IModifiableVariableList.Remove(string name)
        {
            // Walks backwards so that RemoveAt shifting later entries down cannot skip an index
            // still to be visited.
            for (int i = this.Count; i-- > 0; )
            {
                if (this[i].Name == name)
                    RemoveAt(i);
            }
        }

        public void RemoveAt(int i)
        {
            m_Variables.RemoveAt(i);
            m_Publisher.Send(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the given variable as is, without checking it for null or for a duplicate name.
        /// </summary>
        void IModifiableVariableList.Add(IExternalVariable variable)
        {
            m_Variables.Add(variable);
            m_Publisher.Send(this, EventArgs.Empty);
        }

        /// <summary>
        /// The element is wrapped, not copied, so the variable reads whatever value the element
        /// holds later.
        /// </summary>
        void IModifiableVariableList.Add(string name, IElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            IClassifier staticUmlType;
            // When the element is itself a variable, its declared static type is kept rather than
            // the runtime UmlType of its current value. A variable declared as a base class but
            // holding a subclass instance therefore keeps the base class as its type.
            IVariable variable = element as IVariable;
            if (variable != null)
                staticUmlType = variable.StaticUmlType;
            else
                staticUmlType = element.UmlType;
            m_Variables.Add(new VariableImpl(name, staticUmlType, element));
            m_Publisher.Send(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates a fresh variable element of the requested type through the context's
        /// VariableFactoryService, and records that type as the static type.
        /// </summary>
        void IModifiableVariableList.Add(string name, IClassifier umlType)
        {
            m_Variables.Add(new VariableImpl(name, umlType,
                m_ElementImplContext.VariableFactoryService.CreateVariable(umlType)));
            m_Publisher.Send(this, EventArgs.Empty);
        }

        /// <summary>
        /// The static type is read back from the created element, because the factory maps the CLR
        /// type to a classifier.
        /// </summary>
        void IModifiableVariableList.Add(string name, Type t)
        {
            IElement e = m_ElementImplContext.VariableFactoryService.CreateVariable(t);
            m_Variables.Add(new VariableImpl(name, e.UmlType, e));
            m_Publisher.Send(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps the value in a constant element; its type comes from that element, so it follows
        /// the value given.
        /// </summary>
        void IModifiableVariableList.AddConstant(string name, object value)
        {
            IElement e = m_ElementImplContext.VariableFactoryService.CreateConstant(value);
            m_Variables.Add(new VariableImpl(name, e.UmlType, e));
            m_Publisher.Send(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Holds an unchanging name, static type and element. Its Subscribe is empty, so
        /// subscribing to a single variable registers nothing.
        /// </summary>
        sealed class VariableImpl : IExternalVariable
        {
            readonly IClassifier m_StaticUmlType;
            readonly string m_Name;
            readonly IElement m_Element;
            public VariableImpl(string name, IClassifier staticUmlType, IElement element)
            {
                m_StaticUmlType = staticUmlType;
                m_Name = name;
                m_Element = element;
            }

            IClassifier IExternalVariable.StaticUmlType
            {
                get { return m_StaticUmlType; }
            }

            void IExternalVariable.Subscribe(Subscription.ISubscriber subscriber)
            {}

            IElement IExternalVariable.Element
            {
                get { return m_Element; }
            }

            string IExternalVariable.Name
            {
                get { return m_Name; }
            }
        }
    }

    /// <summary>
    /// Has no state, and Empty always returns the same instance. Indexing by position always throws
    /// IndexOutOfRangeException, lookup by name gives null, and Subscribe ignores its argument.
    /// </summary>
    internal sealed class EmptyVariableListImpl : IExternalVariableList
    {
        private static readonly IExternalVariableList C_Empty = new EmptyVariableListImpl();

        #region IExternalVariableList Members

        int IExternalVariableList.Count
        {
            get { return 0; }
        }

        IExternalVariable IExternalVariableList.this[int index]
        {
            get { throw new IndexOutOfRangeException(); }
        }

        IExternalVariable IExternalVariableList.this[string name]
        {
            get { return null; }
        }

        void IExternalVariableList.Subscribe(Subscription.ISubscriber subscriber)
        {}

        IEnumerator IExternalVariableList.GetEnumerator()
        {
            // A new empty list is made for each call, so no enumerator is shared between callers.
            return new List<IExternalVariable>().GetEnumerator();
        }

        #endregion

        public static IExternalVariableList Empty
        {
            get { return C_Empty; }
        }
    }

    public sealed class VersionServiceImpl : Eco.Framework.EcoSpacePart, IVersionService
    {
        private IObjectRepresentationProvider m_ObjectRepresentationProvider;
        private ICache m_Cache;
        private IPersistenceHandler m_PersistenceHandler;

        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get { return m_ObjectRepresentationProvider; }
            set { m_ObjectRepresentationProvider = value; }
        }

        public ICache Cache
        {
            get { return m_Cache; }
            set { m_Cache = value; }
        }

        public IPersistenceHandler PersistenceHandler
        {
            get { return m_PersistenceHandler; }
            set { m_PersistenceHandler = value; }
        }

        /// <summary>
        /// Remembers the time for each version already looked up. It is created in DoActivate and
        /// entries are never removed.
        /// </summary>
        private Dictionary<int, DateTime> m_VersionCache;

        /// <summary>
        /// Fails through EnsurePropertySet if any of the three collaborators is missing.
        /// TimeForVersion needs the dictionary made here, so it only works after activation.
        /// </summary>
        protected override void DoActivate()
        {
            base.EnsurePropertySet(Cache, "Cache");
            base.EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
            base.EnsurePropertySet(PersistenceHandler, "PersistenceHandler");

            this.m_VersionCache = new Dictionary<int, DateTime>();
        }

        int IVersionService.MaxSavedVersion
        {
            get
            {
                return this.PersistenceHandler.MaxSavedVersion;
            }
        }

        /// <summary>
        /// Reported as int.MaxValue, which is not below any int MaxSavedVersion can return.
        /// </summary>
        int IVersionService.CurrentVersion
        {
            get { return int.MaxValue; }
        }

        /// <summary>
        /// A property reports the version of the object that owns it. An object reports the
        /// Timestamp of the ObjectId the cache holds for its locator, and any other content type
        /// reports -1.
        /// </summary>
        public int ElementVersion(IElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.IsProperty)
                return ElementVersion((element as IProperty).Owner);
            else if (element.ContentType == ContentType.Object)
                return this.Cache.GetIdByLocator(ObjectRepresentationProvider.LocatorForIObject((element as IObject).ObjectInstance)).Timestamp;
            else
                return -1;
        }

        /// <summary>
        /// A property is answered by fetching its owner at the requested version and taking the
        /// property for the same structural feature from that instance. Non-object content is
        /// returned unchanged, since it has no versions.
        /// </summary>
        public IElement GetVersion(int version, IElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element.IsProperty)
            {
                IProperty p = element as IProperty;
                return (GetVersion(version, p.Owner) as IObjectInstance).Properties[p.StructuralFeature];
            }
            else if (element.ContentType == ContentType.Object)
            {
                Locator currentLocator = ObjectRepresentationProvider.LocatorForIObject((element as IObject).ObjectInstance);
                Locator returnLocator;
                ObjectId currentId = this.Cache.GetIdByLocator(currentLocator);
                // Example: an object cached with timestamp 7 and asked for version 7 comes back
                // through its own locator. Asked for version 3, its DefaultId is cloned with
                // timestamp 3 and the cache ensures a locator for that id.
                if (version == currentId.Timestamp)
                    returnLocator = currentLocator;
                else if (currentId is DefaultId) // otherwize loaded outside the handle
                    returnLocator = this.Cache.GetEnsuredLocatorById((currentId as DefaultId).CloneWithTimestamp(version));
                else
                    returnLocator = null;

                return (IElement)ObjectRepresentationProvider.IObjectForLocator(returnLocator);
            }
            else
                return element;
        }

        /// <summary>
        /// Only the first request for a version reaches PersistenceHandler; later ones are served
        /// from m_VersionCache. A lookup that throws stores nothing, so it is tried again next
        /// time.
        /// </summary>
        DateTime IVersionService.TimeForVersion(int version)
        {
            if (m_VersionCache.ContainsKey(version))
                return m_VersionCache[version];
            else
            {
                DateTime time = PersistenceHandler.TimeForVersion(version);
                m_VersionCache[version] = time;
                return time;
            }
        }

        /// <summary>
        /// Not memoized; each call goes to PersistenceHandler.
        /// </summary>
        int IVersionService.VersionAtTime(DateTime time)
        {
            return PersistenceHandler.VersionAtTime(time);
        }

        /// <summary>
        /// Turns each feature into its position in the class's full feature list, and each object
        /// into the ObjectId the cache holds for it. These, the class's InternalIndex and the
        /// version range make up the ChangePointCondition. An empty members array gives an empty
        /// index array.
        /// </summary>
        private AbstractCondition InternalGetChangePointCondition(IClass c, IObjectList objects, int startVersion, int stopVersion, IStructuralFeature[] members)
        {
            if (members == null)
                throw new ArgumentNullException("members");
            if (objects == null)
                throw new ArgumentNullException("objects");
            if (c == null)
                throw new ArgumentNullException("c");

            int[] storageIndexes = new int[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                // Throws InvalidOperationException for a feature that has not been through Ecoify.
                storageIndexes[i] = members[i].IndexInAllStructuralFeatures;
            }

            ObjectIdList ids = new ObjectIdList();
            foreach (IObjectInstance instance in objects)
            {
                ids.Add(Cache.GetIdByLocator(ObjectRepresentationProvider.LocatorForIObject(instance)));
            }

            return new ChangePointCondition(c.InternalIndex, ids, startVersion, stopVersion, storageIndexes);
        }

        /// <summary>
        /// Rejects a null or empty object list, works out one class for all the objects, requires
        /// that class to be versioned and resolves each member name on it.
        /// </summary>
        public AbstractCondition GetChangePointCondition(IObjectList objects, int startVersion, int stopVersion, string[] members)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            if (objects.Count == 0)
                throw new System.ArgumentException(Handles.HandlesStringRes.sNoObjectsInParameter, "objects");

            IClass c = objects[0].UmlClass;

            // Folds the classes together through LeastCommonType. Example: objects of classes B
            // and C that both derive from A give c = A, so only members A declares or inherits can
            // be named.
            for (int i = 1; i < objects.Count; i++)
            {
                c = objects[i].UmlClass.LeastCommonType(c) as IClass;
            }

            IStructuralFeature[] features = new IStructuralFeature[members.Length];
            if (!c.Versioned)
                throw new System.ArgumentException(Handles.HandlesStringRes.sClassNotVersioned(c.Name));

            for (int i = 0; i < members.Length; i++)
            {
                // Looks names up in AllStructuralFeatures, so inherited members can be named. The
                // first unknown name stops the call with an ArgumentException naming it.
                features[i] = c.AllStructuralFeatures.GetItemByName(members[i]);
                if (features[i] == null)
                    throw new ArgumentException(Handles.HandlesStringRes.sNoMemberWithName(members[i]), "members");
            }

            return InternalGetChangePointCondition(c, objects, startVersion, stopVersion, features);
        }

        /// <summary>
        /// With no member names the condition carries no storage indexes.
        /// </summary>
        public AbstractCondition GetChangePointCondition(IObjectList objects, int startVersion, int stopVersion)
        {
            return GetChangePointCondition(objects, startVersion, stopVersion, new string[0]);
        }

        /// <summary>
        /// Wraps the single object in a one-element list and uses the list overload's checks.
        /// </summary>
        public AbstractCondition GetChangePointCondition(IEcoObject obj, int startVersion, int stopVersion, string[] members)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return GetChangePointCondition(obj.AsIObject().GetAsList(), startVersion, stopVersion, members);
        }

        /// <summary>
        /// Passes the object's IObject form on with an empty member list, after checking it for
        /// null.
        /// </summary>
        public AbstractCondition GetChangePointCondition(IEcoObject obj, int startVersion, int stopVersion)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            return GetChangePointCondition(obj.AsIObject(), startVersion, stopVersion, new string[0]);
        }
    }
}
