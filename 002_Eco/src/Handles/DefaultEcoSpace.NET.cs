/*
 * Builds a fixed set of framework components (cache, undo, persistence handler, fetch handler,
 * extent, state, version, dirty list, external id, variable factory, OCL and cache content
 * services) in its constructor. Initialize then wires them to one another, registers them by
 * interface with an EcoServiceProvider and lists them as mandatory parts. Setting Active to true
 * runs Setup, which takes a persistence mapper when PersistenceMapper is set and may build
 * optimistic-locking helpers, and then activates all parts. Setting it to false deactivates the
 * parts and hands the mapper back. Serialize writes a header, a version and the model checksum
 * before the component streams; Deserialize checks the same three values, reads the components in
 * a fixed order and marks the space active. All instances share one lazily built static type
 * system service unless GetTypeSystemProvider is overridden.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Eco.Framework;
using Eco.Persistence;
using Eco.Services;
using Eco.Services.Impl;
using Eco.Subscription;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.DesignTimeAttributes;
using Eco.ObjectImplementation;
using Eco.Framework.Impl;
using Eco.Framework.Impl.Frontside;
using Eco.Framework.DefaultImpl;
using Eco.FrameworkImpl.OptimisticLocking;
using Eco.FrameworkImpl.LockRegions;
using Eco.Globalization;
using Eco.Ocl.Support;

namespace Eco.Handles {
    /// <summary>
    /// Default EcoSpace implementation. The designer and help attributes name a design-time
    /// assembly by its strong name, and ToolboxItem(false) keeps this class itself off the toolbox.
    /// </summary>
    [ComponentHelpAttribute(@"Eco.Handles.Design.EcoSpaceInspector", @"Eco.Handles.Design, Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c")]
    [Designer("Eco.Handles.Design.EcoSpaceDesigner, Eco.Handles.Design, Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c", typeof(IRootDesigner))]
    [ToolboxItem(false)]
    [ComVisible(true), Guid("1CF6799C-6E7F-464B-8F46-60F2F76C1DE8")]
    public class DefaultEcoSpace : EcoSpace {

        /// <summary>
        /// Written right after the header by Serialize. Deserialize rejects any stream whose stored
        /// value differs, so changing this makes every stream serialized earlier unreadable.
        /// </summary>
        private const int serializationVersion = 1;
        /// <summary>
        /// Written with BinaryWriter.Write(string), which length-prefixes it. Deserialize reads it
        /// back with ReadString and requires an exact match.
        /// </summary>
        private const string serializationHeader = @"Serialized EcoSpace";
        /// <summary>
        /// Initialize fills this list. The Active setter activates it before OptionalParts and
        /// deactivates it in the same order.
        /// </summary>
        private readonly EcoSpacePartList m_MandatoryParts = new EcoSpacePartList();
        /// <summary>
        /// This class adds nothing here; it is open to subclasses through OptionalParts.
        /// </summary>
        private readonly EcoSpacePartList m_OptionalParts = new EcoSpacePartList();
        /// <summary>
        /// With the default false, turning Active off throws while the dirty list service reports
        /// dirty objects.
        /// </summary>
        private bool m_AllowDeactivateDirty = false;
        /// <summary>
        /// Mapper taken from PersistenceMapper in Setup. It is non-null only from Setup until
        /// deactivation, which returns it to PersistenceMapper and clears it.
        /// </summary>
        private IPersistenceMapper m_IPersistenceMapper;
        /// <summary>
        /// Notified after every real change of Active and after Deserialize. Subscribers join
        /// through SubscribeToActive.
        /// </summary>
        private Subscription.Publisher m_ActiveChangedPublisher = new Subscription.Publisher();
        /// <summary>
        /// Hub that Initialize hands the undo service, undoable cache, persistence handler, type
        /// system and factories to. It is registered under two interfaces and is a mandatory part.
        /// </summary>
        private readonly DefaultFrontsidePolicy m_frontsidePolicy = new DefaultFrontsidePolicy();
        /// <summary>
        /// Given to the cache in Initialize; its LocatorOwner comes from the frontside policy.
        /// </summary>
        private readonly LocatorFactory m_locatorFactory = new LocatorFactory();

        /// <summary>
        /// List of EcoSpaceParts that are mandatory. They are activated on
        /// EcoSpace activation.
        /// </summary>
        protected EcoSpacePartList MandatoryParts {
            get { return m_MandatoryParts; }
        }

        protected EcoSpacePartList OptionalParts {
            get { return m_OptionalParts; }
        }

        /// <summary>
        /// Holds every service registration. All GetEcoService and RegisterEcoService overloads
        /// here forward to it.
        /// </summary>
        private readonly EcoServiceProvider m_ecoServiceProvider = new EcoServiceProvider();

        /// <summary>
        /// These protected accessors let subclasses reach the concrete components directly, without
        /// going through interface lookup.
        /// </summary>
        protected CacheImpl DefaultCacheImpl {
            get { return m_CacheImpl; }
        }

        protected UndoImpl DefaultUndoImpl {
            get { return m_UndoImpl; }
        }

        protected PersistenceHandlerImpl DefaultPersistenceHandlerImpl {
            get { return m_PersistenceHandlerImpl; }
        }

        protected FetchedBlockHandler DefaultFetchHandlerImpl {
            get { return m_FetchHandlerImpl; }
        }

        /// <summary>
        /// Null unless Setup ran with a mapper and OptimisticLocking on. Deactivation sets it back
        /// to null.
        /// </summary>
        protected OptimisticLockHandler DefaultOptimisticLockHandlerImpl {
            get { return m_OptimisticLockHandlerImpl; }
        }

        protected TBoldRegionFactory DefaultRegionFactoryImpl {
            get { return m_RegionFactoryImpl; }
        }

        protected DefaultFrontsidePolicy FrontsidePolicy {
            get { return m_frontsidePolicy; }
        }

        protected LocatorFactory LocatorFactory {
            get { return m_locatorFactory; }
        }

        protected EcoServiceProvider EcoServiceProvider {
            get { return m_ecoServiceProvider; }
        }

        protected ChangeHandlerImpl ChangeHandler {
            get { return m_ChangeHandler; }
        }

        protected OclServicesImpl OclServicesImpl {
            get { return m_oclServicesImpl; }
        }

        protected ExtentServiceImpl DefaultExtentService {
            get { return m_ExtentService; }
        }

        protected PersistenceServiceImpl DefaultPersistenceService {
            get { return m_PersistenceService; }
        }

        protected ExternalIdServiceBase DefaultExternalIdService {
            get { return m_ExternalIdService; }
        }

        protected StateServiceImpl DefaultStateService {
            get { return m_StateService; }
        }

        protected VersionServiceImpl DefaultVersionService {
            get { return m_VersionService; }
        }

        protected DirtyListServiceImpl DefaultDirtyListService {
            get { return m_DirtyListService; }
        }

        protected VariableFactoryServiceImpl DefaultVariableFactoryService {
            get { return m_VariableFactoryService; }
        }

        protected CacheContentServiceImpl DefaultCacheContentService {
            get { return m_CacheContentService; }
        }

        protected AutoSubscriptionServiceImpl DefaultAutoSubscriptionServiceImpl {
            get { return m_AutoSubscriptionService; }
        }

        /// <summary>
        /// Readonly components are assigned in the constructors before Initialize runs, because
        /// Initialize wires them together.
        /// </summary>
        private readonly CacheImpl m_CacheImpl;
        private readonly UndoImpl m_UndoImpl;
        private readonly PersistenceHandlerImpl m_PersistenceHandlerImpl;
        private readonly FetchedBlockHandler m_FetchHandlerImpl;
        /// <summary>
        /// Not readonly because Setup creates these two and deactivation clears them.
        /// </summary>
        private OptimisticLockHandler m_OptimisticLockHandlerImpl;
        private TBoldRegionFactory m_RegionFactoryImpl;
        /// <summary>
        /// Assigned in Initialize, an ordinary method, so C# does not allow them to be readonly.
        /// </summary>
        private ChangeHandlerImpl m_ChangeHandler;
        private OclServicesImpl m_oclServicesImpl;
        private readonly ExtentServiceImpl m_ExtentService;
        private readonly PersistenceServiceImpl m_PersistenceService;
        private readonly ExternalIdServiceBase m_ExternalIdService;
        private readonly StateServiceImpl m_StateService = new StateServiceImpl();
        private readonly VersionServiceImpl m_VersionService = new VersionServiceImpl();
        private readonly DirtyListServiceImpl m_DirtyListService = new DirtyListServiceImpl();
        private readonly VariableFactoryServiceImpl m_VariableFactoryService;
        private readonly CacheContentServiceImpl m_CacheContentService;
        private readonly AutoSubscriptionServiceImpl m_AutoSubscriptionService = new AutoSubscriptionServiceImpl();
        /// <summary>
        /// Shared by every instance in the process. It is built from typeof(DefaultEcoSpace), not
        /// from the runtime subclass type.
        /// </summary>
        private static ITypeSystemService typeSystemProvider;

        /// <summary>
        /// Get type system service for database layer and backend reasons.
        /// DO NOT USE FOR APPLICATION SERVICE LOOKUP!
        /// </summary>
        public static ITypeSystemService GetTypeSystemService() {
            // Double-checked creation. The outer test skips the lock once the value exists, and
            // the inner test stops two threads that both saw null from each building a service.
            // The lock is taken on the Type object.
            if (typeSystemProvider == null) {
                lock (typeof(DefaultEcoSpace)) {
                    if (typeSystemProvider == null)
                        typeSystemProvider = MakeTypeService(typeof(DefaultEcoSpace));
                }
            }
            return typeSystemProvider;
        }

        /// <summary>
        /// Single point through which constructors, TypeSystem, Setup and Initialize get the type
        /// system. The parameterless constructor calls it, so an override runs before the subclass
        /// constructor body.
        /// </summary>
        protected virtual ITypeSystemService GetTypeSystemProvider() {
            return GetTypeSystemService();
        }

        /// <summary>
        /// Builds a new TypeSystemServiceImpl on every call with no caching; the caching for the
        /// default type lives in GetTypeSystemService.
        /// </summary>
        public static ITypeSystemService MakeTypeService(Type ecoSpaceType) {
            TypeSystemServiceImpl typeSystemService = new TypeSystemServiceImpl(ecoSpaceType);

            return typeSystemService.TypeSystemService;
        }

        /// <summary>
        /// The first parameter is ignored; the call simply forwards the type.
        /// </summary>
        protected static ITypeSystemService MakeTypeService(object dummy,
                                                            Type ecoSpaceType) {
            return MakeTypeService(ecoSpaceType);
        }

        [Obsolete]
        public override object GetEcoService(Type serviceType) {
            return m_ecoServiceProvider.GetEcoService(serviceType);
        }

        public override T GetEcoService<T>() {
            return m_ecoServiceProvider.GetEcoService<T>();
        }

        public override T GetEcoService<T>(object key) {
            return m_ecoServiceProvider.GetEcoService<T>(key);
        }

        /// <summary>
        /// True exactly when a PersistenceMapper is assigned.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Persistent {
            get {
                return PersistenceMapper != null;
            }
        }

        /// <summary>
        /// Changed only at the end of the Active setter and by Deserialize.
        /// </summary>
        private bool m_Active;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override bool Active {
            get {
                return m_Active;
            }
            set {
                // Assigning the current value does nothing and sends no event.
                if (value == Active)
                    return;
                if (value) {
                    // Activation is refused for a type system that cannot run, using the type
                    // system's own explanation as the message.
                    if (!TypeSystem.IsRunnable)
                        throw new InvalidOperationException(TypeSystem.NonRunnableReason);
                    // The cache learns whether the space is persistent before Setup runs. The
                    // PersistenceMapper setter also keeps this in step.
                    m_CacheImpl.Persistent = Persistent;

                    // Setup must precede part activation, so the change handler and persistence
                    // handler already hold the mapper and the lock helpers exist.
                    Setup();

                    if (Persistent) {
                        // The lock handler and region factory that Setup just built are activated
                        // only when there is a mapper and OptimisticLocking is on.
                        if (OptimisticLocking) {
                            m_OptimisticLockHandlerImpl.Activate();
                            m_RegionFactoryImpl.Activate();
                        }
                    }
                    // Activation order is mandatory parts, then optional parts, then the parts the
                    // service provider knows.
                    m_MandatoryParts.Activate();
                    m_OptionalParts.Activate();
                    EcoServiceProvider.ActivateEcoSpaceParts();
                } else {
                    // The service is looked up through the provider, so a replacement registered
                    // under IDirtyListService is the one consulted. If nothing is registered, the
                    // dirty check is skipped.
                    IDirtyListService dlService = this.GetEcoService<IDirtyListService>();
                    // With AllowDeactivateDirty false and one modified object, this throws before
                    // anything is deactivated, so Active stays true.
                    if (!AllowDeactivateDirty && dlService != null && dlService.HasDirtyObjects())
                        throw new InvalidOperationException(HandlesStringRes.sDeactivatingWithDirtyObjects);

                    m_MandatoryParts.Deactivate();
                    m_OptionalParts.Deactivate();
                    EcoServiceProvider.DeactivateEcoSpaceParts();
                    // The mapper is detached from both handlers before it is returned, then
                    // cleared so the next activation gets a fresh one through Setup.
                    if (m_IPersistenceMapper != null) {
                        m_PersistenceHandlerImpl.PersistenceMapper = null;
                        m_ChangeHandler.PersistenceMapper = null;
                        PersistenceMapper.ReturnPersistenceMapper(m_IPersistenceMapper);
                        m_IPersistenceMapper = null;
                        // The lock helpers are deactivated and dropped. The next activation has
                        // Setup build new ones.
                        if (OptimisticLocking) {
                            this.m_OptimisticLockHandlerImpl.Deactivate();
                            this.m_RegionFactoryImpl.Deactivate();
                            this.m_OptimisticLockHandlerImpl = null;
                            this.m_RegionFactoryImpl = null;
                        }
                    }
                }
                // The flag and the event change only after every step above succeeded. If a step
                // throws, m_Active keeps its old value and no event is sent.
                m_Active = value;
                m_ActiveChangedPublisher.Send(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing for a non-persistent space. Otherwise it takes a mapper for the current
        /// type system provider and gives it to the change and persistence handlers. With
        /// OptimisticLocking on, it also builds a lock handler and region factory bound to
        /// TypeSystem and connects them to the cache, the persistence handler and the
        /// representation provider. It is called by both the Active setter and Deserialize.
        /// </summary>
        private void Setup() {
            if (Persistent) {
                m_IPersistenceMapper = PersistenceMapper.GetPersistenceMapper(GetTypeSystemProvider());

                m_ChangeHandler.PersistenceMapper = m_IPersistenceMapper;
                m_PersistenceHandlerImpl.PersistenceMapper = m_IPersistenceMapper;

                if (OptimisticLocking) {
                    m_OptimisticLockHandlerImpl = new OptimisticLockHandler(TypeSystem);
                    m_RegionFactoryImpl = new TBoldRegionFactory(TypeSystem);

                    m_OptimisticLockHandlerImpl.PersistenceHandler = m_PersistenceHandlerImpl;
                    m_OptimisticLockHandlerImpl.Cache = m_CacheImpl;
                    m_OptimisticLockHandlerImpl.RegionFactory = m_RegionFactoryImpl;
                    m_OptimisticLockHandlerImpl.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
                    m_RegionFactoryImpl.Cache = m_CacheImpl;
                    m_RegionFactoryImpl.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
                    // The persistence handler receives the lock handler only after the lock
                    // handler has been fully wired.
                    m_PersistenceHandlerImpl.OptimisticLockHandler = m_OptimisticLockHandlerImpl;
                }
            }
        }

        [DefaultValue(false)]
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryBehaviour")]
        [LocalizableDescription(typeof(HandlesStringRes), @"PropertyAllowDeactivateDirty")]
        public bool AllowDeactivateDirty {
            get {
                return m_AllowDeactivateDirty;
            }
            set {
                m_AllowDeactivateDirty = value;
            }
        }

        /// <summary>
        /// Write-only mapping onto DefaultLinkFetchStrategy. Any value other than Default or
        /// IdsOnly is ignored and leaves the current strategy unchanged.
        /// </summary>
        [Obsolete(@"Use DefaultLinkFetchStrategy instead")]
        [Browsable(false)]
        public LinkFetchStrategy LinkFetchStrategy {
            set {
                if (value == LinkFetchStrategy.Default) {
                    DefaultLinkFetchStrategy = FetchStrategy.FetchObjects;
                } else if (value == LinkFetchStrategy.IdsOnly) {
                    DefaultLinkFetchStrategy = FetchStrategy.IdsOnly;
                }
            }
        }

        [LocalizableDescription(typeof(HandlesStringRes), @"sPropertyDefaultLinkFetchStrategy")]
        [DefaultValue(FetchStrategy.FetchObjects)]
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryPersistence")]
        public FetchStrategy DefaultLinkFetchStrategy {
            get {
                return FrontsidePolicy.FetchStrategy;
            }
            set {
                FrontsidePolicy.FetchStrategy = value;
            }
        }

        /// <summary>
        /// Runs once from each constructor, after the readonly components exist. OCL services come
        /// first, so custom operations are installed before the services are registered. Next the
        /// change handler is created, then every component gets its collaborators. Each component
        /// is then registered by interface, and the working set is listed as mandatory parts.
        /// </summary>
        public virtual void Initialize(IEcoTypeSystem typeSystem) {
            m_oclServicesImpl = new OclServicesImpl(typeSystem, m_ecoServiceProvider);
            // Uses this.GetType(), so OCL operation attributes declared on a subclass are
            // installed as well.
            EcoOclOperationAttribute.InstallCustomOperations(this.GetType(),
                m_oclServicesImpl.OclService, m_oclServicesImpl.ActionLanguageService,
                typeSystem, true);
            m_ChangeHandler = new ChangeHandlerImpl(typeSystem);

            m_CacheImpl.LocatorFactory = m_locatorFactory;
            m_UndoImpl.Cache = m_CacheImpl;
            m_UndoImpl.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_PersistenceHandlerImpl.Cache = m_CacheImpl;
            m_PersistenceHandlerImpl.ChangeHandler = m_ChangeHandler;
            m_PersistenceHandlerImpl.FetchHandler = m_FetchHandlerImpl;
            // Undo receives the persistence handler's ObjectsUpdated notifications.
            m_PersistenceHandlerImpl.ObjectsUpdated += m_UndoImpl.ObjectsUpdated;

            m_locatorFactory.LocatorOwner = m_frontsidePolicy.LocatorOwner;
            m_FetchHandlerImpl.ChangeHandler = m_ChangeHandler;
            m_FetchHandlerImpl.Cache = m_CacheImpl;

            m_frontsidePolicy.UndoService = m_UndoImpl.UndoService;
            // The frontside works against the undo component's UndoableCache rather than
            // m_CacheImpl directly.
            m_frontsidePolicy.Cache = m_UndoImpl.UndoableCache;
            m_frontsidePolicy.ServiceProvider = m_ecoServiceProvider;
            m_frontsidePolicy.PersistenceHandler = m_PersistenceHandlerImpl;
            m_frontsidePolicy.TypeSystem = typeSystem;
            m_frontsidePolicy.VariableFactory = m_VariableFactoryService;
            m_frontsidePolicy.AutoSubscriptionService = m_AutoSubscriptionService;
            m_ChangeHandler.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_ChangeHandler.Cache = m_CacheImpl;
            m_ExtentService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_ExtentService.ObjectFactory = m_frontsidePolicy.ObjectFactoryService;
            // Passing this means the extent service's own lookups go through this space's
            // GetEcoService.
            m_ExtentService.ServiceProvider = this;
            m_ExtentService.Cache = m_CacheImpl;
            m_ExtentService.DirtyListService = m_DirtyListService;
            m_ExtentService.PersistenceHandler = m_PersistenceHandlerImpl;
            m_ExtentService.VersionService = m_VersionService;
            m_ExtentService.VariableFactory = m_VariableFactoryService;
            m_ExtentService.AutoSubscriptionService = m_AutoSubscriptionService;
            m_ExternalIdService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_ExternalIdService.Cache = m_CacheImpl;
            m_ExternalIdService.PersistenceHandler = m_PersistenceHandlerImpl;
            m_StateService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_StateService.Cache = m_CacheImpl;
            m_VersionService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_VersionService.Cache = m_CacheImpl;
            m_VersionService.PersistenceHandler = m_PersistenceHandlerImpl;
            m_DirtyListService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_DirtyListService.Cache = m_CacheImpl;
            m_DirtyListService.VariableFactoryService = m_VariableFactoryService;
            m_VariableFactoryService.ObjectFactoryService = m_frontsidePolicy.ObjectFactoryService;
            m_VariableFactoryService.AutoSubscriptionService = m_AutoSubscriptionService;
            m_VariableFactoryService.ServiceProvider = this;
            m_PersistenceService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            m_PersistenceService.Cache = m_CacheImpl;
            m_PersistenceService.PersistenceHandler = m_PersistenceHandlerImpl;
            m_PersistenceService.StateService = m_StateService;
            m_PersistenceService.ChangeHandler = m_ChangeHandler;
            m_PersistenceService.VariableFactoryService = m_VariableFactoryService;
            m_PersistenceService.AutoSubscriptionService = m_AutoSubscriptionService;
            m_PersistenceService.ObjectFactoryService = m_frontsidePolicy.ObjectFactoryService;
            m_PersistenceService.ServiceProvider = this;
            m_oclServicesImpl.ExtentService = DefaultExtentService;
            m_oclServicesImpl.ExternalIdService = DefaultExternalIdService;
            m_oclServicesImpl.PersistenceService = DefaultPersistenceService;
            m_oclServicesImpl.VersionService = m_VersionService;
            m_oclServicesImpl.AutoSubscriptionService = m_AutoSubscriptionService;
            m_oclServicesImpl.UndoService = m_UndoImpl.UndoService;
            m_oclServicesImpl.VariableFactory = m_VariableFactoryService;
            m_oclServicesImpl.ObjectFactory = m_frontsidePolicy.ObjectFactoryService;
            m_oclServicesImpl.Cache = m_CacheImpl;
            m_oclServicesImpl.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;

            m_CacheContentService.Cache = m_CacheImpl;
            m_CacheContentService.ObjectRepresentationProvider = m_frontsidePolicy.ObjectRepresentationProvider;
            // Cache content gets the persistence handler's FetchHandler property, not
            // m_FetchHandlerImpl directly.
            m_CacheContentService.FetchHandler = m_PersistenceHandlerImpl.FetchHandler;

            // Registrations without a type argument use the compile-time type of the argument as
            // the service key.
            RegisterEcoService(m_frontsidePolicy.ObjectFactoryService);
            // The frontside policy is registered under two interfaces, and OclService and
            // OclPsService below are each registered twice as well.
            RegisterEcoService<IInternalObjectContentFactory>(m_frontsidePolicy);
            RegisterEcoService<IObjectRepresentationProvider>(m_frontsidePolicy);
            RegisterEcoService<IExternalIdService>(DefaultExternalIdService);
            RegisterEcoService(m_UndoImpl.UndoService);
            RegisterEcoService<IStateService>(DefaultStateService);
            RegisterEcoService<IPersistenceService>(DefaultPersistenceService);
            RegisterEcoService<IVersionService>(m_VersionService);
            RegisterEcoService<IDirtyListService>(m_DirtyListService);
            RegisterEcoService<IAutoSubscriptionService>(m_AutoSubscriptionService);
            RegisterEcoService<IExtentService>(m_ExtentService);
            RegisterEcoService<IVariableFactoryService>(m_VariableFactoryService);
            // GetTypeSystemProvider returns ITypeSystemService, so this registers under that
            // interface, which is what the TypeSystemService property looks up.
            RegisterEcoService(GetTypeSystemProvider());
            RegisterEcoService<IOclService>(m_oclServicesImpl.OclService);
            RegisterEcoService<IOclTypeService>(m_oclServicesImpl.OclService);
            RegisterEcoService<IActionLanguageService>(m_oclServicesImpl.ActionLanguageService);
            RegisterEcoService(m_oclServicesImpl.OclPsService);
            RegisterEcoService<IOclPsTypeService>(m_oclServicesImpl.OclPsService);
            RegisterEcoService<ICacheContentService>(m_CacheContentService);

            // Each component added here is activated and deactivated together with the space by
            // the Active setter.
            this.MandatoryParts.Add(this.m_ChangeHandler);
            this.MandatoryParts.Add(this.m_VariableFactoryService);
            this.MandatoryParts.Add(this.m_frontsidePolicy);
            this.MandatoryParts.Add(this.m_ExtentService);
            this.MandatoryParts.Add(this.m_StateService);
            this.MandatoryParts.Add(this.m_VersionService);
            this.MandatoryParts.Add(this.m_DirtyListService);
            this.MandatoryParts.Add(this.m_AutoSubscriptionService);
            this.MandatoryParts.Add(this.m_ExternalIdService);
            this.MandatoryParts.Add(this.m_CacheImpl);
            this.MandatoryParts.Add(this.m_UndoImpl);
            this.MandatoryParts.Add(this.m_ChangeHandler);
            this.MandatoryParts.Add(this.m_PersistenceHandlerImpl);
            this.MandatoryParts.Add(this.m_PersistenceService);
            this.MandatoryParts.Add(this.m_FetchHandlerImpl);
        }

        /// <summary>
        /// Hook for choosing the external id implementation. Both constructors call it, so an
        /// override runs before the subclass constructor body.
        /// </summary>
        protected virtual ExternalIdServiceBase CreateExternalIdService(IEcoTypeSystem typeSystem) {
            return new ExternalIdServiceImpl(typeSystem);
        }

        private void CreateDefaultServices() {
        }

        /// <summary>
        /// Builds the components from the given type system. Initialize still registers whatever
        /// GetTypeSystemProvider returns as ITypeSystemService.
        /// </summary>
        protected DefaultEcoSpace(IEcoTypeSystem typeSystem) {
            m_CacheImpl = new CacheImpl(typeSystem);
            m_UndoImpl = new UndoImpl(typeSystem);
            m_PersistenceHandlerImpl = new PersistenceHandlerImpl(typeSystem);
            m_FetchHandlerImpl = new FetchedBlockHandler();
            m_ExtentService = new ExtentServiceImpl(typeSystem);
            m_ExternalIdService = CreateExternalIdService(typeSystem);
            m_VariableFactoryService = new VariableFactoryServiceImpl(typeSystem);
            m_PersistenceService = new PersistenceServiceImpl(typeSystem);
            m_CacheContentService = new CacheContentServiceImpl(typeSystem);

            Initialize(typeSystem);
        }

        /// <summary>
        /// Takes the type system from GetTypeSystemProvider, which is the shared static one unless
        /// a subclass overrides it.
        /// </summary>
        public DefaultEcoSpace() {
            IEcoTypeSystem typeSystem = GetTypeSystemProvider().TypeSystem;

            m_CacheImpl = new CacheImpl(typeSystem);
            m_UndoImpl = new UndoImpl(typeSystem);
            m_PersistenceHandlerImpl = new PersistenceHandlerImpl(typeSystem);
            m_FetchHandlerImpl = new FetchedBlockHandler();
            m_ExtentService = new ExtentServiceImpl(typeSystem);
            m_ExternalIdService = CreateExternalIdService(typeSystem);
            m_VariableFactoryService = new VariableFactoryServiceImpl(typeSystem);
            m_PersistenceService = new PersistenceServiceImpl(typeSystem);
            m_CacheContentService = new CacheContentServiceImpl(typeSystem);

            Initialize(typeSystem);
        }

        /// <summary>
        /// Resolved through GetTypeSystemProvider on every read. It returns null if the provider is
        /// null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override IEcoTypeSystem TypeSystem {
            get {
                ITypeSystemService typeSystemProvider = GetTypeSystemProvider();
                if (typeSystemProvider != null) {
                    return typeSystemProvider.TypeSystem;
                } else {
                    return null;
                }
            }
        }

        private PersistenceMapper persistenceMapper;

        [DefaultValue(null)]
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryPersistence")]
        [LocalizableDescription(typeof(HandlesStringRes), @"sPropertyPersistenceMapper")]
        public PersistenceMapper PersistenceMapper {
            get {
                return persistenceMapper;
            }
            set {
                // Changing the mapper is refused while active, because Setup has already taken a
                // mapper from the current one.
                if (Active) {
                    throw new InvalidOperationException(HandlesStringRes.CantChangePMapperOnActiveSystem);
                }
                persistenceMapper = value;
                // Keeps the cache's persistence flag in step with the new mapper.
                m_CacheImpl.Persistent = Persistent;
            }
        }

        /// <summary>
        /// Read by Setup, by both branches of the Active setter and by Deserialize.
        /// </summary>
        private bool m_OptimisticLocking;

        /// <summary>
        /// Property that allows delayed locking. Should be set before activation, and shouldn't ever be deactivated.
        /// </summary>
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryPersistence")]
        [DefaultValue(false)]
        [LocalizableDescription(typeof(HandlesStringRes), @"sPropertyOptimisticLocking")]
        public bool OptimisticLocking {
            get { return m_OptimisticLocking; }
            set { m_OptimisticLocking = value; }
        }

        [DefaultValue(false)]
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryPersistence")]
        [LocalizableDescription(typeof(HandlesStringRes), @"sPropertyUpdateWholeObjects")]
        public bool UpdateWholeObjects {
            // Stored on the persistence handler, not in this class.
            get { return m_PersistenceHandlerImpl.UpdateWholeObjects; }
            set { m_PersistenceHandlerImpl.UpdateWholeObjects = value; }
        }

        public override void SubscribeToActive(Subscription.ISubscriber subscriber) {
            // Subscribers are notified through m_ActiveChangedPublisher whenever Active changes or
            // Deserialize finishes.
            m_ActiveChangedPublisher.AddSubscription(subscriber);
        }

        [DefaultValue(false)]
        [LocalizableDescription(typeof(HandlesStringRes), @"PropertyEnforceStringLength")]
        [LocalizableCategory(typeof(HandlesStringRes), @"sCategoryBehaviour")]
        public bool EnforceStringLength {
            // Stored on the frontside policy.
            get { return FrontsidePolicy.EnforceStringLength; }
            set { FrontsidePolicy.EnforceStringLength = value; }
        }

        #region Methods

        [Obsolete]
        public void RegisterEcoService(Type serviceType, object service) {
            m_ecoServiceProvider.RegisterEcoService(serviceType, service);
        }

        public override void RegisterEcoService<T>(T service) {
            m_ecoServiceProvider.RegisterEcoService<T>(service);
        }

        public override void RegisterEcoService<T>(object key, T service) {
            m_ecoServiceProvider.RegisterEcoService<T>(key, service);
        }

        /// <summary>
        /// The stream starts with the header string, then two Int32 values: the version and
        /// TypeSystem.CheckSum. For a persistent space in Complete cache mode with no explicit
        /// object list, the current dirty objects are converted to locators and used as that list.
        /// </summary>
        public override void Serialize(Stream target, EcoSpaceSerializationConfig config) {
            BinaryWriter writer = new BinaryWriter(target);
            writer.Write(serializationHeader);
            writer.Write(serializationVersion);
            writer.Write(TypeSystem.CheckSum);
            if (Persistent && config.ObjectsToSerialize == null
                && config.CacheMode == EcoSpaceSerializationConfig.CacheSerializationMode.Complete)
                config.ObjectsToSerialize = this.m_frontsidePolicy.ObjectRepresentationProvider.IObjectListToLocatorList(DirtyList.AllDirtyObjects());

            // The lock handler exists only while active with locking. When it does and there are
            // objects to serialize, it adds a locking precondition to the config.
            if (config.ObjectsToSerialize != null && this.m_OptimisticLockHandlerImpl != null)
                config.OptimisticLockingPrecondition = this.m_OptimisticLockHandlerImpl.CreatePrecondition(config.ObjectsToSerialize);
            // The component streams follow the header on the same target.
            m_CacheImpl.Serialize(target, config);
            m_ExternalIdService.Serialize(target, config);
            m_UndoImpl.Serialize(target, config);
            m_ChangeHandler.Serialize(target, config);

            //  Reset the objects to serialize so that the config object
            //  can be reused.
            config.ObjectsToSerialize = null;
        }

        /// <summary>
        /// The space must be inactive. Reading Length and Position requires a seekable stream. For
        /// example, a zero-length stream throws an ArgumentException here, before anything is read.
        /// </summary>
        public override void Deserialize(Stream source) {
            if (m_Active)
                throw new InvalidOperationException(HandlesStringRes.sDeserializingActive);
            if (source.Length == 0)
                throw new ArgumentException(HandlesStringRes.DeserializationStreamEmpty);
            if (source.Position >= source.Length)
                throw new ArgumentException(HandlesStringRes.DeserializationEndOfStream);
            try {
                // Read binary header
                BinaryReader reader = new BinaryReader(source);
                // The header string must match serializationHeader exactly, or the stream is
                // rejected as not being an EcoSpace.
                string stringHeader = reader.ReadString();
                if (stringHeader != serializationHeader)
                    throw new ArgumentException(HandlesStringRes.DeserializationNoEcoSpace);
                int version = reader.ReadInt32();
                if (version != serializationVersion)
                    throw new ArgumentException(HandlesStringRes.DeserializationIncompatibleVersions(version, serializationVersion));
                // The model checksum must equal the current TypeSystem.CheckSum, so a stream
                // written under a different model is rejected.
                int checksum = reader.ReadInt32();
                if (checksum != TypeSystem.CheckSum)
                    throw new ArgumentException(HandlesStringRes.DeserializationIncompatibleModels(checksum, TypeSystem.CheckSum));
            } catch (Exception ex) {
                // Any failure while reading the header, including the ArgumentExceptions above and
                // a read past the end, is rethrown as an InvalidOperationException that keeps the
                // original as its inner exception.
                throw new InvalidOperationException(HandlesStringRes.DeserializationError(ex.Message), ex);
            }

            // Setup runs before the components read, so the mapper is in place and the lock
            // helpers exist for the locking branch below.
            Setup();
            // Components read their state from the source in this fixed order, after the header.
            m_frontsidePolicy.Deserialize(source);
            m_AutoSubscriptionService.Deserialize(source);
            m_CacheImpl.Deserialize(source);
            m_VariableFactoryService.Deserialize(source);
            m_ExtentService.Deserialize(source);
            m_StateService.Deserialize(source);
            m_VersionService.Deserialize(source);
            m_DirtyListService.Deserialize(source);
            m_ExternalIdService.Deserialize(source);
            m_UndoImpl.Deserialize(source);
            m_ChangeHandler.Deserialize(source);
            m_PersistenceHandlerImpl.Deserialize(source);
            m_PersistenceService.Deserialize(source);
            m_FetchHandlerImpl.Deserialize(source);
            if (Persistent) {
                if (OptimisticLocking) {
                    m_OptimisticLockHandlerImpl.Deserialize(source);
                    m_RegionFactoryImpl.Deserialize(source);
                }
            }
            // The space is marked active directly rather than through the Active setter, so that
            // setter's runnable check and part activation are not run. Subscribers are still
            // notified.
            m_Active = true;
            m_ActiveChangedPublisher.Send(this, EventArgs.Empty);
        }
        #endregion

        #region Services
        /// <summary>
        /// Each service property looks its interface up on every read, so it returns whatever is
        /// registered under that interface at that moment.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IObjectFactoryService ObjectFactory {
            get {
                return this.GetEcoService<IObjectFactoryService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IExternalIdService ExternalIds {
            get {
                return this.GetEcoService<IExternalIdService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IUndoService Undo {
            get {
                return this.GetEcoService<IUndoService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IStateService States {
            get {
                return this.GetEcoService<IStateService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IPersistenceService Persistence {
            get {
                return this.GetEcoService<IPersistenceService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IVersionService Versioning {
            get {
                return this.GetEcoService<IVersionService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDirtyListService DirtyList {
            get {
                return this.GetEcoService<IDirtyListService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAutoSubscriptionService AutoSubscriptionService {
            get {
                return this.GetEcoService<IAutoSubscriptionService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IExtentService Extents {
            get {
                return this.GetEcoService<IExtentService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IVariableFactoryService VariableFactory {
            get {
                return this.GetEcoService<IVariableFactoryService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITypeSystemService TypeSystemService {
            get {
                return this.GetEcoService<ITypeSystemService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IOclService Ocl {
            get {
                return this.GetEcoService<IOclService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IActionLanguageService ActionLanguage {
            get {
                return this.GetEcoService<IActionLanguageService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IOclPsService OclPs {
            get {
                return this.GetEcoService<IOclPsService>();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICacheContentService CacheContent {
            get {
                return this.GetEcoService<ICacheContentService>();
            }
        }
        #endregion

        #region guid id

        /// <summary>
        /// Each listed object whose id is not already a DefaultId gets a new Guid-based DefaultId
        /// with the same class id. Objects that already have a DefaultId are skipped. All
        /// translations are applied in one call to the innermost cache. An empty list applies an
        /// empty translation list.
        /// </summary>
        public void PreAllocateGuidID(IEnumerable<IEcoObject> list) {
            IdTranslationList idtranslist = new IdTranslationList();
            ICache cache = FrontsidePolicy.Cache;
            // Follows NextCache for as long as the cache is a ChainedCacheBase, ending at the
            // first cache that is not one.
            while (cache is ChainedCacheBase)
                cache = (cache as ChainedCacheBase).NextCache;
            foreach (IEcoObject eobj in list) {
                Locator locator = FrontsidePolicy.ObjectRepresentationProvider.LocatorForIObject(eobj.AsIObject());
                // The old id is read through the frontside cache, while the translations are
                // applied to the innermost cache found above.
                ObjectId oldid = FrontsidePolicy.Cache.GetIdByLocator(locator);
                if (!(oldid is DefaultId)) {
                    // Guid.NewGuid gives each object a fresh Guid; only the class id carries over
                    // from the old id.
                    DefaultId newId = new DefaultId(Guid.NewGuid(), oldid.ClassId);
                    idtranslist.AddTranslation(oldid, newId);
                }
            }
            cache.ApplyTranslationList(idtranslist);
        }

        public void PreAllocateGuidID(IEcoObject obj) {
            // Wraps the single object in a one-element array and uses the list overload.
            PreAllocateGuidID(new IEcoObject[] { obj });
        }
        #endregion
    }
}
