using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.Subscription;

namespace Eco.Services.Impl
{
    /// <summary>
    /// Keeps the list of dirty (unsaved) objects of an object space, in the order they became dirty,
    /// from the cache's DirtyChanged and ExistenceChanged notifications; subscribers and DirtyListChanged hear of every
    /// change of the list.
    /// </summary>
    public sealed class DirtyListServiceImpl : EcoSpacePart, IDirtyListService
    {
        private readonly List<Locator> m_DirtyLocators = new List<Locator>();
        private readonly Publisher m_Publisher = new Publisher();
        private ICache m_Cache;
        private IObjectRepresentationProvider m_ObjectRepresentationProvider;
        private IVariableFactoryService m_VariableFactoryService;

        public event EventHandler DirtyListChanged;

        public ICache Cache
        {
            get { return m_Cache; }
            set { m_Cache = value; }
        }

        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get { return m_ObjectRepresentationProvider; }
            set { m_ObjectRepresentationProvider = value; }
        }

        public IVariableFactoryService VariableFactoryService
        {
            get { return m_VariableFactoryService; }
            set { m_VariableFactoryService = value; }
        }

        public IObjectList AllDirtyObjects()
        {
            EnsureActive();
            IObjectList result = m_VariableFactoryService.CreateUntypedObjectList(false);
            // Deleted objects are dirty until their deletion is saved, so the list keeps them.
            result.RemoveDeletedObjects = false;
            foreach (Locator locator in m_DirtyLocators)
                result.Add(m_ObjectRepresentationProvider.IObjectForLocator(locator));
            return result;
        }

        public bool HasDirtyObjects()
        {
            EnsureActive();
            return m_DirtyLocators.Count > 0;
        }

        public void Subscribe(ISubscriber subscriber)
        {
            m_Publisher.AddSubscription(subscriber);
        }

        private void CacheDirtyChanged(object sender, LocatorEventArgs args)
        {
            Locator locator = args.Locator;
            bool dirty = m_Cache.Contains(locator) && m_Cache.IsDirty(locator);
            int index = m_DirtyLocators.IndexOf(locator);
            if (dirty == (index >= 0))
                return;
            if (dirty)
                m_DirtyLocators.Add(locator);
            else
                m_DirtyLocators.RemoveAt(index);
            m_Publisher.Send(this, EventArgs.Empty);
            if (DirtyListChanged != null)
                DirtyListChanged(this, EventArgs.Empty);
        }

        protected override void DoActivate()
        {
            EnsurePropertySet(m_Cache, "Cache");
            EnsurePropertySet(m_ObjectRepresentationProvider, "ObjectRepresentationProvider");
            EnsurePropertySet(m_VariableFactoryService, "VariableFactoryService");
            // The space activates its parts before it holds any object, so the list starts empty.
            m_DirtyLocators.Clear();
            m_Cache.DirtyChanged += CacheDirtyChanged;
            // A new object is dirty from its creation; the cache reports it when it comes into
            // existence rather than as a dirty change.
            m_Cache.ExistenceChanged += CacheDirtyChanged;
        }

        /// <summary>
        /// The space restores its cache before this part, without dirty notifications, so the
        /// restored dirty objects are listed from the cache.
        /// </summary>
        protected override void DoDeserialize(System.IO.Stream source)
        {
            base.DoDeserialize(source);
            foreach (Locator locator in m_Cache.GetAllLocators())
                if (m_Cache.IsDirty(locator))
                    m_DirtyLocators.Add(locator);
        }

        protected override void DoDeactivate()
        {
            m_Cache.DirtyChanged -= CacheDirtyChanged;
            m_Cache.ExistenceChanged -= CacheDirtyChanged;
            m_DirtyLocators.Clear();
        }
    }
}
