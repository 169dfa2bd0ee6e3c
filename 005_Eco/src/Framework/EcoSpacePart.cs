using System;
using System.IO;
using Eco.UmlRt;

namespace Eco.Framework
{
    /// <summary>
    /// A service or other part of an object space. The space activates, deactivates, serializes and
    /// deserializes its parts; a part does its own work in the Do* methods. Deserialize makes the
    /// part active, so by default it runs DoActivate before the part reads its own section.
    /// </summary>
    public abstract class EcoSpacePart
    {
        private EcoSpacePartState m_State = EcoSpacePartState.Inactive;

        public EcoSpacePartState State
        {
            get { return m_State; }
        }

        public bool Active
        {
            get { return m_State == EcoSpacePartState.Active; }
        }

        public void Activate()
        {
            if (m_State != EcoSpacePartState.Inactive)
                throw new InvalidOperationException(GetType().Name + " is not inactive (" + m_State + ")");
            m_State = EcoSpacePartState.Activating;
            try
            {
                DoActivate();
            }
            catch
            {
                m_State = EcoSpacePartState.Inactive;
                throw;
            }
            m_State = EcoSpacePartState.Active;
        }

        public void Deactivate()
        {
            if (m_State != EcoSpacePartState.Active)
                return;
            m_State = EcoSpacePartState.Deactivating;
            try
            {
                DoDeactivate();
            }
            finally
            {
                m_State = EcoSpacePartState.Inactive;
            }
        }

        public void Serialize(Stream target, EcoSpaceSerializationConfig config)
        {
            EnsureActive();
            DoSerialize(target, config);
        }

        public void Deserialize(Stream source)
        {
            if (m_State == EcoSpacePartState.Active)
                Deactivate();
            m_State = EcoSpacePartState.Deserializing;
            try
            {
                DoDeserialize(source);
            }
            catch
            {
                m_State = EcoSpacePartState.Inactive;
                throw;
            }
            m_State = EcoSpacePartState.Active;
        }

        protected virtual void DoActivate()
        {
        }

        protected virtual void DoDeactivate()
        {
        }

        protected virtual void DoSerialize(Stream target, EcoSpaceSerializationConfig config)
        {
        }

        protected virtual void DoDeserialize(Stream source)
        {
            DoActivate();
        }

        /// <summary>Throws unless the part is active (or being activated or deserialized).</summary>
        protected void EnsureActive()
        {
            if (m_State != EcoSpacePartState.Active && m_State != EcoSpacePartState.Activating
                && m_State != EcoSpacePartState.Deserializing)
                throw new InvalidOperationException(GetType().Name + " is not active");
        }

        /// <summary>Throws when a property the part needs to work was not set before activation.</summary>
        protected void EnsurePropertySet(object value, string propertyName)
        {
            if (value == null)
                throw new InvalidOperationException(GetType().Name + ": property " + propertyName + " is not set");
        }
    }

    /// <summary>An object-space part that works on a model.</summary>
    public abstract class EcoSpacePartWithTypeSystem : EcoSpacePart
    {
        private readonly IEcoTypeSystem m_TypeSystem;

        protected EcoSpacePartWithTypeSystem(IEcoTypeSystem typeSystem)
        {
            if (typeSystem == null)
                throw new ArgumentNullException("typeSystem");
            m_TypeSystem = typeSystem;
        }

        public IEcoTypeSystem TypeSystem
        {
            get { return m_TypeSystem; }
        }
    }
}
