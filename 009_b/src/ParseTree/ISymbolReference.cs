namespace ParseTree
{
  using System;
  using System.ComponentModel;

  /// <summary>
  /// A name in the source that refers to a symbol (a part of a dotted or generic name, a type
  /// name): what its implementers (GenericNameSymbol, TypeReferenceSymbol, IdentifierSymbol) all
  /// give. A type argument is the type it names.
  /// </summary>
  public interface ISymbolReference
  {
    object Tag { get; }
    string RawName { get; }
    string ShortName { get; }
    string SourceText { get; }
    CoreModel.Category Kind { get; }
    CoreModel.AccessLevel Accessibility { get; }
    EditorBrowsableState BrowsableState { get; }
    ObsoleteAttribute ObsoleteInfo { get; }
    CoreModel.TypeReference DeclaringCodeType { get; }
    bool IsAccessible { get; }
    bool IsEmittable { get; }
    bool IsImplicit { get; }
    bool IsStaticMember { get; }
    int GenericArity { get; }
    CoreModel.TypeReference GetTypeArgument(int index);
  }
}
