/*
 * Keeps one in-memory instance list (an extent) per model class, in step with the object cache,
 * and uses it to answer AllInstances and AllLoadedInstances queries. Activation builds one
 * ExtentClassImpl per class, stored by the class's InternalIndex, and hooks three cache events.
 * Those events add objects to or remove them from the extent of the object's class and each
 * superclass, and fire that extent's added or removed publisher. A query on an invalid extent
 * rebuilds it from the nearest usable superclass extent, from locators already in the cache, or
 * from a persistence fetch merged with dirty objects. Queries need activation first, because
 * m_Extents exists only between activation and deactivation.
 */
using System;
using System.Collections.Generic;
using Eco.Services;
using Eco.Subscription;
using Eco.ObjectRepresentation;
using Eco.Persistence;
using Eco.UmlRt;
using Eco.Cache;
using Eco.ObjectRepresentation.Impl;
using Eco.ObjectImplementation;
using Eco.Interfaces;
using Eco.Framework;

namespace Eco.Services.Impl
{
	public sealed class ExtentServiceImpl : EcoSpacePartWithTypeSystem, IExtentService, IElementImplContext
	{

		#region ExtentListImpl

		/// <summary>
		/// Instance list that callers see as read-only; its contents change only through the
		/// internal add, remove, clear and MakeLike calls made by the extent service.
		/// </summary>
		private sealed class ExtentListImpl : ObjectCollectionImpl
		{

			/// <summary>
			/// constructor
			/// </summary>
			public ExtentListImpl(IElementImplContext elementImplContext, ICollectionType umlCollectionType, object initialValue): 
				base (elementImplContext, umlCollectionType, initialValue)
			{
				if (elementImplContext == null) throw new ArgumentNullException("elementImplContext");
			}

			public override bool ReadOnly
			{
				get
				{
					return true;
				}
			}

			public override bool SupportsAddNew
			{
				get
				{
					// New items may be added only for a concrete class, because an abstract class
					// cannot have direct instances.
					return !UmlClass.IsAbstract;
				}
			}

			public override bool SupportsRemoveAt
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Removing an entry deletes the object itself, and the index is used only to find it;
			/// this method does not take the entry out of the list, and sendValueChanged is not
			/// used.
			/// </summary>
			public override void InternalRemoveAt(int index, bool sendValueChanged)
			{
				((IObject)this[index]).Delete();
			}

			public override bool Mutable
			{
				get
				{
					return true;
				}
			}

			public override bool RemoveDeletedObjects
			{
				get
				{
					return true;
				}
				set
				{
					// The extent always drops deleted objects, so this setting cannot be changed.
					throw new InvalidOperationException();
				}
			}

			public void InternalAdd(IObjectInstance obj)
			{
				InternalAdd(obj, true);
			}

			public void InternalRemove(IObjectInstance obj)
			{
				InternalRemove(obj, true);
			}

			public void InternalClear()
			{
				InternalClear(true);
			}

			/// <summary>
			/// Makes this list hold exactly the members of objects that are of this class or a
			/// subclass. Removals are collected first so the list is not changed while it is being
			/// indexed. Per-item notifications are suppressed, and one OnValueChanged is raised at
			/// the end only if something changed. Example: the list is [a, b] and objects is [b,
			/// c], where c is a subclass instance; a is removed and c is added, giving [b, c] and
			/// one notification.
			/// </summary>
			public void MakeLike(IObjectList objects)
			{
				if (objects == null) throw new ArgumentNullException("objects");

				IObjectList me = this;

				List<IObjectInstance> removalList = new List<IObjectInstance>();

				bool modified = false;

				// Remove extent objects not now in the list
				int i = this.Count;
				// Walks the indexes from Count-1 down to 0.
				while (i-- > 0)
					if (!objects.Contains(me[i]))
						removalList.Add(me[i]);

				foreach (IObjectInstance o in removalList)
				{
					InternalRemove(o, false);
					modified = true;
				}

				// Add objects from list not in the extent (in the right subclass)
				for (i = 0; i < objects.Count; i++)
				{
					IObjectInstance o = objects.InternalGet(i);

					// A superclass extent passed in can hold instances of sibling classes; IsA
					// filters these out, and the Contains check keeps the set free of duplicates.
					if (o.UmlClass.IsA(UmlClass) && !me.Contains(o))
					{
						InternalAdd(o, false);
						modified = true;
					}
				}

				if (modified)
					OnValueChanged();
			}

			public void Changed()
			{
				OnValueChanged();
			}
		}
		#endregion

