using System;
using System.IO;
using Eco.Framework;
using Eco.ObjectRepresentation;
using Eco.Subscription;
using Eco.UmlRt;

namespace Eco.Handles
{
    /// <summary>
    /// An object space: the model (TypeSystem), the services that work on its objects (looked up
    /// with GetEcoService), activation, and saving its state to a stream and back.
    /// </summary>
    public abstract class EcoSpace : EcoSpaceBase, IEcoServiceProvider
    {
        protected EcoSpace()
        {
        }

        public abstract IEcoTypeSystem TypeSystem { get; }

        /// <summary>An active space holds objects and its services work.</summary>
        public abstract bool Active { get; set; }

        /// <summary>The subscriber hears of every change of Active.</summary>
        public abstract void SubscribeToActive(ISubscriber subscriber);

        public abstract object GetEcoService(Type serviceType);

        public abstract T GetEcoService<T>() where T : class;

        public abstract T GetEcoService<T>(object key) where T : class;

        public abstract void RegisterEcoService<T>(T service) where T : class;

        public abstract void RegisterEcoService<T>(object key, T service) where T : class;

        public abstract void Serialize(Stream target, EcoSpaceSerializationConfig config);

        /// <summary>Writes the whole space with the default settings.</summary>
        public void Serialize(Stream target)
        {
            Serialize(target, new EcoSpaceSerializationConfig());
        }

        public abstract void Deserialize(Stream source);
    }
}
