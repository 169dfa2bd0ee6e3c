/// <summary>
/// What the preprocessor engine reports to its session (Session.OnEngineEvent turns each into a
/// compiler message).
/// </summary>
public enum EngineEventKind
{
    None,
    MissingEndIf,
    UnmatchedEndIf,
    InvalidDirective,
    InvalidExpression,
    InvalidSymbol,
    UnknownDirective,
    Message,
    Error,
    Warning,
    Hint,
    CustomError,
    IncludeNotFound,
    RecursiveInclude,
    InvalidInclude,
    UnsafeNotAllowed,
    UnterminatedString,
    InvalidSetting,
}