		#region ExtentClassImpl

		/// <summary>
		/// Holds the per-class extent state: the instance list, its validity and the publishers for
		/// added and removed objects.
		/// </summary>
		private sealed class ExtentClassImpl
		{

			public IClass Class
			{
				get
				{
					return m_Class;
				}
			}

			public ExtentClassImpl(IElementImplContext elementImplContext, IClass class_)
			{
				m_Class = class_;
				m_List = new ExtentListImpl(elementImplContext, class_.CollectionType.CollectionKinds.OrderedSetType, null);
			}

			/// <summary>
			/// A new extent starts Invalid, so the first query fills it.
			/// </summary>
			private ExtentState m_State = ExtentState.Invalid;

			public ExtentState State
			{
				get
				{
					return m_State;
				}
			}

			private readonly ExtentListImpl m_List;
			private readonly IClass m_Class;

			/// <summary>
			/// all=true marks the extent as complete (All); otherwise it holds only what the cache
			/// knows (Loaded).
			/// </summary>
			public void MakeLikeObjectList(IObjectList objectList, bool all)
			{
				m_List.MakeLike(objectList);
				m_State = all ? ExtentState.All : ExtentState.Loaded;
			}

			internal ExtentListImpl InternalList
			{
				get
				{
					return m_List;
				}
			}

			public IObjectList ExtentList
			{
				get
				{
					return m_List;
				}
			}

			private readonly Publisher m_ObjectAddedPublisher = new Publisher();
			private readonly Publisher m_ObjectRemovedPublisher = new Publisher();

			public Publisher ObjectAddedPublisher
			{
				get
				{
					return m_ObjectAddedPublisher;
				}
			}

			public Publisher ObjectRemovedPublisher
			{
				get
				{
					return m_ObjectRemovedPublisher;
				}
			}

			/// <summary>
			/// Unlike MarkInvalid, this also empties the list; either way the next query rebuilds
			/// it.
			/// </summary>
			public void Unload()
			{
				m_List.InternalClear();
				MarkInvalid();
			}

			public void MarkInvalid()
			{
				m_State = ExtentState.Invalid;
			}

			/// <summary>
			/// The list is updated only while the extent is valid, because an invalid extent is
			/// rebuilt in full on its next query anyway. Subscribers are notified in every state.
			/// </summary>
			public void ObjectAffected(IObjectInstance obj, bool exists)
			{
				if (exists)
				{
					if (State != ExtentState.Invalid)
						m_List.InternalAdd(obj);

					m_ObjectAddedPublisher.Send(this, new ElementChangedEventArgs(obj));
					}
				else
				{
					if (State != ExtentState.Invalid)
						m_List.InternalRemove(obj);

					m_ObjectRemovedPublisher.Send(this, new ElementChangedEventArgs(obj));
				}
			}

		}

		/// <summary>
		/// Invalid means the list must be rebuilt before use. Loaded means it reflects only
		/// instances known to the cache or to a Loaded superclass extent. All means it also
		/// includes instances fetched from persistent storage.
		/// </summary>
		private enum ExtentState
		{
			Invalid = 0,
			Loaded,
			All,
		}
		#endregion

		public ExtentServiceImpl(IEcoTypeSystem typeSystem): base(typeSystem)
		{
		}

		#region Properties

		private Eco.ObjectRepresentation.IEcoServiceProvider m_ServiceProvider;

		public Eco.ObjectRepresentation.IEcoServiceProvider ServiceProvider
		{
			get { return m_ServiceProvider; }
			set { m_ServiceProvider = value; }
		}

		/// <summary>
		/// Indexed by IClass.InternalIndex; it is null before activation and after deactivation.
		/// </summary>
		private ExtentClassImpl[] m_Extents;

		private IObjectFactoryService m_ObjectFactory;
		/// <summary>
		/// The ObjectFactory property specifies what instance of a IObjectFactoryService implementation that should be used by the ExtentService to create new object instances.
		/// </summary>
		public IObjectFactoryService ObjectFactory
		{
			get
			{
				return m_ObjectFactory;
			}
			set
			{
				m_ObjectFactory = value;
			}
		}

		private IVariableFactoryService m_VariableFactory;
		/// <summary>
		/// The VariableFactory property specifies what instance of a IVariableFactoryService implementation that should be used by the ExtentService.
		/// </summary>
		public IVariableFactoryService VariableFactory
		{
			get
			{
				return m_VariableFactory;
			}
			set
			{
				m_VariableFactory = value;
			}
		}

