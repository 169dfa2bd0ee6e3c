namespace CodeCompletion
{
  /// <summary>
  /// How a completion request is made; SymbolContext.Options carries them. Qualified: the name
  /// being completed follows a qualifier ("a.b").
  /// </summary>
  [System.Flags]
  public enum CompletionOptions
  {
    Qualified = 1,
  }
}
