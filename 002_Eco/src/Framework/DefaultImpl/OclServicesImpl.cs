/*
 * Builds one OclSupport per instance and creates three services on it: OCL evaluation, action
 * language, and OCL-to-persistence. All three therefore share the same type system, service
 * provider and collaborator slots. The variable factory, object factory, version, subscription,
 * persistence, undo, extent and external-id properties read and write straight through to that
 * shared OclSupport, so setting one of them here changes what all three services see. Cache and
 * ObjectRepresentationProvider are different: they go to the persistence-side service alone.
 */
using Eco.Services;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.Ocl.Impl;
using Eco.Ocl.Support;

namespace Eco.Framework.DefaultImpl
{
  public class OclServicesImpl
  {
    readonly OclServiceImpl m_OclServiceImpl;
    readonly IActionLanguageService m_ActionLanguageService;
    readonly OclPsServiceImpl m_OclPsService;
    /// <summary>
    /// Shared context for the three services; every pass-through property below reads or writes
    /// this one object.
    /// </summary>
    readonly OclSupport m_OclSupport;

    public OclServicesImpl(IEcoTypeSystem typeSystem, IEcoServiceProvider serviceProvider)
    {
      m_OclSupport = new OclSupport(typeSystem);
      m_OclSupport.ServiceProvider = serviceProvider;
      m_OclServiceImpl = new OclServiceImpl(m_OclSupport);
      m_ActionLanguageService = new ActionServiceImpl(m_OclSupport);
      m_OclPsService = new OclPsServiceImpl(m_OclSupport);
      // Set only after all three services are built on the shared context, giving that context a
      // reference back to the OCL evaluator.
      m_OclSupport.OclService = m_OclServiceImpl;
    }

    public IOclService OclService
    {
      get
      {
        return m_OclServiceImpl;
      }
    }

    public IActionLanguageService ActionLanguageService
    {
      get
      {
        return m_ActionLanguageService;
      }
    }

    public IOclPsService OclPsService
    {
      get
      {
        return m_OclPsService;
      }
    }

    public IVariableFactoryService VariableFactory
    {
      get
      {
        return m_OclSupport.VariableFactory;
      }
      // Storing into the shared OclSupport means the new factory applies to OCL, action-language
      // and persistence-side evaluation alike.
      set
      {
        m_OclSupport.VariableFactory = value;
      }
    }

    public IObjectFactoryService ObjectFactory
    {
      get
      {
        return m_OclSupport.ObjectFactory;
      }
      set
      {
        m_OclSupport.ObjectFactory = value;
      }
    }

    public IVersionService VersionService
    {
      get
      {
        return m_OclSupport.VersionService;
      }
      set
      {
        m_OclSupport.VersionService = value;
      }
    }

    public IAutoSubscriptionService AutoSubscriptionService
    {
      get
      {
        return m_OclSupport.AutoSubscriptionService;
      }
      set
      {
        m_OclSupport.AutoSubscriptionService = value;
      }
    }

    public IPersistenceService PersistenceService
    {
      get
      {
        return m_OclSupport.PersistenceService;
      }
      set
      {
        m_OclSupport.PersistenceService = value;
      }
    }

    public IUndoService UndoService
    {
      get
      {
        return m_OclSupport.UndoService;
      }
      set
      {
        m_OclSupport.UndoService = value;
      }
    }

    public IExtentService ExtentService
    {
      get
      {
        return m_OclSupport.ExtentService;
      }
      set
      {
        m_OclSupport.ExtentService = value;
      }
    }

    public IExternalIdService ExternalIdService
    {
      get
      {
        return m_OclSupport.ExternalIdService;
      }
      set
      {
        m_OclSupport.ExternalIdService = value;
      }
    }


    /// <summary>
    /// Routed to the persistence-side service rather than to the shared OclSupport.
    /// </summary>
    public Cache.ICache Cache
    {
      get
      {
        return m_OclPsService.Cache;
      }
      set
      {
        m_OclPsService.Cache = value;
      }
    }


    public IObjectRepresentationProvider ObjectRepresentationProvider
    {
      get
      {
        return m_OclPsService.ObjectRepresentationProvider;
      }
      set
      {
        m_OclPsService.ObjectRepresentationProvider = value;
      }
    }
  }
}