		private IAutoSubscriptionService m_AutoSubscriptionService;
		public IAutoSubscriptionService AutoSubscriptionService
		{
			get
			{
				return m_AutoSubscriptionService;
			}
			set
			{
				m_AutoSubscriptionService = value;
			}
		}

		private IPersistenceHandler m_PersistenceHandler;
		public IPersistenceHandler PersistenceHandler
		{
			get
			{
				return m_PersistenceHandler;
			}
			set
			{
				m_PersistenceHandler = value;
			}
		}

		private IVersionService m_VersionService;
		public IVersionService VersionService
		{
			get
			{
				return m_VersionService;
			}
			set
			{
				m_VersionService = value;
			}
		}

		private ICache m_Cache;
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

		private IDirtyListService m_DirtyListService;
		public IDirtyListService DirtyListService
		{
			get
			{
				return m_DirtyListService;
			}
			set
			{
				m_DirtyListService = value;
			}
		}

		private IObjectRepresentationProvider m_ObjectRepresentationProvider;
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

		#endregion

		/// <summary>
		/// Each required service is checked before the extents are built and before the cache
		/// events are hooked.
		/// </summary>
		protected override void DoActivate()
		{
			EnsurePropertySet(ObjectFactory, "ObjectFactory");
			EnsurePropertySet(PersistenceHandler, "PersistenceHandler");
			EnsurePropertySet(Cache, "Cache");
			EnsurePropertySet(DirtyListService, "DirtyListService");
			EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
			EnsurePropertySet(VersionService, "VersionService");
			EnsurePropertySet(AutoSubscriptionService, "AutoSubscriptionService");

			// Slot i is filled from AllClasses[i], and every lookup uses c.InternalIndex, so the
			// code relies on those two positions matching.
			m_Extents = new ExtentClassImpl[TypeSystem.AllClasses.Count];
			int i = TypeSystem.AllClasses.Count;
			while (i-- > 0)
				m_Extents[i] = new ExtentClassImpl(this, TypeSystem.AllClasses[i]);

			Cache.ExistenceChanged += ExistenceChanged;
			Cache.LocatorAdded += LocatorAdded;
			Cache.ExtentInvalidated += ExtentInvalidated;
		}

		/// <summary>
		/// Keeps the list contents but marks them stale, then raises a change so that anyone bound
		/// to the list re-reads it, which triggers a rebuild.
		/// </summary>
		private void ExtentInvalidated(IClass c)
		{
			ExtentClassImpl eci = m_Extents[c.InternalIndex];
			eci.MarkInvalid();
			eci.InternalList.Changed();
		}

		/// <summary>
		/// Unhooks the events before dropping the array, so that a cache event cannot reach a null
		/// m_Extents.
		/// </summary>
		protected override void DoDeactivate()
		{
			Cache.ExistenceChanged -= ExistenceChanged;
			Cache.LocatorAdded -= LocatorAdded;
			Cache.ExtentInvalidated -= ExtentInvalidated;
			m_Extents = null;
		}

		/// <summary>
		/// Rebuilds the extent when it is Invalid, or when all instances are wanted and it is only
		/// Loaded. The sources are tried in this order: a usable superclass extent; cached locators
		/// marked All when nothing is persistent (the handler is not persistent or the class is
		/// transient); a store fetch when all instances are wanted and the cache's extent is not
		/// current; otherwise cached locators marked Loaded. Example: AllInstances(Dog) with Dog
		/// Invalid and its superclass Animal All copies Animal's Dog instances, marks Dog All, and
		/// does not query the store.
		/// </summary>
		private IObjectList EnsuredExtentForClass(IClass c, bool all)
		{
			if (c == null) throw new ArgumentNullException("c");
			ExtentClassImpl ec = m_Extents[c.InternalIndex];

			if (ec.State == ExtentState.Invalid || (all && ec.State != ExtentState.All))
			{
				// The superclass extent's state carries over, so copying from a Loaded superclass
				// yields a Loaded extent.
				ExtentClassImpl closest = ClosestUseableExtent(c, all);
				if (closest != null)
					ec.MakeLikeObjectList(closest.ExtentList, closest.State == ExtentState.All);
				else
					if (!PersistenceHandler.IsPersistent || !c.Persistent)
						ec.MakeLikeObjectList(ObjectRepresentationProvider.LocatorCollectionToIObjectList(LocatorListForClassFromCache(c), c), true);
					else
						if (all && !Cache.GetExtentIsCurrent(c))
						{
							ec.MakeLikeObjectList(FetchAdjustedClassList(c), true);
							// While the cache reports this extent as current, a later rebuild
							// takes the cached-locator branch instead of querying the store again.
							Cache.SetExtentCurrent(c);
						}
						else
							ec.MakeLikeObjectList(ObjectRepresentationProvider.LocatorCollectionToIObjectList(LocatorListForClassFromCache(c), c), false);
			}

			return ec.ExtentList;
		}

