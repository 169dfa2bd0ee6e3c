/*
 * Sits in front of the real cache as a chained cache. Each setter that can be undone first asks
 * the undo handler to record the current state from NextCache, then forwards the new value to
 * NextCache. This order matters: recording after forwarding would save the new value instead of
 * the old one. Setters that take fetched values, timestamps or id translations throw instead.
 */
using System;
using System.IO.IsolatedStorage;
using Eco.Cache;
using Eco.UmlRt;
using Eco.DataRepresentation;
using Eco.Services;
using ExistenceState = Eco.Cache.ExistenceState;

namespace Eco.Services.Impl
{
    /// <summary>
    /// This class wraps the default cache, so instead of directly inserting the
    /// new values into the cache, the changes are also stored.
    /// </summary>
    public class UndoCacheWrapper : ChainedCacheBase, ICache
    {
        /// <summary>
        /// Receives the before-change callbacks; it is set once in the constructor.
        /// </summary>
        private readonly IUndohandler m_UndoHandler;
        #region Cache members
        #region Unmodified mmbers
        /// <summary>
        /// Any call to the setters in this region throws InvalidOperationException, whatever its
        /// arguments.
        /// </summary>
        public override void ApplyTranslationList(IdTranslationList idTranslationList)
        {
            throw new InvalidOperationException("Operation not supposed to be called");
        }
        public override void SetFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
        {
            throw new InvalidOperationException("Operation not supposed to be called");
        }

        public override void SetTimestamp(Locator locator, int value)
        {
            throw new InvalidOperationException("Operation not supposed to be called");
        }

        public override void SetCurrentAndFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo)
        {
            throw new InvalidOperationException("Operation not supposed to be called");
        }

        public override void SetCurrentAndFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
        {
            throw new InvalidOperationException("Operation not supposed to be called");
        }
        #endregion
        #region Modified members

        public override void SetCurrentValue(Locator locator, IStructuralFeature structuralFeature, object value)
        {
            m_UndoHandler.HandleCacheMember(NextCache, locator, structuralFeature);
            NextCache.SetCurrentValue(locator, structuralFeature, value);
        }
        public override void SetExistenceState(Locator locator, ExistenceState value)
        {
            // Object-level changes pass false, so the handler keeps the states copied from the
            // cache.
            m_UndoHandler.HandleCacheObject(NextCache, locator, false);
            NextCache.SetExistenceState(locator, value);
        }

        public override void SetMemberPersistenceState(Locator locator, IStructuralFeature structuralFeature, PersistenceState value)
        {
            m_UndoHandler.HandleCacheMember(NextCache, locator, structuralFeature);
            NextCache.SetMemberPersistenceState(locator, structuralFeature, value);
        }

        public override void SetPersistenceState(Locator locator, PersistenceState value)
        {
            // Persistence state changes are forwarded without recording anything.
            NextCache.SetPersistenceState(locator, value);
        }
        public override void SetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo)
        {
            // Order numbers are recorded as member changes, so the saved link keeps its old order
            // number.
            m_UndoHandler.HandleCacheMember(NextCache, locator, structuralFeature);
            NextCache.SetCurrentOrderNo(locator, structuralFeature, orderNo);
        }
        #endregion

        #endregion
        /// <summary>
        /// NextCache is not set here; UndoImpl assigns it through its Cache property.
        /// </summary>
        internal UndoCacheWrapper(IUndohandler undoHandler)
        {
            m_UndoHandler = undoHandler;
        }
    }
}
