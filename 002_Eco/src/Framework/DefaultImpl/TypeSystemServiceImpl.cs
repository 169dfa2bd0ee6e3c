/*
 * Builds a type system from an EcoSpace type by reflection, or takes a ready one, and registers
 * type-level services for it in its own service provider. The registered services are this object
 * as the type-system service, an OCL service, a persistence-side OCL service, an action-language
 * service and a variable factory. The three OCL-family services share one OclSupport bound to that
 * provider. Custom OCL operations are installed only when the service is built from a type.
 */
using System;
using System.Text;
using Eco.Services;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.ReflectionReader;
using Eco.Licensing;
using Eco.Handles;
using Eco.Ocl.Impl;
using Eco.Ocl;
using Eco.Services.Impl;
using Eco.Ocl.Support;

namespace Eco.Framework.DefaultImpl
{
  public class TypeSystemServiceImpl : ITypeSystemService
  {
    readonly IEcoTypeSystem m_TypeSystem;
    readonly EcoServiceProvider m_ServiceProvider = new EcoServiceProvider();
    OclServiceImpl m_StaticOclService;

    public TypeSystemServiceImpl(Type ecoSpaceType)
    {
      m_TypeSystem = new ReflectionReader.ReflectionReader().Convert(ecoSpaceType);
      CreateServices(ecoSpaceType);
      // License checks run only when not fully licensed, and after the type system is built, since
      // the class-count check reads it.
      if (!LicenseHandler.IsFullyLicensed)
      {
        LicenseHandler.CheckLicense(typeof(EcoSpace), ecoSpaceType);
        LicenseHandler.CheckSeedLicenseClassLimit(ecoSpaceType, TypeSystem);    // for seed license class count limit
      }
    }

    public TypeSystemServiceImpl(IEcoTypeSystem typeSystem)
    {
      m_TypeSystem = typeSystem;
      CreateServices(null);
    }

    private void CreateServices(Type ecoSpaceType)
    {
      OclSupport oclSupp = new OclSupport(m_TypeSystem);
      oclSupp.ServiceProvider = m_ServiceProvider;
      m_StaticOclService = new OclServiceImpl(oclSupp);
      IOclPsService oclPsService = new OclPsServiceImpl(oclSupp);
      IActionLanguageService actionService = new ActionServiceImpl(oclSupp);
      VariableFactoryServiceImpl varFactory = new VariableFactoryServiceImpl(m_TypeSystem);
      varFactory.ServiceProvider = m_ServiceProvider;
      // Custom operations are read from the type, so none are installed when a ready type system
      // is given.
      if (ecoSpaceType != null)
        EcoOclOperationAttribute.InstallCustomOperations(ecoSpaceType, m_StaticOclService, actionService, m_TypeSystem, false);
      m_ServiceProvider.RegisterEcoService<ITypeSystemService>(this);
      m_ServiceProvider.RegisterEcoService<IOclTypeService>(m_StaticOclService);
      m_ServiceProvider.RegisterEcoService<IOclPsTypeService>(oclPsService);
      m_ServiceProvider.RegisterEcoService<IActionLanguageTypeService>(actionService);
      m_ServiceProvider.RegisterEcoService<IVariableFactoryService>(varFactory);
    }

    public IEcoTypeSystem TypeSystem
    {
      get
      {
        return m_TypeSystem;
      }
    }

    public IEcoServiceProvider StaticEcoServices
    {
      get
      {
        return m_ServiceProvider;
      }
    }

    public ITypeSystemService TypeSystemService
    {
      get
      {
        return this;
      }
    }
  }
}
