namespace a
{
  /// <summary>
  /// A property's declaration node as its accessor methods (a.AccessorMethod) read it: a
  /// b.PropertyDeclaration, or a b.IndexerDeclaration, the property a class body declares (with
  /// or without index parameters).
  /// </summary>
  public interface PropertyDeclaration : b.IAccessorInfo
  {
    /// <summary>The index parameter at the position.</summary>
    b.Parameter GetParameter(int index);

    /// <summary>The property's name as written.</summary>
    b.QualifiedName Code { get; }

    /// <summary>The property's name as written (Code).</summary>
    b.QualifiedName Identifier { get; }

    /// <summary>The property's type as written.</summary>
    b.IReturnReference TypeNode { get; }

    /// <summary>The attribute sections written before the property.</summary>
    b.AttributeSectionCollection Attributes { get; }
  }
}
