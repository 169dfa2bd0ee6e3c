namespace CodeCompletion
{
  /// <summary>
  /// A property's declaration node as its accessor methods (CodeCompletion.AccessorMethod) read it: a
  /// ParseTree.PropertyDeclaration, or a ParseTree.IndexerDeclaration, the property a class body declares (with
  /// or without index parameters).
  /// </summary>
  public interface PropertyDeclaration : ParseTree.IAccessorInfo
  {
    /// <summary>The index parameter at the position.</summary>
    ParseTree.Parameter GetParameter(int index);

    /// <summary>The property's name as written.</summary>
    ParseTree.QualifiedName Code { get; }

    /// <summary>The property's name as written (Code).</summary>
    ParseTree.QualifiedName Identifier { get; }

    /// <summary>The property's type as written.</summary>
    ParseTree.IReturnReference TypeNode { get; }

    /// <summary>The attribute sections written before the property.</summary>
    ParseTree.AttributeSectionCollection Attributes { get; }
  }
}
