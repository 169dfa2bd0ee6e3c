namespace b
{
  using System;

  /// <summary>
  /// How serious a CompilerMessage is. ItemsCollection.GetHighestSeverity takes the largest
  /// number as the most serious, so Warning and Error follow the numbered levels in that order.
  /// </summary>
  public enum MessageSeverity
  {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Warning = 4,
    Error = 5,
  }

  /// <summary>
  /// What a CompilerMessage reports; the nodes attach parse errors.
  /// </summary>
  public enum MessageKind
  {
    Error = 0,
  }

  /// <summary>
  /// Flags of the parse in progress (TokenList.State), set and cleared around sections.
  /// </summary>
  [Flags]
  public enum ParserState
  {
    None = 0,
    InInvariants = 1,
  }
}
