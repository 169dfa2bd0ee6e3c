/*
 * Installs the core OCL operations that the persistence-query form of OCL supports into the given
 * OclTypeMethodInstaller. TBoldDefaultOclSymbolFactory calls this first and then adds its own
 * operations, so this set is shared by both. Three string operations that cannot be evaluated in
 * memory are added only when the type service is an IOclPsService.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.Services;
  using Eco.UmlRt;

  public class TBoldDefaultOclPsSymbolFactory
  {
    public static void InstallSymbols(ITypeService typeService, IEcoTypeSystem typeSystem, OclTypeMethodInstaller MethodInstaller)
    {
      MethodInstaller.InstallOperation(new Ocl_AllInstances());
      MethodInstaller.InstallOperation(new Ocl_and());
      MethodInstaller.InstallOperation(new Ocl_difference());
      MethodInstaller.InstallOperation(new Ocl_Div());
      MethodInstaller.InstallOperation(new Ocl_Equal());

      MethodInstaller.InstallOperation(new Ocl_Exists());
      MethodInstaller.InstallOperation(new Ocl_ForAll());
      MethodInstaller.InstallOperation(new Ocl_Greater());
      MethodInstaller.InstallOperation(new Ocl_GreaterEQ());
      MethodInstaller.InstallOperation(new Ocl_implies());
      MethodInstaller.InstallOperation(new Ocl_includes());
      MethodInstaller.InstallOperation(new Ocl_Intersection());
      MethodInstaller.InstallOperation(new Ocl_isEmpty());
      MethodInstaller.InstallOperation(new Ocl_isNull());
      MethodInstaller.InstallOperation(new Ocl_Less());
      MethodInstaller.InstallOperation(new Ocl_LessEQ());
      MethodInstaller.InstallOperation(new Ocl_Mod());
      MethodInstaller.InstallOperation(new Ocl_not());
      MethodInstaller.InstallOperation(new Ocl_NotEmpty());
      MethodInstaller.InstallOperation(new Ocl_NotEqual());
      MethodInstaller.InstallOperation(new Ocl_OclAsType());
      MethodInstaller.InstallOperation(new Ocl_or());
      MethodInstaller.InstallOperation(new Ocl_orderDescending());
      MethodInstaller.InstallOperation(new Ocl_orderby());
      MethodInstaller.InstallOperation(new Ocl_OrderGeneric());
      MethodInstaller.InstallOperation(new Ocl_reject());
      MethodInstaller.InstallOperation(new Ocl_SQLLike());
      MethodInstaller.InstallOperation(new Ocl_SQLLikeCaseInsensitive());
      MethodInstaller.InstallOperation(new Ocl_Select());
      MethodInstaller.InstallOperation(new Ocl_Size());
      MethodInstaller.InstallOperation(new Ocl_union());
      MethodInstaller.InstallOperation(new Ocl_collect());

      // Length, toLower and ToUpper derive from OclPsOperationBase and throw when evaluated in
      // memory, so they are registered only for the persistence-query type service.
      if (typeService is IOclPsService)
      {
        MethodInstaller.InstallOperation(new Ocl_Length());
        MethodInstaller.InstallOperation(new Ocl_toLower());
        MethodInstaller.InstallOperation(new Ocl_ToUpper());
      }

      // After the individual registrations, the static methods of OclPsStandardOperations are
      // handed to the installer.
      MethodInstaller.InstallStaticMethodsForType(typeof(OclPsStandardOperations));
    }
  }
}
