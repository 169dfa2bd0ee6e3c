namespace b {
  using System;
  using System.Collections.Generic;
  using Contexts;

  /// <summary>
  /// Diagnostic codes fall into two numbered runs, 0 to 14 and 100 to 208; the gap between them
  /// carries no members, so a cast from an int in that gap gives an unnamed value.
  /// </summary>
  public enum MessageCode {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
    Value100 = 100,
    Value101 = 101,
    Value102 = 102,
    Value103 = 103,
    Value104 = 104,
    Value105 = 105,
    Value106 = 106,
    Value107 = 107,
    Value108 = 108,
    Value109 = 109,
    Value110 = 110,
    Value111 = 111,
    Value112 = 112,
    Value113 = 113,
    Value114 = 114,
    Value115 = 115,
    Value116 = 116,
    Value117 = 117,
    Value118 = 118,
    Value119 = 119,
    Value120 = 120,
    Value121 = 121,
    Value122 = 122,
    Value123 = 123,
    Value124 = 124,
    Value125 = 125,
    Value126 = 126,
    Value127 = 127,
    Value128 = 128,
    Value129 = 129,
    Value130 = 130,
    Value131 = 131,
    Value132 = 132,
    Value133 = 133,
    Value134 = 134,
    Value135 = 135,
    Value136 = 136,
    Value137 = 137,
    Value138 = 138,
    Value139 = 139,
    Value140 = 140,
    Value141 = 141,
    Value142 = 142,
    Value143 = 143,
    Value144 = 144,
    Value145 = 145,
    Value146 = 146,
    Value147 = 147,
    Value148 = 148,
    Value149 = 149,
    Value150 = 150,
    Value151 = 151,
    Value152 = 152,
    Value153 = 153,
    Value154 = 154,
    Value155 = 155,
    Value156 = 156,
    Value157 = 157,
    Value158 = 158,
    Value159 = 159,
    Value160 = 160,
    Value161 = 161,
    Value162 = 162,
    Value163 = 163,
    Value164 = 164,
    Value165 = 165,
    Value166 = 166,
    Value167 = 167,
    Value168 = 168,
    Value169 = 169,
    Value170 = 170,
    Value171 = 171,
    Value172 = 172,
    Value173 = 173,
    Value174 = 174,
    Value175 = 175,
    Value176 = 176,
    Value177 = 177,
    Value178 = 178,
    Value179 = 179,
    Value180 = 180,
    Value181 = 181,
    Value182 = 182,
    Value183 = 183,
    Value184 = 184,
    Value185 = 185,
    Value186 = 186,
    Value187 = 187,
    Value188 = 188,
    Value189 = 189,
    Value190 = 190,
    Value191 = 191,
    Value192 = 192,
    Value193 = 193,
    Value194 = 194,
    Value195 = 195,
    Value196 = 196,
    Value197 = 197,
    Value198 = 198,
    Value199 = 199,
    Value200 = 200,
    Value201 = 201,
    Value202 = 202,
    Value203 = 203,
    Value204 = 204,
    Value205 = 205,
    Value206 = 206,
    Value207 = 207,
    Value208 = 208,
    DeclarationList = Value151,
    QualifiedName = Value137,
    // Node kinds the callers name; their numbers among the ValueN members are not known, so they follow the last one.
    AngleBracket = 209,
    AnonymousMethodExpression = 210,
    AnonymousTypeExpression = 211,
    AnonymousTypeMember = 212,
    Argument = 213,
    ArgumentList = 214,
    ArgumentSeparator = 215,
    ArrayAccess = 216,
    ArrayIndex = 217,
    AssignTo = 218,
    AssignToCreate = 219,
    Attribute = 220,
    AttributeArguments = 221,
    AttributeUsage = 222,
    BaseCall = 223,
    BinaryExpression = 224,
    Block = 225,
    Bracket = 226,
    BracketNode = 227,
    BracketedValue = 228,
    BuiltinType = 229,
    Call = 230,
    CharLiteral = 231,
    ClassBlockNode = 232,
    ClassDeclaration = 233,
    Colon = 234,
    ColonNode = 235,
    Comma = 236,
    Comment = 237,
    ConditionalExpression = 238,
    ConstructorDeclaration = 239,
    DeRef = 240,
    DelegateDeclaration = 241,
    DelegateType = 242,
    DereferenceOp = 243,
    DocComment = 244,
    Dot = 245,
    DottedName = 246,
    Empty = 247,
    EnumDeclaration = 248,
    EventDeclaration = 249,
    ExceptBlock = 250,
    ExceptionHandler = 251,
    Expression = 252,
    FromClause = 253,
    GenericName = 254,
    GenericParameters = 255,
    GenericTypeName = 256,
    Group = 257,
    GroupByClause = 258,
    Identifier = 259,
    IfExpression = 260,
    IndexedElement = 261,
    Inherited = 262,
    InheritedCall = 263,
    InheritedExpression = 264,
    Interface = 265,
    InterfaceDeclaration = 266,
    InvariantsSection = 267,
    Invocation = 268,
    JoinClause = 269,
    Keyword = 270,
    KeywordExpression1 = 271,
    KeywordExpression2 = 272,
    KeywordTry = 273,
    KeywordTryExcept = 274,
    KeywordTryFinally = 275,
    LambdaExpression = 276,
    LetClause = 277,
    Literal = 278,
    LiteralNode = 279,
    MemberAccess = 280,
    MemberQualification = 281,
    MemberQualificationBlockStart = 282,
    MethodCall = 283,
    MethodImplementation = 284,
    Modifier = 285,
    ModifierExpression = 286,
    ModifierList = 287,
    Modifiers = 288,
    ModuleDeclaration = 289,
    Name = 290,
    NewArrayExpression = 291,
    NewExpression = 292,
    NilCoalescingOp = 293,
    ObjectCreation = 294,
    OpenParenthesis = 295,
    Operator = 296,
    OrderByClause = 297,
    Parameter = 298,
    ParameterList = 299,
    ParensValue = 300,
    Parenthesis = 301,
    ParenthesisNode = 302,
    ParenthesizedExpression = 303,
    PlusEquals = 304,
    PostfixExpression = 305,
    Procedure = 306,
    PropertyDeclaration = 307,
    Protected = 308,
    QueryExpression = 309,
    Question = 310,
    RangeNode = 311,
    Record = 312,
    RecordDeclaration = 313,
    SelectClause = 314,
    Semicolon = 315,
    SetConstructor = 316,
    SkipClause = 317,
    Skipped = 318,
    Special = 319,
    SpecialIdentifier = 320,
    Statement = 321,
    StatementList = 322,
    StringLiteral = 323,
    Symbol = 324,
    TakeClause = 325,
    Token = 326,
    TryBlock = 327,
    TypeAliasDeclaration = 328,
    TypeBody = 329,
    TypeCast = 330,
    TypeDeclaration = 331,
    TypeExpression = 332,
    TypeListClause = 333,
    TypeParameterKeyword = 334,
    TypeParameterList = 335,
    TypeParameterNode = 336,
    TypeSection = 337,
    UnaryExpression = 338,
    Unit = 339,
    VariableStatement = 340,
    WhereClause = 341,
    Whitespace = 342,
    ntExpression = 343,
    ntGetMessage = 344,
    ntMemberAccess = 345,
    ntMethodImpl = 346,
    ntParameters = 347,
    إ = 348,
    ᄝ = 349,
    ᄭ = 350,
    ᄲ = 351,
    㽵 = 352,
    㽼 = 353,
    㽽 = 354,
    㾈 = 355,
    㾝 = 356,
  }

  /// <summary>
  /// Read and write access are held separately, so a property can differ in how it may be read and
  /// written.
  /// </summary>
  public interface IPropertyFlags {
    bool IsEnabled { get; set; }
    BranoMex.Prirara.CodeModel.PropertyAccess ReadAccess { get; set; }
    BranoMex.Prirara.CodeModel.PropertyAccess WriteAccess { get; set; }
    bool IsStatic { get; set; }
    bool IsVirtual { get; set; }
    bool IsAbstract { get; set; }
    bool IsSealed { get; set; }
    bool IsOverride { get; set; }
    bool IsFinal { get; set; }
  }

  /// <summary>
  /// Block and the names below the ValueN members are named; the rest are known only by number, so
  /// code that tests these values relies on the numbers staying fixed. Value2 is the number of Block.
  /// </summary>
  public enum ScopeKind {
    Value0 = 0,
    Value1 = 1,
    Block = 2,
    Value2 = Block,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    // Scopes and access levels the callers name; their numbers are not known, so they follow the last one.
    Assembly = 7,
    AssemblyAndProtected = 8,
    AssemblyOrProtected = 9,
    Member = 10,
    None = 11,
    Private = 12,
    Property = 13,
    Protected = 14,
    ProtectedStatic = 15,
    Public = 16,
    Virtual = 17,
    グ = 18,
  }

  /// <summary>
  /// Every lookup returns a SourcePosition rather than a node, so a caller reads where a symbol is
  /// declared, not the symbol itself.
  /// </summary>
  public interface IUnitBuilder {
    void Reset();
    void AddSymbol(NamedSymbol symbol);
    /// <summary>
    /// force defaults to false, so a plain Complete() call is the unforced form.
    /// </summary>
    void Complete(bool force = false);
    void BindType(SyntaxNode node, string typeName);
    void BindMemberType(SyntaxNode node, string typeName, bool exactMatch);
    /// <summary>
    /// exactMatch, scope and recursive together narrow a search; the same three appear on the
    /// field, type, member and constant lookups so they can be combined the same way.
    /// </summary>
    SourcePosition FindLocal(string name, bool exactMatch, ScopeKind scope, bool recursive);
    SourcePosition FindField(string name, bool exactMatch, ScopeKind scope, bool recursive);
    /// <summary>
    /// Parameters are looked up within one method only, so no scope or recursion flag applies.
    /// </summary>
    SourcePosition FindParameter(MethodDeclaration method, string name);
    /// <summary>
    /// Type name and member name each carry their own exact-match flag, so one can be matched
    /// exactly and the other loosely.
    /// </summary>
    SourcePosition FindMember(string typeName, bool typeExact, string memberName, bool memberExact, ScopeKind scope, bool recursive);
    SourcePosition FindType(string typeName, bool typeExact, ScopeKind scope, bool recursive);
    /// <summary>
    /// Globals take no scope, since the search is not tied to one.
    /// </summary>
    SourcePosition FindGlobal(string memberName, bool memberExact, bool recursive);
    SourcePosition FindConstant(string name, bool exactMatch, ScopeKind scope, bool recursive);
    void Remove(SyntaxNode node);
    void SetFieldType(FieldNode field, string typeName);
    void Attach(SyntaxNode node, CodeContext context);
    int MapLine(int line);
    void AddComment(string text);
    void AddImport(string namespaceName, string alias);
  }

  public interface IReadOnlyState {
    bool IsReadOnly { get; }
  }

  public enum ElementKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
    Value15 = 15,
    Value16 = 16,
    Value17 = 17,
    Value18 = 18,
    Value19 = 19,
    // Directive kinds the callers name; their numbers are not known, so they follow the last one.
    Define = 20,
    Delphi = 21,
    Else = 22,
    EndExternalSource = 23,
    EndIf = 24,
    EndRegion = 25,
    ExternalSource = 26,
    ExternalSym = 27,
    Hint = 28,
    HppEmit = 29,
    If = 30,
    IfDef = 31,
    IfNDef = 32,
    IfOpt = 33,
    Include = 34,
    Message = 35,
    None = 36,
    Region = 37,
  }

  /// <summary>
  /// A source hands out its builder on request and raises Changed so listeners know to rebuild.
  /// </summary>
  public interface IBuildSource {
    IUnitBuilder GetBuilder();
    event ItemEventHandler Changed;
  }

  public delegate void ItemEventHandler(object sender, ItemEventArgs e);

  /// <summary>
  /// Invalid is -1 so that it lies outside the run of real operators, which starts at 0.
  /// </summary>
  public enum Operator {
    Invalid = -1,
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
    Value15 = 15,
    Value16 = 16,
    Value17 = 17,
    Value18 = 18,
    Value19 = 19,
    Value20 = 20,
    Value21 = 21,
    Value22 = 22,
    Value23 = 23,
    Value24 = 24,
    Value25 = 25,
    Value26 = 26,
    Value27 = 27,
    Value28 = 28,
    Value29 = 29,
    Value30 = 30,
    Value31 = 31,
    Value32 = 32,
    Value33 = 33,
    Value34 = 34,
    Value35 = 35,
    Value36 = 36,
    Value37 = 37,
    Value38 = 38,
    Value39 = 39,
    Value40 = 40,
    Value41 = 41,
    Value42 = 42,
    Value43 = 43,
    Value44 = 44,
    Value45 = 45,
    Value46 = 46,
    Value47 = 47,
    Value48 = 48,
    Value49 = 49,
    Value50 = 50,
    Value51 = 51,
    Value52 = 52,
    Value53 = 53,
    Value54 = 54,
    Value55 = 55,
    Value56 = 56,
    Value57 = 57,
    Value58 = 58,
    Value59 = 59,
    Value60 = 60,
    Value61 = 61,
    Value62 = 62,
    Value63 = 63,
    Value64 = 64,
    Value65 = 65,
    Value66 = 66,
    Value67 = 67,
    Value68 = 68,
    Value69 = 69,
    Value70 = 70,
    Value71 = 71,
    Value72 = 72,
    Value73 = 73,
    Value74 = 74,
    Value75 = 75,
    Value76 = 76,
    Value77 = 77,
    Value78 = 78,
    Value79 = 79,
    Value80 = 80,
    Value81 = 81,
    Value82 = 82,
    Value83 = 83,
    Value84 = 84,
    Value85 = 85,
    Value86 = 86,
    Value87 = 87,
    Value88 = 88,
    Value89 = 89,
    Value90 = 90,
    Value91 = 91,
    Value92 = 92,
    Value93 = 93,
    Value94 = 94,
    Value95 = 95,
    Value96 = 96,
    Value97 = 97,
    Value98 = 98,
    Value99 = 99,
    Value100 = 100,
    Value101 = 101,
    Value102 = 102,
    Value103 = 103,
    Value104 = 104,
    Value105 = 105,
    Value106 = 106,
    Value107 = 107,
    Value108 = 108,
    Value109 = 109,
    Value110 = 110,
    Value111 = 111,
    Value112 = 112,
    Value113 = 113,
    Value114 = 114,
    Value115 = 115,
    Value116 = 116,
    Value117 = 117,
    Value118 = 118,
    Value119 = 119,
    Value120 = 120,
    Value121 = 121,
    Value122 = 122,
    Value123 = 123,
    Value124 = 124,
    Value125 = 125,
    Value126 = 126,
    Value127 = 127,
    Value128 = 128,
    Value129 = 129,
    Value130 = 130,
    Value131 = 131,
    Value132 = 132,
    Value133 = 133,
    Value134 = 134,
    Value135 = 135,
    Value136 = 136,
    Value137 = 137,
    Value138 = 138,
    Value139 = 139,
    Value140 = 140,
    Value141 = 141,
    Value142 = 142,
    Value143 = 143,
    Value144 = 144,
    Value145 = 145,
    Value146 = 146,
    Value147 = 147,
    Value148 = 148,
    Value149 = 149,
    Value150 = 150,
    Value151 = 151,
    Value152 = 152,
    Value153 = 153,
    Value154 = 154,
    Value155 = 155,
    Value156 = 156,
    Value157 = 157,
    Value158 = 158,
    Value159 = 159,
    Value160 = 160,
    Value161 = 161,
    Value162 = 162,
    Value163 = 163,
    Value164 = 164,
    Value165 = 165,
    Value166 = 166,
    Value167 = 167,
    Value168 = 168,
    Value169 = 169,
    Value170 = 170,
    Value171 = 171,
    Value172 = 172,
    Value173 = 173,
    Value174 = 174,
    Value175 = 175,
    Value176 = 176,
    Value177 = 177,
    Value178 = 178,
    Value179 = 179,
    Value180 = 180,
    Value181 = 181,
    Value182 = 182,
    Value183 = 183,
    Value184 = 184,
    Value185 = 185,
    Value186 = 186,
    Value187 = 187,
    Value188 = 188,
    Value189 = 189,
    Value190 = 190,
    Value191 = 191,
    Value192 = 192,
    Value193 = 193,
    Value194 = 194,
    Value195 = 195,
    Value196 = 196,
    Value197 = 197,
    Value198 = 198,
    Value199 = 199,
    Value200 = 200,
    Value201 = 201,
    Value202 = 202,
    Value203 = 203,
    Value204 = 204,
    Value205 = 205,
    Value206 = 206,
    Value207 = 207,
    Value208 = 208,
    Value209 = 209,
    Value210 = 210,
    Value211 = 211,
    Value212 = 212,
    Value213 = 213,
    Value214 = 214,
    Value215 = 215,
    Value216 = 216,
    Value217 = 217,
    Value218 = 218,
    // Kinds the callers name; their numbers among the ValueN members are not known, so they follow the last one.
    AbstractMember = 219,
    Chr = 220,
    ClassPublic = 221,
    ConstAssembly = 222,
    ConstPrivate = 223,
    ConstProtected = 224,
    EnumPublic = 225,
    EventAssembly = 226,
    EventPrivate = 227,
    EventProtected = 228,
    ExtensionMethod = 229,
    InterfaceMember = 230,
    InterfacePublic = 231,
    Keyword = 232,
    Method = 233,
    Namespace = 234,
    None = 235,
    PrivateMethod = 236,
    Property = 237,
    PropertyAssembly = 238,
    PropertyPrivate = 239,
    PropertyProtected = 240,
    ReadOnlyProperty = 241,
    RecordPublic = 242,
    Snippet = 243,
    StaticMethod = 244,
    Template = 245,
    TypeParameter = 246,
    ᵾ = 247,
    㸟 = 248,
    㻒 = 249,
    㻓 = 250,
    㻔 = 251,
  }

  public enum ConstantKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
  }

  public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);

  public enum ResolveMode {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
  }

  public enum LinkState {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
  }

  /// <summary>
  /// LinkState reports how far the link to Item has got, so check it before relying on Item.
  /// </summary>
  public interface ILinkedItem {
    LinkTarget Item { get; }
    LinkState LinkState { get; }
  }

  public enum CommentKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
  }

  public enum MemberKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
  }

  public enum TokenKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
  }

  public interface IMethodImplementation {
    MethodHeaderNode Header { get; }
    DeclarationList Declarations { get; }
    BlockNode Body { get; set; }
    LocalsNode Locals { get; }
    List<ParameterNode> Parameters { get; }
    List<Clause> Clauses { get; }
    List<MethodDeclaration> NestedMethods { get; }
  }

  public interface IScopeRange {
    QualifiedName Start { get; }
    ScopeNode End { get; }
  }

  /// <summary>
  /// GetText takes the completion provider, so the same fragment can give different text under
  /// different providers.
  /// </summary>
  public interface ICodeFragment {
    TypeSpecNode GetItem(int index);
    string GetText(a.CodeCompletionProvider provider);
    int Count { get; }
    QualifiedName Code { get; }
    bool IsValid { get; }
    bool IsEmpty { get; }
    ScopeNode Scope { get; }
    ScopeInfo Info { get; }
    bool HasErrors { get; }
  }

  /// <summary>
  /// Each member is a single bit, so members can be combined with bitwise OR and tested with AND.
  /// </summary>
  [Flags]
  public enum ModifierFlags {
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    Flag16 = 16,
    Flag32 = 32,
    Flag64 = 64,
    Flag128 = 128,
    Flag256 = 256,
    Flag512 = 512,
    Flag1024 = 1024,
    Flag2048 = 2048,
    Flag4096 = 4096,
    Flag8192 = 8192,
    Flag16384 = 16384,
  }

  public enum CompletionMode {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
  }

  /// <summary>
  /// None is 0, so a value with no flags set tests false against both Flag1 and Flag2.
  /// </summary>
  [Flags]
  public enum SearchOptions {
    None = 0,
    Flag1 = 1,
    Flag2 = 2,
  }

  public enum BindingMode {
    Value0 = 0,
    Value1 = 1,
  }

  internal enum ParserPhase {
    Value0 = 0,
    Value1 = 1,
  }

  public interface ITargetReference {
    bool Matches(string name);
    TargetNode Target { get; }
    TargetKind Kind { get; }
  }

  public enum NodeCategory {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
  }

  internal enum LookupState {
    Value0 = 0,
    Value1 = 1,
  }

  internal enum ReadState {
    Value0 = 0,
    Value1 = 1,
  }

  /// <summary>
  /// Value128 stands apart from the run 0 to 5, but this type has no Flags attribute, so it is not
  /// meant to be OR-ed with the others.
  /// </summary>
  public enum MethodKind {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value128 = 128,
  }

  internal enum MatchResult {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
  }

  internal enum WriteState {
    Value0 = 0,
    Value1 = 1,
  }

  /// <summary>
  /// Value3 and Value5 are not single bits: Value3 equals Value1 | Value2 and Value5 equals Value1
  /// | Value4, so testing one of them with AND also matches the combination of its parts.
  /// </summary>
  [Flags]
  internal enum ExpressionFlags {
    None = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value16 = 16,
  }

  public interface IMethodHeaderProvider {
    bool IsApplicable(CodeContext context);
    MethodHeaderNode Header { get; }
  }

  public interface IIndexerProvider {
    IndexerDeclaration Indexer { get; }
  }

  public enum CaseStyle {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
  }

  internal enum TokenState {
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
  }
}