		/// <summary>
		/// Scans every locator in the cache and keeps those that exist and whose class is fillClass
		/// or a subclass, so its cost grows with the cache size.
		/// </summary>
		private ICollection<Locator> LocatorListForClassFromCache(IClass fillClass)
		{
			List<Locator> locators = new List<Locator>();

			Locator[] allExistingLocators = Cache.GetAllLocators();
			for (int i = 0; i < allExistingLocators.Length; i++)
			{
				Locator loc = allExistingLocators[i];
				if (Cache.GetExistenceState(loc) == ExistenceState.Existing
					&& Cache.GetUmlClass(loc).IsA(fillClass))
					locators.Add(loc);
			}

			return locators;
		}

		/// <summary>
		/// Store results miss objects that exist only as unsaved changes, so existing dirty objects
		/// of the class that the fetch did not return are appended.
		/// </summary>
		private IObjectList FetchAdjustedClassList(IClass fillClass)
		{
			AbstractCondition condition = new AllInstancesCondition(fillClass.InternalIndex, int.MaxValue);

			IObjectList extentList = ObjectRepresentationProvider.LocatorCollectionToIObjectList(PersistenceHandler.GetAllWithCondition(condition, -1, 0), fillClass);

			foreach (IObjectInstance obj in DirtyListService.AllDirtyObjects())
			{
				if (obj.UmlClass.IsA(fillClass)
					&& Cache.GetExistenceState(ObjectRepresentationProvider.LocatorForIObject(obj)) == ExistenceState.Existing
					&& !extentList.Contains(obj))
					extentList.Add(obj);
			}

			return extentList;
		}

		/// <summary>
		/// Walks up from the direct superclass, not from c itself, and returns the first extent
		/// that is All, or that is Loaded when all=false; it returns null at the root. Example: if
		/// all instances are needed, the parent is Loaded and the grandparent is All, the
		/// grandparent's extent is returned.
		/// </summary>
		private ExtentClassImpl ClosestUseableExtent(IClass c, bool all)
		{
			if (c == null) throw new ArgumentNullException("c");

			while (c.SuperClass != null)
			{
				c = c.SuperClass;
				ExtentClassImpl ec = m_Extents[c.InternalIndex];

				if (ec.State == ExtentState.All || (!all && ec.State == ExtentState.Loaded))
					return ec;
			}

			return null;
		}

		#region IExtentService Members

		IObjectList IExtentService.AllInstances(IClass c)
		{
			EnsureActive();

			// all=true forces a complete extent, which may require a store fetch.
			return EnsuredExtentForClass(c, true);
		}

		IObjectList IExtentService.AllInstances(Type t)
		{
			EnsureActive();

			// A classifier that is not a class gives null here, which EnsuredExtentForClass
			// rejects with ArgumentNullException.
			IClass cls = TypeSystem.GetClassifierByType(t) as IClass;
			return ((IExtentService)this).AllInstances(cls);
		}

		IObjectList IExtentService.AllInstances(string className)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByName(className) as IClass;
			return ((IExtentService)this).AllInstances(cls);
		}

		IEcoList<T> IExtentService.AllInstances<T>()
		{
			IObjectList ol = ((IExtentService)this).AllInstances(typeof(T));
			return ol.GetAsEcoList<T>();
		}

		IObjectList IExtentService.AllLoadedInstances(IClass c)
		{
			EnsureActive();

			// all=false accepts a Loaded or All extent and never fetches from the store.
			return EnsuredExtentForClass(c, false);
		}

