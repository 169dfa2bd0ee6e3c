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
  }
}
