/*
 * Puts the persistence API in front of a cache and a persistence handler. Incoming objects are
 * turned into locators by ObjectRepresentationProvider. The cache is then read or updated, and
 * PersistenceHandler does the fetching, database updates and change retrieval. Results are turned
 * back into object lists or elements. Collaborators are assigned through properties before
 * activation, and most operations call EnsureActive before doing any work. Change inspection
 * depends on call order: RetrieveChanges fills ChangeHandler, and only then do GetChanges and
 * ApplyAllChanges see anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

using Eco.UmlRt;
using Eco.Cache;
using Eco.Persistence;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.Services;
using Eco.DataRepresentation;
using Eco.Subscription;
using Eco.Handles;
using ExistenceState = Eco.Cache.ExistenceState;

namespace Eco.Services.Impl
{   //Dependencies : Cache, IObjectRepresentationProvider, IPersistenceHandler
    //               ServiceProvider, VariableFactoryService, AutoSubscriptionService, ObjectFactoryService
	
    /// <summary>
    /// Implementation of <c>IPersistenceService</c>
    /// </summary>
    /// 
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public sealed class PersistenceServiceImpl: EcoSpacePartWithTypeSystem, IPersistenceService, IElementImplContext
    {
        #region Variables
        /// <summary>
        /// Per-locator store of existence state, persistence state, member persistence states and
        /// the UML class; the query and discard logic below reads and writes it directly.
        /// </summary>
        private ICache m_Cache;
        private IObjectRepresentationProvider m_ObjectRepresentationProvider;
        private IPersistenceHandler m_PersistenceHandler;
        private IChangeHandler m_ChangeHandler;
        private IStateService m_StateService;
        #endregion

        #region Constructors
        public PersistenceServiceImpl(IEcoTypeSystem typeSystem)
            : base(typeSystem)
        {
        }
        #endregion

        #region Properties
        //
        public ICache Cache
        {
            get
            {
                return m_Cache;
            }
            set
            {
                m_Cache = value;
            }
        }

        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get
            {
                return m_ObjectRepresentationProvider;
            }
            set
            {
                m_ObjectRepresentationProvider = value;
            }
        }

        public IPersistenceHandler PersistenceHandler
        {
            get
            {
                return m_PersistenceHandler;
            }
            set
            {
                m_PersistenceHandler= value;
            }
        }

        public IChangeHandler ChangeHandler
        {
            get
            {
                return m_ChangeHandler;
            }
            set
            {
                m_ChangeHandler = value;
            }
        }

        public IStateService StateService
        {
            get
            {
                return m_StateService;
            }
            set
            {
                m_StateService = value;
            }
        }

        #endregion

        #region IElementImplContext Implementation
        /// <summary>
        /// These IElementImplContext properties are not checked on activation;
        /// GetValueWithCondition uses VariableFactoryService to build its results.
        /// </summary>
        public IVariableFactoryService VariableFactoryService { get; set; }
        public IAutoSubscriptionService AutoSubscriptionService { get; set; }
        public IObjectFactoryService ObjectFactoryService { get; set; }
        public IEcoServiceProvider ServiceProvider { get; set; }

        #endregion

        #region Initialization/disposal etc.
        /// <summary>
        /// Activation fails unless these four collaborators are set; StateService and the
        /// IElementImplContext properties are not checked here.
        /// </summary>
        protected override void DoActivate()
        {
            EnsurePropertySet(Cache, "Cache");
            EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
            EnsurePropertySet(PersistenceHandler, "PersistenceHandler");
            EnsurePropertySet(ChangeHandler, "ChangeHandler");
        }
        #endregion

        #region IPersistenceService Members
        /// <summary>
        /// Sends to the database only the objects whose class is persistent, after extending that
        /// set with its enclosure.
        /// </summary>
        public void UpdateDatabaseWithList<T>(IEnumerable<T> list) where T : IEcoObject
		{
			EnsureActive();

			var locatorEnumeration = ObjectRepresentationProvider.IObjectListToLocatorList(list);
			var notTransientLocatorEnumeration = new List<Locator>();
			// A locator is dropped when it is both Deleted and Transient, the pair DiscardChanges
			// sets on new objects. For example, Deleted+Current is kept (a stored row to remove)
			// and Existing+Transient is kept (a new row to insert).
			foreach (Locator locator in locatorEnumeration)
				if (Cache.IsPersistent(locator) && (
						Cache.GetExistenceState(locator) != ExistenceState.Deleted
					 || Cache.GetPersistenceState(locator) != PersistenceState.Transient
					))
					notTransientLocatorEnumeration.Add(locator);

			// The enclosure is computed on the filtered list, so any locators it adds go to the
			// handler in the same UpdateDatabaseWithList call.
			EnclosureHandler.EnsureEnclosure(this.Cache, notTransientLocatorEnumeration, false);
			this.PersistenceHandler.UpdateDatabaseWithList(notTransientLocatorEnumeration);
		}

		bool IPersistenceService.SupportsSync
		{
			get { return this.PersistenceHandler.SupportsSync; }
		}

        /// <summary>
        /// Retrieves changes, then gives every change that is not a direct conflict the action
        /// Reread (fetchValues true) or Discard (false). Direct conflicts keep whatever action they
        /// already had before ApplyAll runs.
        /// </summary>
        void IPersistenceService.Refresh(bool fetchValues)
		{
			RetrieveChanges();											// Retrieve changes
			IChange[] changes = ChangeHandler.GetChanges();				// Get the changes
			for (int i = 0; i < changes.Length; ++i)					// Set desired action
			{
				IChange change = changes[i];
				if (!change.IsDirectConflict)
				{
					if (fetchValues) 
						change.Action = ChangeActionKind.Reread;
					else change.Action = ChangeActionKind.Discard;
				}
			}
			ChangeHandler.ApplyAll();									// Apply changes to cached data
            
        }

		/// <summary>
		/// Overload for callers that do not need the changes the handler reports as ignored; that
		/// collection is dropped.
		/// </summary>
		public void RetrieveChanges()
		{
			DBChangeCollection ignoredChanges;
			PersistenceHandler.RetrieveChanges(out ignoredChanges);
		}

        public void RetrieveChanges(out DBChangeCollection ignoredChanges)
        {
            PersistenceHandler.RetrieveChanges(out ignoredChanges);
        }

        IChange[] IPersistenceService.GetChanges()
		{
			// PRE: Changes must be retrieved first
			return ChangeHandler.GetChanges();
		}

		void IPersistenceService.ApplyAllChanges()
		{
			// PRE: Changes must be retrieved first
			ChangeHandler.ApplyAll();
		}

        /// <summary>
        /// Forwards maxAnswers -1 and offset 0 unchanged to the handler.
        /// </summary>
        IObjectList IPersistenceService.GetAllWithCondition(AbstractCondition condition)
        {
            return GetAllWithCondition(condition, -1, 0);
        }

        /// <summary>
        /// The result list is typed by the class found under condition.ClassId and is set to leave
        /// out deleted objects.
        /// </summary>
        public IObjectList GetAllWithCondition(AbstractCondition condition, int maxAnswers, int offset)
        {
            if (condition == null)
                throw new ArgumentNullException("condition");

            EnsureActive();

            IObjectList list = ObjectRepresentationProvider.LocatorCollectionToIObjectList(
                PersistenceHandler.GetAllWithCondition(condition, maxAnswers, offset),
                TypeSystem.AllClasses[condition.ClassId]);
            list.RemoveDeletedObjects = true;

            return list;
        }

        /// <summary>
        /// Runs the query as a Datablock and builds one element per row. Tuple rows become tuples
        /// holding every member of the row. Any other row becomes a constant made from member 0.
        /// For a collection result type each row is added to a new collection variable. Otherwise
        /// the first row is returned, and an empty result gives null.
        /// </summary>
        public IElement GetValueWithCondition(AbstractCondition condition, int maxAnswers, int offset, IClassifier resultType)
        {
            if (condition == null)
                throw new ArgumentNullException("condition");

            EnsureActive();
            Datablock db = PersistenceHandler.GetValueWithCondition(condition, maxAnswers, offset);

            
            // For a collection result the per-row type is the element type. For example, a
            // Sequence of Integer with three rows yields a collection of three integer constants.
            bool isCollection = (resultType.ClassifierType== ClassifierType.Collection);
            IClassifier subType = (isCollection) ? (resultType as ICollectionType).ElementType : resultType;
			IElementCollection elementCollection = null;
            if (isCollection)
                elementCollection = (VariableFactoryService.CreateVariable(resultType)) as IElementCollection;
			foreach (ObjectContents oc in db)
			{
				if (subType is ITupleType)
				{
					ITupleType tupleType = subType as ITupleType;
                    object[] tupleElements = new object[oc.MemberCount];
					for (int i = 0; i < oc.MemberCount; ++i)
					{
						tupleElements[i] = oc.GetMember(i);
					}
					TupleImpl result = new TupleImpl(this, tupleType, tupleElements, false, true);

					if (isCollection)
						elementCollection.Add(result);
					else
						return result;
				}
				else
				{
					IElement result = VariableFactoryService.CreateConstant(oc.GetMember(0));
					if (isCollection)
						elementCollection.Add(result);
					else
						return result;
				}
			} // foreach
			if (isCollection)
				return elementCollection;
			else
				return null;

          
        }

        /// <summary>
        /// The locators are copied into a List so the enclosure handler can extend them. Objects it
        /// brings in are then appended to the caller's list, and the Contains check stops entries
        /// already present from being added twice.
        /// </summary>
        void IPersistenceService.EnsureEnclosure(IObjectList list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            EnsureActive();

            List<Locator> locators = new List<Locator>(ObjectRepresentationProvider.IObjectListToLocatorList(list));
            EnclosureHandler.EnsureEnclosure(this.Cache, locators, false);

            foreach (Locator locator in locators)
            {
                IObjectInstance obj = ObjectRepresentationProvider.IObjectForLocator(locator);
                if (!list.Contains(obj))
                    list.Add(obj);
            }
        }

        /// <summary>
        /// Objects are unloaded one at a time, so an exception on one leaves the earlier ones
        /// already unloaded.
        /// </summary>
        void IPersistenceService.Unload<T>(IEnumerable<T> objects)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            foreach (IEcoObject obj in objects)
                Unload(obj);
        }

        /// <summary>
        /// Marks every persistent, non-derived member Invalid, so the object stays in the cache but
        /// its values count as not loaded. An object with no locator is left alone. A dirty object,
        /// or one whose class is not persistent, raises InvalidOperationException before any member
        /// is touched.
        /// </summary>
        private void Unload(IEcoObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            EnsureActive();

            Locator locator = ObjectRepresentationProvider.LocatorForIObject(obj.AsIObject().ObjectInstance);
            if (locator != null)
            {
                IClass umlClass = this.Cache.GetUmlClass(locator);

                if (this.Cache.IsDirty(locator) || !umlClass.Persistent)
                    throw new InvalidOperationException(HandlesStringRes.sObjectIsDirtyOrTransient);

                IEnumerator members = this.Cache.GetUmlClass(locator).AllStructuralFeatures.GetEnumerator();
                while (members.MoveNext())
                {
                    IStructuralFeature member = (IStructuralFeature)members.Current;
                    if (member.Persistent && !member.IsDerived)
                        this.Cache.SetMemberPersistenceState(locator, member, PersistenceState.Invalid);
                }
            }
        }

        /// <summary>
        /// Same per-object pattern as Unload: the first failure stops the loop with earlier objects
        /// already discarded.
        /// </summary>
        void IPersistenceService.DiscardChanges<T>(IEnumerable<T> objects)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            foreach (IEcoObject obj in objects)
                DiscardChanges(obj);
        }

        /// <summary>
        /// New objects are marked nonexistent and destroyed last. Deleted objects are marked
        /// existent again. Then modified persistent members, and all those of a restored object
        /// (whose delete emptied ends it left unmodified), are made Invalid, to be fetched again.
        /// </summary>
        private void DiscardChanges(IEcoObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            EnsureActive();

            Locator locator = ObjectRepresentationProvider.LocatorForIObject(obj.AsIObject().ObjectInstance);

            // Delete newly created objects
            bool destroy = false, restored = false;
            if (StateService.IsNew(obj))
            {
                Cache.SetExistenceState(locator, ExistenceState.Deleted);
                Cache.SetPersistenceState(locator, PersistenceState.Transient);
                destroy = true;
            }
            else if (obj.AsIObject().Deleted) // Restore deleted objects
            {
                Cache.SetExistenceState(locator, ExistenceState.Existing);
                Cache.SetPersistenceState(locator, PersistenceState.Current);
                restored = true;
            }

            if (locator != null)
            {
                // Merge changes in each member of object
                IClass umlClass = this.Cache.GetUmlClass(locator);

                if (!umlClass.Persistent)
                    throw new InvalidOperationException(HandlesStringRes.sObjectIsTransient);

                IEnumerator members = this.Cache.GetUmlClass(locator).AllStructuralFeatures.GetEnumerator();
                while (members.MoveNext())
                {
                    IStructuralFeature member = (IStructuralFeature)members.Current;
                    // For a restored object every persistent, non-derived member is invalidated.
                    // Otherwise only those whose member state is Modified are, and current or
                    // already invalid members are kept.
                    if (member.Persistent && !member.IsDerived &&
                        (restored || this.Cache.GetMemberPersistenceState(locator, member) == PersistenceState.Modified)) // Not too abusive on external changes (MemberUpdate flags will be dealt with)
                        this.Cache.SetMemberPersistenceState(locator, member, PersistenceState.Invalid);
                }
            }

            // Destruction comes after the member loop, so the loop still reads the class and
            // member states of a live cached object.
            if (destroy)
                this.Cache.DestroyObject(locator);
        }

        /// <summary>
        /// An object with no locator counts as not loaded; otherwise the cache's default-fetched
        /// flag is the answer.
        /// </summary>
        public bool IsLoaded(IEcoObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            EnsureActive();

            Locator locator = ObjectRepresentationProvider.LocatorForIObject(
                obj.AsIObject().ObjectInstance);

            if (locator == null)
                return false;

            return this.Cache.IsDefaultFetched(locator);
        }

        /// <summary>
        /// The range is inclusive at both ends, so fromIndex 2 and toIndex 4 fetch three objects.
        /// With toIndex equal to fromIndex - 1 the fetch list is empty. A smaller toIndex makes the
        /// List capacity negative and the constructor throws.
        /// </summary>
        void IPersistenceService.EnsureRange(IObjectList objects, int fromIndex, int toIndex)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            EnsureActive();

            List<Locator> locators = new List<Locator>(toIndex - fromIndex + 1);
            if (objects != null)
            {
                // InternalGet is used for each position, and its locator is passed to Fetch with
                // an empty member-index array.
                for (int i = fromIndex; i <= toIndex; ++i)
                    locators.Add(this.ObjectRepresentationProvider.LocatorForIObject(objects.InternalGet(i)));
            }

            this.PersistenceHandler.Fetch(locators, new int[0], FetchStrategy.FetchObjects);
        }

        /// <summary>
        /// Wraps the single locator in a one-item list so it goes through the same Fetch call as
        /// EnsureRange; no EnsureActive check is made here.
        /// </summary>
        void IPersistenceService.EnsureObject(IObjectInstance obj)
        {
            List<Locator> locators = new List<Locator>(1);
            locators.Add(ObjectRepresentationProvider.LocatorForIObject(obj));
            this.PersistenceHandler.Fetch(locators, new int[0], FetchStrategy.FetchObjects);
        }

        /// <summary>
        /// Empty input returns an empty list typed by the root class. The class is taken from the
        /// first object only, and memberName must name an association end of it. An unknown name or
        /// a non-association member raises InvalidOperationException, with the message naming the
        /// class and the member.
        /// </summary>
        IObjectList IPersistenceService.EnsureRelatedObjects<T>(IEnumerable<T> objects, string memberName)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            EnsureActive();

            IList<Locator> sourceObjectsLocators = ObjectRepresentationProvider.IObjectListToLocatorList(objects);
            if (sourceObjectsLocators.Count == 0)
                return this.ObjectRepresentationProvider.LocatorCollectionToIObjectList(new Locator[0], TypeSystem.PredefinedTypes.RootClassType);
            IClass sourceObjectType = ((IObjectContainer)ObjectRepresentationProvider.IObjectForLocator(sourceObjectsLocators[0])).UmlClass;

            IAssociationEnd member = sourceObjectType.AllStructuralFeatures.GetItemByName(memberName) as IAssociationEnd;
            if (member == null)
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture, "FetchLinksWithObjects: class {0} has no role called {1}",
                                  ((IModelElement)((IObjectContainer)ObjectRepresentationProvider.IObjectForLocator(sourceObjectsLocators[0])).UmlClass).Name, memberName));

            return ((IPersistenceService)this).EnsureRelatedObjects(objects, member);
        }

        /// <summary>
        /// The fetched locators come back as a list typed by the association end's type, read as an
        /// IClass.
        /// </summary>
        IObjectList IPersistenceService.EnsureRelatedObjects<T>(IEnumerable<T> objects, IAssociationEnd assocEnd)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");
            if (assocEnd == null)
                throw new ArgumentNullException("assocEnd");

            EnsureActive();

            IEnumerable<Locator> locators = this.PersistenceHandler.FetchLinksWithObjects(
                this.ObjectRepresentationProvider.IObjectListToLocatorList(objects),
                assocEnd);

            return this.ObjectRepresentationProvider.LocatorCollectionToIObjectList(
                locators, ((IStructuralFeature)assocEnd).Type_ as IClass);
        }

        bool IPersistenceService.IsPersistent
        {
            get
            {
                return PersistenceHandler.IsPersistent;
            }
        }
        
        #endregion

        #region IElementImplContext Implementation

        /// <summary>
        /// Hands out the auto-subscription service's active subscriber to elements created with
        /// this context.
        /// </summary>
        public ISubscriber CurrentAutoSubscriber
        {
            get
            {
                return AutoSubscriptionService.ActiveSubscriber;
            }
        }

        IEcoTypeSystem IElementImplContext.TypeSystem
        {
            get
            {
                return TypeSystem;
            }
        }

        #endregion
    }
}
