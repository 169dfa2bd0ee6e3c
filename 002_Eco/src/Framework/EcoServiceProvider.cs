/*
 * Stores services in two dictionaries: one holds a single service per type, and the other holds
 * services per type and then per key. A registration overwrites any earlier entry under the same
 * slot. A lookup that finds nothing returns null. ActivateEcoSpaceParts and
 * DeactivateEcoSpaceParts walk only the unkeyed services and switch each EcoSpacePart among them
 * according to its current state.
 */
using System;
using System.Collections.Generic;

namespace Eco.Framework
{
  public class EcoServiceProvider : Eco.ObjectRepresentation.IEcoServiceProvider
  {
    /// <summary>
    /// One service per type; a second registration for the same type replaces the first.
    /// </summary>
    private Dictionary<Type, object> services = new Dictionary<Type, object>();
    /// <summary>
    /// Outer level by service type, inner level by caller key; an inner dictionary is created on
    /// the first keyed registration for that type.
    /// </summary>
    private Dictionary<Type, Dictionary<object, object>> keyedServices = new Dictionary<Type, Dictionary<object, object>>();


    public EcoServiceProvider()
    {

    }

    [Obsolete]
    public virtual object GetEcoService(Type serviceType)
    {
      object service = null;
      // TryGetValue leaves service null on a miss, so an unregistered type yields null rather than
      // an exception.
      services.TryGetValue(serviceType, out service);
      return service;
    }

    public virtual T GetEcoService<T>() where T : class
    {
      object service = null; 
      services.TryGetValue(typeof (T), out service);
      return (T)service;
    }
    public virtual T GetEcoService<T>(object key) where T : class
    {
      Dictionary<object, object> keyedService = null;
      // No keyed service of this type at all also yields null, the default for the
      // class-constrained T.
      if (!keyedServices.TryGetValue(typeof (T), out keyedService)) return default(T);
      object service;
      keyedService.TryGetValue(key, out service);
      return (T)service; 
    }

    [Obsolete]
    public virtual void RegisterEcoService(Type serviceType, object service)
    {
      if (service == null) throw new ArgumentNullException("service");
      // This instance check keeps the cast in GetEcoService<T> from failing for services
      // registered through this overload.
      if (!serviceType.IsInstanceOfType(service)) throw new ArgumentException(string.Format("Service does not implement the serviceType ({0})", serviceType.Name));
      services[serviceType] = service;
    }
    public void RegisterEcoService<T>(T service) where T : class
    {
      if (service == null) throw new ArgumentNullException("service");
      services[typeof(T)] = service;
    }
    public void RegisterEcoService<T>(object key, T service) where T: class 
    {
      if (service == null) throw new ArgumentNullException("service");
      if (key == null) throw new ArgumentNullException("key");
      Dictionary<object, object> keyedService;
      if (!keyedServices.TryGetValue(typeof(T), out keyedService))
      {
        keyedService = new Dictionary<object, object>();
        keyedServices[typeof(T)] = keyedService; 
      }
      keyedService[key] = service; 
    }

    public void ActivateEcoSpaceParts()
    {
      // Keyed services are not visited, so they are never activated or deactivated here.
      foreach (object service in services.Values)
      {
        EcoSpacePart p = service as EcoSpacePart;
        // Only inactive parts are activated, so calling this twice does not activate a part a
        // second time.
        if (p != null && (p.State == EcoSpacePartState.Inactive)) p.Activate();
      }
    }

    public void DeactivateEcoSpaceParts()
    {
      foreach (object service in services.Values)
      {
        EcoSpacePart p = service as EcoSpacePart;
        if (p != null && (p.State == EcoSpacePartState.Active)) p.Deactivate();
      }
    }
  }
}
