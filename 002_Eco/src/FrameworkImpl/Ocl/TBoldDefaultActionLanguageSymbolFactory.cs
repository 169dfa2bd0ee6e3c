/*
 * Registers the action-language symbols. It first installs every query symbol through
 * TBoldDefaultOclSymbolFactory, then adds operations for create, delete, statement sequences, list
 * changes, assignment and setting to null, and finally the non-query methods.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.Services;
  using Eco.UmlRt;

  public class TBoldDefaultActionLanguageSymbolFactory
  {
    public static void InstallSymbols(ITypeService typeService, IEcoTypeSystem typeSystem, OclTypeMethodInstaller MethodInstaller)
    {
      // Runs first, so everything the query language registers is also available in the action
      // language.
      TBoldDefaultOclSymbolFactory.InstallSymbols(typeService, typeSystem, MethodInstaller);

      MethodInstaller.InstallOperation(new Ocl_Create());
      MethodInstaller.InstallOperation(new Ocl_Delete());
      MethodInstaller.InstallOperation(new Ocl_StatementSequence());
      MethodInstaller.InstallOperation(new Ocl_ListAdd());
      MethodInstaller.InstallOperation(new Ocl_ListClear());
      MethodInstaller.InstallOperation(new Ocl_ListRemove());
      MethodInstaller.InstallOperation(new Ocl_ListRemoveAt());
      MethodInstaller.InstallOperation(new OclAssign());
      MethodInstaller.InstallOperation(new OclSetToNull());

      OclMethodInstaller.InstallNonQueryMethods(typeService, typeSystem);

    }
  }
}
