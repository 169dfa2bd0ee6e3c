namespace ParseTree
{
  // Kinds the parse tree's files name. The ValueN members are the placeholders the files use
  // (ValueN = N); the named ones are the names the callers use, their numbers not known.

  /// <summary>How QualifiedName reads a dotted name: Default, or AllowWildcard for "Name.*".</summary>
  public enum QualifiedNameMode
  {
    Value0 = 0,
    Default = 1,
    AllowWildcard = 2,
  }

  /// <summary>Which members a static lookup of a global type collects.</summary>
  public enum LookupKind
  {
    Value0 = 0,
    Value7 = 7,
  }

  /// <summary>How an argument list matched a signature.</summary>
  public enum MatchKind
  {
    Value0 = 0,
    Value1 = 1,
  }

  /// <summary>
  /// What an attribute section names as its target (Value1..Value5 for the target keywords);
  /// Flag is a bit above the targets, set on the target when the section names one explicitly.
  /// </summary>
  [System.Flags]
  public enum AttributeTarget
  {
    None = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Flag = 128,
  }

  /// <summary>A modifier written before a declaration.</summary>
  public enum ModifierKind
  {
    None,
    Static,
    Partial,
  }
}
