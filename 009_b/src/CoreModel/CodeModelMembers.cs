namespace CoreModel
{
  using System;
  using System.ComponentModel;

  // The code model's member contracts: the members their implementing elements share. They name
  // the parse tree (ParseTree), so they stay with it.

  /// <summary>What parameters belong to: a member or a property.</summary>
  public interface IParameterOwner
  {
    int ParameterCount { get; }
    IParameter GetParameter(int index);
  }

  /// <summary>
  /// What the code model's method elements (CodeCompletion.ICodeElement) tell beyond the compiler's method
  /// (MethodSymbol, which the first commit's code names Member: every element is one).
  /// </summary>
  public interface IMemberElement : IParameterOwner
  {
    object Tag { get; }
    EditorBrowsableState BrowsableState { get; }
    TypeReference DeclaringType { get; }
    ParseTree.CodeDocument Document { get; }
    ObsoleteAttribute ObsoleteInfo { get; }
    int ParameterCount { get; }
    IParameter GetParameter(int index);
  }

  /// <summary>A field-like member: field, enum value or member of an anonymous class.</summary>
  public interface IVariable
  {
    object Tag { get; }
    string UpperName { get; }
    EditorBrowsableState BrowsableState { get; }
    TypeReference DeclaringType { get; }
    Category MemberKind { get; }
    Visibility Visibility { get; }
    ObsoleteAttribute ObsoleteInfo { get; }
    bool IsStatic { get; }
    bool IsVirtual { get; }
    bool IsAbstract { get; }
    bool IsHidden { get; }
    bool IsMember { get; }
  }

  /// <summary>A constant value member (an enum value).</summary>
  public interface IConstant : IVariable
  {
    /// <summary>The name as written.</summary>
    string RawName { get; }
    /// <summary>The hash of the upper-case name, which the global constants are searched by first.</summary>
    int NameHash { get; }
    /// <summary>The document the constant is declared in.</summary>
    ParseTree.CodeDocument Document { get; }
  }

  /// <summary>
  /// A property of a type as the code model holds it (parsed, or made for a delegate or the
  /// instance): the compiler's property (CoreModel.IProperty: ReadMethod is its ReadAccessor,
  /// ImplementedAccessor its write accessor, ConstAccessor) with what the code model reads on it.
  /// </summary>
  public interface IPropertyElement : IProperty, IParameterOwner
  {
    object Tag { get; }
    string Name { get; }
    string UpperName { get; }
    string Documentation { get; }
    int Index { get; }
    int Order { get; }
    Category SymbolKind { get; }
    AccessLevel Accessibility { get; }
    TypeReference DeclaringType { get; }
    TypeReference PropertyType { get; }
    IParameter Result { get; }
    Member ReadAccessor { get; }
    Member ConstAccessor { get; }
    bool CanRead { get; }
    bool CanWrite { get; }
    bool IsStatic { get; }
    bool IsClassMember { get; }
    bool IsVisible { get; }
    bool IsInvalid { get; }
    ObsoleteAttribute ObsoleteInfo { get; }
    int ParameterCount { get; }
    IParameter GetParameter(int index);
    ParseTree.SyntaxNode Node { get; }
    ParseTree.CodeDocument Document { get; }
  }

  /// <summary>The names the global type and the member descriptions read on a property.</summary>
  public static class PropertyNames
  {
    extension(MethodList list)
    {
      /// <summary>Adds a code model method (every CodeCompletion.IMethod is a MethodSymbol), as GlobalType's lookups fill a list.</summary>
      public void Add(CodeCompletion.IMethod method) { list.Add((MethodSymbol)method); }
    }

    extension(IPropertyElement property)
    {
      /// <summary>The upper-case name the lookups compare (UpperName).</summary>
      public string NormalizedName { get { return property.UpperName; } }

      /// <summary>The declared access (Accessibility).</summary>
      public AccessLevel Visibility { get { return property.Accessibility; } }
    }

  }
}
