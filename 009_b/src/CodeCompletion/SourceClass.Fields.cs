namespace CodeCompletion
{
  using ParseTree;
  using CoreModel;

  // The fields of a source type as the compiler's lookups (HasVar/GetVar) find them: the type's
  // FieldMember elements, handed out as field symbols standing for them; its enum values and
  // constants as constants (HasConst/GetConst), as a namespace's are (GlobalConstant).
  public partial class SourceClass
  {
    private FieldMember FindField(string upperName, bool isStatic)
    {
      foreach (object member in Members)
      {
        FieldMember field = member as FieldMember;
        if (field != null && field.IsStatic == isStatic && field.UpperName == upperName)
          return field;
      }
      return null;
    }

    public override bool HasVar(TypeFindMethodsMask aBindingContext, string aName)
    {
      return FindField(aName, false) != null;
    }

    public override FieldSymbol GetVar(TypeFindMethodsMask aBindingContext, string aName)
    {
      FieldMember field = FindField(aName, false);
      return field != null ? new SourceField(field) : null;
    }

    public override bool HasStaticVar(TypeFindMethodsMask aBindingContext, string aName)
    {
      return FindField(aName, true) != null;
    }

    public override FieldSymbol GetStaticVar(TypeFindMethodsMask aBindingContext, string aName)
    {
      FieldMember field = FindField(aName, true);
      return field != null ? new SourceField(field) : null;
    }

    public override bool HasConst(TypeFindMethodsMask aBindingContext, string aName)
    {
      return GetConst(aBindingContext, aName) != null;
    }

    public override ConstantSymbol GetConst(TypeFindMethodsMask aBindingContext, string aName)
    {
      foreach (object member in Members)
      {
        EnumValueMember value = member as EnumValueMember;
        if (value != null && value.UpperName == aName)
          return new GlobalConstant(value);
        ConstantReference constant = member as ConstantReference;
        if (constant != null && Helpers.ToUpperFast(constant.ShortName) == aName)
          return new GlobalConstant(constant);
      }
      return null;
    }
  }

  /// <summary>
  /// A field of a source type as the compiler's lookups hand it out: a FieldSymbol standing for
  /// the code model's element (Element), with its name, declaring type, type and static flag.
  /// </summary>
  public sealed class SourceField : FieldSymbol, ISourceElement
  {
    public SourceField(FieldMember element)
    {
      Element = element;
      Name = element.RawName;
      DeclaringType = element.DeclaringType;
      IsStatic = element.IsStatic;
      FieldType = element.ResolvedType;
    }

    /// <summary>The code model's field the symbol stands for.</summary>
    public FieldMember Element { get; private set; }

    // Its element's source (what go to definition navigates to: the field's name).
    bool ISourceElement.IsExternal() { return ((ISourceElement)Element).IsExternal(); }
    SyntaxNode ISourceElement.Node { get { return Element.Node; } }
    string ISourceElement.SourceText { get { return Element.SourceText; } }
  }
}
