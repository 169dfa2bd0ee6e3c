namespace Tokens
{
  /// <summary>
  /// The kinds of tokens the scanner (Scanning.Scanner) returns. Invalid is 0, so a default value
  /// means "no token"; the keywords follow the symbols; the names are the parsers' own.
  /// </summary>
  public enum TokenKind
  {
    Invalid,
    EndOfFile,
    Whitespace,
    NewLine,
    Comment,
    DocComment,
    Directive,
    Identifier,
    Number,
    StringLiteral,
    CharLiteral,
    /// <summary>(</summary>
    OpenParen,
    /// <summary>)</summary>
    CloseParen,
    /// <summary>[</summary>
    OpenBracket,
    /// <summary>]</summary>
    CloseBracket,
    /// <summary>,</summary>
    Comma,
    /// <summary>;</summary>
    Semicolon,
    /// <summary>:</summary>
    Colon,
    /// <summary>:=</summary>
    Assign,
    /// <summary>.</summary>
    Dot,
    /// <summary>..</summary>
    DotDot,
    /// <summary>^</summary>
    Caret,
    /// <summary>@</summary>
    At,
    /// <summary>=</summary>
    Equal,
    /// <summary>&lt;&gt;</summary>
    NotEqual,
    /// <summary>&lt;</summary>
    LessThan,
    /// <summary>&gt;</summary>
    GreaterThan,
    /// <summary>&lt;=</summary>
    LessOrEqual,
    /// <summary>&gt;=</summary>
    GreaterOrEqual,
    /// <summary>+</summary>
    Plus,
    /// <summary>-</summary>
    Minus,
    /// <summary>*</summary>
    Asterisk,
    /// <summary>/</summary>
    Slash,
    /// <summary>&amp;</summary>
    Ampersand,
    /// <summary>?</summary>
    Question,
    /// <summary>-&gt;</summary>
    Arrow,
    /// <summary>+=</summary>
    PlusAssign,
    /// <summary>-=</summary>
    MinusAssign,
    // reserved words
    And,
    Array,
    As,
    Begin,
    Case,
    Class,
    Const,
    Constructor,
    Div,
    Do,
    Downto,
    Else,
    End,
    Except,
    Finalization,
    Finally,
    For,
    Function,
    If,
    Implementation,
    In,
    Inherited,
    Initialization,
    Interface,
    Is,
    Library,
    Method,
    Mod,
    Namespace,
    Nil,
    Not,
    Of,
    Operator,
    Or,
    Out,
    Packed,
    Procedure,
    Property,
    Raise,
    Record,
    Repeat,
    Set,
    Shl,
    Shr,
    Then,
    To,
    Try,
    Type,
    Unit,
    Until,
    Uses,
    Var,
    While,
    With,
    Xor,
    // words that are keywords only where the grammar expects them (soft keywords)
    Abstract,
    Aspect,
    Assembly,
    Async,
    Await,
    Break,
    By,
    Continue,
    Delegate,
    Deprecated,
    Desc,
    Asc,
    Distinct,
    Dynamic,
    Each,
    Empty,
    Ensure,
    Enum,
    Event,
    Exit,
    Extension,
    External,
    False,
    Finalizer,
    Flags,
    From,
    Future,
    Global,
    Group,
    Index,
    Into,
    Invariants,
    Join,
    Locking,
    Loop,
    Matching,
    Module,
    Nested,
    New,
    Nullable,
    On,
    Order,
    Parallel,
    Params,
    Partial,
    Pinned,
    Platform,
    Private,
    Protected,
    Public,
    Published,
    Queryable,
    Reference,
    Require,
    Result,
    Reverse,
    Sealed,
    Select,
    Self,
    Sequence,
    Skip,
    Static,
    Step,
    Take,
    Target,
    Source,
    True,
    Typeof,
    Unsafe,
    Using,
    Where,
    Yield
  }
}
