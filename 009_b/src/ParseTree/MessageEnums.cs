namespace ParseTree
{
  using System;

  /// <summary>
  /// How serious a CompilerMessage is; the parse nodes pass it with each report (the files name
  /// it ErrorLevel, ErrorPlacement, ErrorSeverity, MessageLevel, ErrorPosition, ParseSeverity,
  /// SyntaxError, ErrorLocation, ErrorFlags, ErrorKind and IssueSeverity too). ItemsCollection.GetHighestSeverity
  /// takes the largest number as the most serious.
  /// </summary>
  public enum MessageSeverity
  {
    Value0 = 0,
    None = Value0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    // Named by the try statement's reports (IssueSeverity); their numbers are not known.
    Warning = 4,
    Error = 5,
  }

  /// <summary>
  /// What a CompilerMessage reports (the files name it MessageCategory, DiagnosticKind,
  /// ErrorCategory, ParseErrorKind and IssueKind too, and CompilationUnit MessageSeverity). Error and the
  /// numbered kinds are those CompilationUnit reports (an index error, an unreadable image,
  /// assembly or cache); the named ones follow, their numbers not known.
  /// </summary>
  public enum MessageKind
  {
    Error = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Warning,
    Fatal,
    Syntax,
    Parser,
    Lexer,
    Semantic,
    UnexpectedEndOfFile,
    ExpressionExpected,
  }

  /// <summary>
  /// Flags of the parse in progress (TokenList.State and Flags; the nodes name them ParserFlags
  /// and ParserOptions too), set and cleared around the parts they govern. Bit 2 keeps a "::"
  /// from separating a name. DisableColon (DisallowColon, NoColonAccess) and DisableRange keep a
  /// case label's ":" and ".." from being read into its expression; the numbers of the named
  /// flags after InInvariants are not known.
  /// </summary>
  [Flags]
  public enum ParserState
  {
    None = 0,
    InInvariants = 1,
    DisableColon = 4,
    DisableRange = 8,
    InSetConstructor = 16,
    TypeOnly = 32,
    DisallowGenerics = 64,
  }
}
