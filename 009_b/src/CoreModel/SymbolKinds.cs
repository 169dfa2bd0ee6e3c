namespace CoreModel
{
  // Kinds of the code model's symbol layer that only the code model (009) names; the compiler's
  // own symbol model in this namespace lives in 010.

  /// <summary>
  /// How a symbol lookup ended: found, not there, or stopped by a failed resolution (Error is
  /// the name CodeCompletionProvider's interface and intrinsic lookups (LookupWithInterfaces, ResolveIntrinsic) give the same outcome, which their callers
  /// read as Failed).
  /// </summary>
  public enum LookupOutcome
  {
    NotFound,
    Found,
    Failed,
    Error = Failed,
  }

  /// <summary>
  /// The kind of member a completion or hint entry shows.
  /// </summary>
  public enum Category
  {
    Constant,
    EnumValue,
    Event,
    Field,
    Method,
    Parameter,
    Property,
    Reference,
    Result,
  }
}
