using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.Persistence;

namespace Eco.Framework
{
    /// <summary>
    /// What an object space writes when it is serialized: all objects or ObjectsToSerialize, how much
    /// of the cache, whether undo goes along, and the locking precondition the space attaches.
    /// </summary>
    public sealed class EcoSpaceSerializationConfig
    {
        public enum CacheSerializationMode
        {
            /// <summary>Every cached value.</summary>
            Complete,
            /// <summary>Only dirty values; clean ones are fetched again after deserialization.</summary>
            OnlyDirtyCachedByValue
        }

        private CacheSerializationMode m_CacheMode = CacheSerializationMode.Complete;
        private bool m_SerializeUndo = true;
        private IList<Locator> m_ObjectsToSerialize;
        private OptimisticLockingPrecondition m_OptimisticLockingPrecondition;

        public CacheSerializationMode CacheMode
        {
            get { return m_CacheMode; }
            set { m_CacheMode = value; }
        }

        public bool SerializeUndo
        {
            get { return m_SerializeUndo; }
            set { m_SerializeUndo = value; }
        }

        /// <summary>Null means all objects.</summary>
        public IList<Locator> ObjectsToSerialize
        {
            get { return m_ObjectsToSerialize; }
            set { m_ObjectsToSerialize = value; }
        }

        public OptimisticLockingPrecondition OptimisticLockingPrecondition
        {
            get { return m_OptimisticLockingPrecondition; }
            set { m_OptimisticLockingPrecondition = value; }
        }
    }
}