		IObjectList IExtentService.AllLoadedInstances(Type t)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByType(t) as IClass;
			return ((IExtentService)this).AllLoadedInstances(cls);
		}

		IObjectList IExtentService.AllLoadedInstances(string className)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByName(className) as IClass;
			return ((IExtentService)this).AllLoadedInstances(cls);
		}

		IEcoList<T> IExtentService.AllLoadedInstances<T>()
		{
			IObjectList ol = ((IExtentService)this).AllLoadedInstances(typeof(T));
			return ol.GetAsEcoList<T>();
		}

		void IExtentService.SubscribeToObjectAdded(ISubscriber subscriber, IClass c)
		{
			if (c == null) throw new ArgumentNullException("c");

			EnsureActive();

			// Because LocatorAffected notifies the object's class and every superclass,
			// subscribers to a class also hear about subclass instances.
			m_Extents[c.InternalIndex].ObjectAddedPublisher.AddSubscription(subscriber);
		}

		void IExtentService.SubscribeToObjectAdded(ISubscriber subscriber, Type t)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByType(t) as IClass;
			((IExtentService)this).SubscribeToObjectAdded(subscriber, cls);
		}

		void IExtentService.SubscribeToObjectAdded(ISubscriber subscriber, string className)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByName(className) as IClass;
			((IExtentService)this).SubscribeToObjectAdded(subscriber, cls);
		}

		void IExtentService.SubscribeToObjectRemoved(ISubscriber subscriber, IClass c)
		{
			if (c == null) throw new ArgumentNullException("c");

			EnsureActive();

			m_Extents[c.InternalIndex].ObjectRemovedPublisher.AddSubscription(subscriber);
		}

		void IExtentService.SubscribeToObjectRemoved(ISubscriber subscriber, Type t)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByType(t) as IClass;
			((IExtentService)this).SubscribeToObjectRemoved(subscriber, cls);
		}

		void IExtentService.SubscribeToObjectRemoved(ISubscriber subscriber, string className)
		{
			EnsureActive();

			IClass cls = TypeSystem.GetClassifierByName(className) as IClass;
			((IExtentService)this).SubscribeToObjectRemoved(subscriber, cls);
		}

		void IExtentService.Unload(IClass c)
		{
			EnsureActive();

			// When unloading a class, all superclasses must also be unloaded
			for (; c != null; c = c.SuperClass)
			{
				// The cache's extent is invalidated as well, so the next all-instances query for
				// this class goes back to the store.
				Cache.InvalidateExtent(c);
				m_Extents[c.InternalIndex].Unload();
			}
		}

		#endregion

		/// <summary>
		/// Notifies only when the locator is not NotCreated, its persistence state is not Invalid,
		/// and it is not both Existing and Current.
		/// </summary>
		private void LocatorAdded(object sender, LocatorEventArgs args)
		{
			if (args == null) throw new ArgumentNullException("args");
			Locator locator = args.Locator;
			if (locator == null) throw new ArgumentException(InterfacesStringRes.sNoLocator, "args");
			if(
				Cache.GetExistenceState(locator) != ExistenceState.NotCreated 
				&& (Cache.GetExistenceState(locator) != ExistenceState.Existing 
					|| Cache.GetPersistenceState(locator) != PersistenceState.Current)
				&& Cache.GetPersistenceState(locator) != PersistenceState.Invalid
			  )
				LocatorAffected(locator);
		}

		private void ExistenceChanged(object sender, LocatorEventArgs args)
		{
			if (args == null) throw new ArgumentNullException("args");

			Locator locator = args.Locator;
			if (locator == null) throw new ArgumentException(InterfacesStringRes.sNoLocator, "args");

			LocatorAffected(locator);
		}

		private void LocatorAffected(Locator locator)
		{
			bool exists = Cache.GetExistenceState(locator) == ExistenceState.Existing;
			IObjectInstance obj = ObjectRepresentationProvider.IObjectForLocator(locator);

			// Objects that are not at the current version never enter or leave an extent and raise
			// no notification.
			if (VersionService.ElementVersion(obj) != VersionService.CurrentVersion)
				return;

			// Send notifications to every extent that the object belongs to.
			// This does the right thing since inconsitent extents (meaning extents that object exists in
			// in the list, but ar not in fact part of the extent, are never notified
			for (IClass c = obj.UmlClass; c != null; c = c.SuperClass)
				m_Extents[c.InternalIndex].ObjectAffected(obj, exists);
		}

		#region IElementImplContext Members

		/// <summary>
		/// Lists created with this service as their context read the active subscriber from the
		/// auto-subscription service.
		/// </summary>
		public ISubscriber CurrentAutoSubscriber
		{
			get { return m_AutoSubscriptionService.ActiveSubscriber; }
		}

		IObjectFactoryService IElementImplContext.ObjectFactoryService
		{
			get { return m_ObjectFactory; }
		}

		IVariableFactoryService IElementImplContext.VariableFactoryService
		{
			get { return m_VariableFactory; }
		}

		IEcoTypeSystem IElementImplContext.TypeSystem
		{
			get { return TypeSystem; }
		}

		#endregion
	}

}
