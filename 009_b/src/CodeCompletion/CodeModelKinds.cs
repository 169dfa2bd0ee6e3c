namespace CodeCompletion
{
  // Kinds the completion side (CodeCompletion) names for its own elements.

  /// <summary>
  /// Which member of a delegate type a DelegateMethod stands for: the constructor (Method),
  /// Invoke, or the asynchronous pair BeginInvoke and EndInvoke.
  /// </summary>
  public enum DelegateMethodKind
  {
    Method,
    Invoke,
    BeginInvoke,
    EndInvoke,
  }

  /// <summary>
  /// What a type name offered by IDEManager.AddCompletionItem is; each kind gets its own icon.
  /// </summary>
  public enum CompletionKind
  {
    Class,
    Enumeration,
    Interface,
    Record,
    Namespace,
  }

  /// <summary>
  /// Which members GetAllMembers and CollectMembers gather: None takes all; NonPrivate leaves
  /// out private ones; Events and Properties keep only the private add_/remove_ and get_/set_
  /// accessor methods; Inherited and Virtual are what the completion of overrides and of a
  /// type's members ask for.
  /// </summary>
  public enum LookupFlags
  {
    None,
    NonPrivate,
    Events,
    Properties,
    Inherited,
    Virtual,
    // The buffer editor's (012 BufferUtil, MemberFilter) names: the methods to implement are the
    // non-private members, the property accessors the private GET_/SET_ ones.
    Methods = NonPrivate,
    Accessors = Properties,
  }
}
