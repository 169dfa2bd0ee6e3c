/*
 * Registers and looks up services by type, optionally also keyed by an object, with both generic
 * and Type-based retrieval.
 */
using System;

namespace Eco.ObjectRepresentation
{
    public interface IEcoServiceProvider
    {
        T GetEcoService<T>() where T : class;
        object GetEcoService(Type serviceType);
        T GetEcoService<T>(object key) where T : class;
        void RegisterEcoService<T>(T service) where T : class;
        void RegisterEcoService<T>(object key, T service) where T : class;
    }
}
