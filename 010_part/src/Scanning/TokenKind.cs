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
    /// <summary>&lt; opening a generic argument list (the code model's parser tells it from LessThan)</summary>
    OpenGeneric,
    // literal and token forms the code model (009) tells apart; the scanner returns Number,
    // CharLiteral, Identifier and Directive for them
    HexLiteral,
    RealLiteral,
    CharCode,
    EscapedIdentifier,
    ExternalSourceDirective,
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
    Yield,
    // further soft keywords the code model's parser reads
    Add,
    Remove,
    Read,
    Write,
    Default,
    Destructor,
    Final,
    Implements,
    Implies,
    Let,
    Locked,
    Old,
    Override,
    Reintroduce,
    Virtual,
    Strict,
    Stdcall,
    Cdecl,
    Safecall,
    SizeOf,
    EqualsKeyword,
    Object,
    String,
    // words the code model's parser asks for by their role; the scanner returns Identifier
    Create,
    GenericKeyword,
    IntegerKeyword,
    WordKeyword,
    ByteKeyword,
    ContextKeyword,
    AccessHint,
    /// <summary>forward (a method header whose body follows later; 009's MethodHeaderNode)</summary>
    Forward,
    /// <summary>:: (a name separator the code model's TypeNameNode reads; the scanner reads two colons)</summary>
    DoubleColon,
    // the code model's (009) kinds whose words its code does not show (its own numbers, ValueN);
    // kinds of their own that the scanner never returns, until a caller shows the word
    Value12, Value21, Value28, Value39, Value40, Value55, Value73, Value74, Value75, Value76, Value80, Value82, Value83, Value85, Value88, Value93, Value100, Value104, Value105, Value106, Value112, Value114, Value115, Value116, Value119, Value124, Value125, Value126, Value132, Value137, Value147, Value150, Value154, Value157, Value169, Value172, Value174, Value178,
    // directive words the code model's completion asks a declaration for ("iterator;", "notify;", "readonly;") and 'has' of a generic constraint
    Iterator, Notify, Readonly, Has,
    // the parsers' kinds the scanner does not return yet: a placeholder part of a qualified
    // name, an attribute's opening token other than '[', a constructor's name
    Placeholder, AttributeStart, ConstructorName,
    // !n and !!n: a type's and a method's type parameter by number (CompilerHost's type-name parser)
    TypeParameterRef, MethodTypeParameterRef,

    // the code model's (009) names for the kinds above
    None = Invalid,
    LineBreak = NewLine,
    LineComment = Comment,
    CommentLine = Comment,
    CommentBlock = Comment,
    OpenParenthesis = OpenParen,
    OpenRound = OpenParen,
    CloseParenthesis = CloseParen,
    CloseRound = CloseParen,
    OpenSquare = OpenBracket,
    Less = LessThan,
    Greater = GreaterThan,
    AddAssign = PlusAssign,
    SubtractAssign = MinusAssign,
    IntegerLiteral = Number,
    FloatLiteral = RealLiteral,
    CharCodeLiteral = CharCode,
    KeywordNil = Nil,
    KeywordTrue = True,
    KeywordFalse = False,
    TypeOf = Typeof,
    Equals = EqualsKeyword,
    // the compiler's parsers' names (DeclarationParser, ParseHelpers, ExpressionParser2)
    EOF = EndOfFile,
    Period = Dot,
    // CastParser: a word the scanner reads as an identifier, whose keyword kind is the engine's KeywordToken
    SoftKeyword = Identifier,
    // MemberResolver2: the address-of operator @ (a method reference follows)
    AddressOf = At,
    // the editor's completion window (012 CompletionSet): the comment forms and the parts of a
    // string, which it tests as the ranges LineComment..DocComment and StringStart..StringEnd
    BlockComment = Comment,
    BraceComment = Comment,
    StringStart = StringLiteral,
    StringText = StringLiteral,
    StringEnd = StringLiteral,
    Literal = StringLiteral
  }

  /// <summary>
  /// The groups a code-model parser sorts tokens into (TokenItem.Category): None holds what
  /// carries no code (whitespace, line breaks, comments, directives). The ValueN names are the
  /// code model's.
  /// </summary>
  public enum TokenCategory
  {
    None,
    Keyword,
    Parenthesis,
    Identifier,
    String,
    Operator,
    Number,
    Bracket,
    Value0 = None,
    Value1 = Keyword,
    Value2 = Parenthesis,
    Value3 = Identifier,
    Value4 = String,
    Value5 = Operator,
    Value6 = Number,
    Value7 = Bracket
  }
}
