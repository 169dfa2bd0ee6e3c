using System;
using Eco.ObjectRepresentation;

namespace Eco.Services
{
    /// <summary>
    /// Looks up the framework's services on a service provider; a service that is not registered is
    /// reported as an error rather than returned as null.
    /// </summary>
    public static class EcoServiceHelper
    {
        private static T GetEnsuredService<T>(IEcoServiceProvider serviceProvider) where T : class
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            T result = serviceProvider.GetEcoService<T>();
            if (result == null)
                throw new InvalidOperationException("Service " + typeof(T).Name + " is not available");
            return result;
        }

        public static IOclService GetOclService(IEcoServiceProvider serviceProvider)
        {
            return GetEnsuredService<IOclService>(serviceProvider);
        }

        public static IActionLanguageService GetActionLanguageService(IEcoServiceProvider serviceProvider)
        {
            return GetEnsuredService<IActionLanguageService>(serviceProvider);
        }

        public static IObjectFactoryService GetObjectFactoryService(IEcoServiceProvider serviceProvider)
        {
            return GetEnsuredService<IObjectFactoryService>(serviceProvider);
        }

        public static IVariableFactoryService GetVariableFactoryService(IEcoServiceProvider serviceProvider)
        {
            return GetEnsuredService<IVariableFactoryService>(serviceProvider);
        }

        public static IPersistenceService GetPersistenceService(IEcoServiceProvider serviceProvider)
        {
            return GetEnsuredService<IPersistenceService>(serviceProvider);
        }
    }
}
