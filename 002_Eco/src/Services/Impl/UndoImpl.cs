/*
 * Builds an UndoHandler and an UndoCacheWrapper around it, and exposes them as UndoService and
 * UndoableCache. Setting Cache updates both the handler and the wrapper's NextCache, so changes
 * made through UndoableCache are recorded and applied against the same cache. Activation and
 * deserialization check that ObjectRepresentationProvider and Cache are set first. The handler is
 * restored or activated before the wrapper is activated, and on deactivation the handler is
 * stopped before the wrapper.
 */
using System.IO;
using System.IO.IsolatedStorage;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Cache;

namespace Eco.Services.Impl
{
    /// <summary>
    /// Implements the undo and the UndoableCache properties. Contains also the
    /// code for activation, serialization and deserialization.
    /// </summary>
    public class UndoImpl : EcoSpacePartWithTypeSystem
    {
        /// <summary>
        /// Writes made through this wrapper are recorded; its NextCache follows the Cache property.
        /// </summary>
        private readonly UndoCacheWrapper m_UndoableCache;
        private readonly UndoHandler m_UndoService;

        /// <summary>
        /// The cache for this EcoSpace.
        /// </summary>
        public ICache Cache
        {
            get
            {
                return m_UndoService.Cache;
            }

            set
            {
                m_UndoService.Cache = value;
                // Both must refer to the same cache; setting only the handler would leave the
                // wrapper's NextCache unchanged.
                m_UndoableCache.NextCache = value;
            }
        }


        /// <summary>
        /// Gets the IObjectRepresentationProvider used.
        /// </summary>
        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get
            {
                return m_UndoService.ObjectRepresentationProvider;
            }
            set
            {
                m_UndoService.ObjectRepresentationProvider = value;
            }
        }

        /// <summary>
        /// Gets an object using the <see cref="IUndoService"/> interface.
        /// </summary>
        public IUndoService UndoService
        {
            get
            {
                return m_UndoService;
            }
        }

        /// <summary>
        /// Gets an object using the <see cref="ICache"/> interface.
        /// </summary>
        public ICache UndoableCache
        {
            get
            {
                return m_UndoableCache;
            }
        }

        /// <summary>
        /// Listens to changes within the cache of any of the objects.
        /// </summary>
        /// <param name="sender">The sender of this message.</param>
        /// <param name="args">Packed arguments of type <see cref="LocatorCollectionEventArgs"/></param>
        public void ObjectsUpdated(object sender, LocatorCollectionEventArgs args)
        {
            // Passes the event to the handler unchanged.
            m_UndoService.ObjectsUpdated(sender, args);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public UndoImpl(IEcoTypeSystem TypeSystem)
            : base(TypeSystem)
        {
            // The handler is created first because the wrapper's constructor takes it.
            m_UndoService = new UndoHandler(TypeSystem);
            m_UndoableCache = new UndoCacheWrapper(m_UndoService);
        }

        #region Eco framework methods
        /// <summary>
        ///  Deactivates the undo service and the undoable cache.
        /// </summary>
        protected override void DoDeactivate()
        {
            m_UndoService.Deactivate();
            m_UndoableCache.Deactivate();
        }

        /// <summary>
        ///  Deserializes the undo service and activates the undoable cache.
        /// </summary>
        protected override void DoDeserialize(Stream source)
        {
            // Both properties are checked before any bytes are read from the stream.
            EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
            EnsurePropertySet(Cache, "Cache");
            m_UndoService.Deserialize(source);
            // The wrapper is activated only after the undo blocks have been restored.
            m_UndoableCache.Activate();
        }


        ///<summary>
        /// Serializes the undo service.
        ///</summary>
        protected override void DoSerialize(Stream target, EcoSpaceSerializationConfig config)
        {
            m_UndoService.Serialize(target, config);
        }

        /// <summary>
        ///  Activates the undo service and the undoable cache.
        /// </summary>
        protected override void DoActivate()
        {
            EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
            EnsurePropertySet(Cache, "Cache");

            // The handler is activated before the wrapper, the same order as in DoDeserialize.
            m_UndoService.Activate();
            m_UndoableCache.Activate();
        }
        #endregion
    }
}
