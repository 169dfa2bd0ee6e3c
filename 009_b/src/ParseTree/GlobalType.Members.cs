namespace ParseTree
{
  using CoreModel;

  /// <summary>
  /// A namespace-level constant (an enum value, a unit's constant declaration) as the compiler's
  /// lookups hand it out (GlobalType.GetConst): a ConstantSymbol standing for the code model's
  /// element (Element), with its name, declaring type and type; its value when the element's
  /// value evaluates to a constant.
  /// </summary>
  public sealed class GlobalConstant : ConstantSymbol
  {
    public GlobalConstant(IConstant element)
    {
      Element = element;
      Name = element.RawName;
      DeclaringType = element.DeclaringType;
      IsStatic = true;
      CodeCompletion.EnumValueMember enumValue = element as CodeCompletion.EnumValueMember;
      if (enumValue != null)
        FieldType = enumValue.ResolvedType;
      CodeCompletion.ConstantReference constant = element as CodeCompletion.ConstantReference;
      if (constant != null)
      {
        FieldType = constant.ResolvedType;
        CodeModel.ConstantInitializer value = constant.ResolvedValue as CodeModel.ConstantInitializer;
        if (value != null)
          Value = value.Value;
      }
    }

    /// <summary>The code model's constant the symbol stands for.</summary>
    public IConstant Element { get; private set; }
  }

  /// <summary>
  /// A namespace-level variable as the compiler's lookups hand it out (GlobalType.GetStaticVar):
  /// a FieldSymbol standing for the code model's element (Element), with its name, declaring
  /// type, type and static flag.
  /// </summary>
  public sealed class GlobalVariable : FieldSymbol
  {
    public GlobalVariable(IPropertyElement element)
    {
      Element = element;
      Name = element.Name;
      DeclaringType = element.DeclaringType;
      IsStatic = element.IsStatic;
      FieldType = element.PropertyType;
    }

    /// <summary>The code model's variable the symbol stands for.</summary>
    public IPropertyElement Element { get; private set; }
  }
}
