/*
 * Builds the full query-language symbol table. It first installs the persistence-query subset
 * through TBoldDefaultOclPsSymbolFactory, then adds the operations that subset lacks, among them
 * concat, pad, subString, maxLength and strToInt, whose Evaluate methods run in memory. After the
 * individual operations it installs the query methods from OclMethodInstaller, the installer's
 * type methods, and the static methods of OclStandardOperations and System.Math.
 * TBoldDefaultActionLanguageSymbolFactory builds on this table.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using System;
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;
  using Eco.Services;

  public class TBoldDefaultOclSymbolFactory
  {
    public static void InstallSymbols(ITypeService typeService, IEcoTypeSystem typeSystem, OclTypeMethodInstaller MethodInstaller)
    {
      // Installs the persistence-query subset first, so everything it registers is also part of
      // this table. Because the same typeService is passed on, Length, toLower and ToUpper appear
      // here only when that service is an IOclPsService.
      TBoldDefaultOclPsSymbolFactory.InstallSymbols(typeService, typeSystem, MethodInstaller);
      MethodInstaller.InstallOperation(new Ocl_AllInstancesAtTime());
      MethodInstaller.InstallOperation(new Ocl_AllLoadedObjects());
      MethodInstaller.InstallOperation(new Ocl_AllSubClasses());
      MethodInstaller.InstallOperation(new Ocl_AllSuperTypes());
      MethodInstaller.InstallOperation(new Ocl_Append());
      MethodInstaller.InstallOperation(new Ocl_AsBag());
      MethodInstaller.InstallOperation(new Ocl_AsOrderedSet());
      MethodInstaller.InstallOperation(new Ocl_AsSequence());
      MethodInstaller.InstallOperation(new Ocl_AsSet());
      MethodInstaller.InstallOperation(new Ocl_asString());
      MethodInstaller.InstallOperation(new Ocl_AssociationEnds());
      MethodInstaller.InstallOperation(new Ocl_at());
      MethodInstaller.InstallOperation(new Ocl_AtTime());
      MethodInstaller.InstallOperation(new Ocl_Attributes());
      MethodInstaller.InstallOperation(new Ocl_concat());
      MethodInstaller.InstallOperation(new Ocl_Constraints());
      MethodInstaller.InstallOperation(new Ocl_Count());
      MethodInstaller.InstallOperation(new Ocl_EmptyList());
      MethodInstaller.InstallOperation(new Ocl_excluding());
      MethodInstaller.InstallOperation(new Ocl_Existing());
      MethodInstaller.InstallOperation(new Ocl_IsNew());
      MethodInstaller.InstallOperation(new Ocl_ExternalId());
      MethodInstaller.InstallOperation(new Ocl_ObjectFromExternalId());
      MethodInstaller.InstallOperation(new Ocl_FilterOnType());
      MethodInstaller.InstallOperation(new Ocl_first());
      MethodInstaller.InstallOperation(new Ocl_FormatDateTime());
      MethodInstaller.InstallOperation(new Ocl_Format());
      MethodInstaller.InstallOperation(new Ocl_if());
      MethodInstaller.InstallOperation(new Ocl_IncludesAll());
      MethodInstaller.InstallOperation(new Ocl_Including());
      MethodInstaller.InstallOperation(new Ocl_IndexOf());
      MethodInstaller.InstallOperation(new Ocl_last());
      MethodInstaller.InstallOperation(new Ocl_Let());
      // maxLength reads the declared Length of the attribute behind a string property, and yields
      // int.MaxValue when the operand is not a property backed by an attribute.
      MethodInstaller.InstallOperation(new Ocl_MaxLength());
      MethodInstaller.InstallOperation(new Ocl_ObjectTimeStamp());
      MethodInstaller.InstallOperation(new Ocl_oclGetStates());
      MethodInstaller.InstallOperation(new Ocl_oclSingleton());
      MethodInstaller.InstallOperation(new Ocl_oclGetTriggers());
      MethodInstaller.InstallOperation(new Ocl_oclIsInState());
      MethodInstaller.InstallOperation(new Ocl_oclIsKindOf());
      MethodInstaller.InstallOperation(new Ocl_OclIsTypeOf());
      MethodInstaller.InstallOperation(new Ocl_OclType());
      // pad prepends the third argument until the string reaches the given length, then keeps the
      // rightmost characters. For example, pad('7', 4, 'ab') builds 'abab7' and cuts it to 'bab7';
      // an empty pad string throws.
      MethodInstaller.InstallOperation(new Ocl_Pad());
      MethodInstaller.InstallOperation(new Ocl_PostPad());
      MethodInstaller.InstallOperation(new Ocl_Prepend());
      MethodInstaller.InstallOperation(new Ocl_RegExpMatch());
      MethodInstaller.InstallOperation(new Ocl_safeCast());
      MethodInstaller.InstallOperation(new Ocl_StrToDate());
      MethodInstaller.InstallOperation(new Ocl_StrToDateTime());
      // strToInt passes 0 to EcoSupport.StrToIntDef as the default result.
      MethodInstaller.InstallOperation(new Ocl_strToInt());
      MethodInstaller.InstallOperation(new Ocl_StrToTime());
      MethodInstaller.InstallOperation(new Ocl_SubSequence());
      // subString uses 1-based inclusive positions, so subString('abcdef', 2, 4) gives 'bcd'. An
      // end past the string is clipped, and a start past the end or an end before the start gives
      // an empty string.
      MethodInstaller.InstallOperation(new Ocl_SubString());
      MethodInstaller.InstallOperation(new Ocl_SuperTypes());
      MethodInstaller.InstallOperation(new Ocl_SymmetricDifference());
      MethodInstaller.InstallOperation(new Ocl_TaggedValue());
      MethodInstaller.InstallOperation(new Ocl_TimeStampToTime());
      MethodInstaller.InstallOperation(new Ocl_TimeToTimeStamp());
      MethodInstaller.InstallOperation(new Ocl_TypeName());
      MethodInstaller.InstallOperation(new Ocl_xor());

      MethodInstaller.InstallOperation(new At0());
      MethodInstaller.InstallOperation(new IndexOf0());
      MethodInstaller.InstallOperation(new DateTimeTime());
      MethodInstaller.InstallOperation(new DateTimeDate());
      MethodInstaller.InstallOperation(new TimeSpanSum());
      MethodInstaller.InstallOperation(new Ocl_GroupBy());
      OclMethodInstaller.InstallQueryMethods(typeService, typeSystem);
      MethodInstaller.InstallTypeMethods();
      MethodInstaller.InstallStaticMethodsForType(typeof(Eco.Ocl.Support.OclStandardOperations));
      MethodInstaller.InstallStaticMethodsForType(typeof(System.Math));

    }
  }
}
