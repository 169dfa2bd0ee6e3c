/*
 * Supplies the CodeDom provider for this language: one generator object, given at construction, is
 * returned as the generator and, cast, as the compiler. The extension "pas", the case-insensitive
 * option and the converters for member and type attributes are fixed values.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection;

namespace BranoMex.Prirara.CodeDom
{
  public class PriraraCodeProvider : CodeDomProvider
  {
    /// <summary>
    /// Shared by CreateCompiler and CreateGenerator, so both hand back this same instance.
    /// </summary>
    private ICodeGenerator mGenerator;

    private string GetFileExtension()
    {
      return "pas";
    }

    private LanguageOptions GetLanguageOptions()
    {
      return LanguageOptions.CaseInsensitive;
    }

    protected PriraraCodeProvider(ICodeGenerator aGenerator)
    {
      mGenerator = aGenerator;
    }

    public PriraraCodeProvider() : this(new global::Compilation.PriraraCodeGenerator())
    {
    }

    public override ICodeCompiler CreateCompiler()
    {
      return (ICodeCompiler)mGenerator;
    }

    public override ICodeGenerator CreateGenerator()
    {
      return mGenerator;
    }

    public override TypeConverter GetConverter(Type aType)
    {
      if (aType == typeof(MemberAttributes))
        return global::ParseTree.MemberAttributesConverter.Instance;

      if (aType == typeof(TypeAttributes))
        return global::ParseTree.TypeAttributesConverter.Instance;

      return base.GetConverter(aType);
    }

    public override string FileExtension
    {
      get { return GetFileExtension(); }
    }

    public override LanguageOptions LanguageOptions
    {
      get { return GetLanguageOptions(); }
    }
  }
}
