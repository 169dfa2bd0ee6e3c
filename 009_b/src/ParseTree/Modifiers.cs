/*
 * Parse-tree nodes for a recursive-descent parser: a type-list clause and several expression
 * nodes, along with a completion symbol for one name of a local declaration. Each DoParse reads
 * tokens from the shared Parser, adds child nodes in source order through Add and AddAndAdvance,
 * and keeps the important children in fields behind read-only properties. Binary and postfix nodes
 * receive an operand that was already parsed, so they set their fields first and then call DoParse
 * themselves. Which operand parser runs (ParseFactor, ParseTerm, ParseSimpleExpression or
 * ParseExpression) depends on the operator. Most nodes stop parsing right after reporting an
 * expected or unexpected token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.Compiler;
// The scanner kinds TokenList.CurrentKind returns.
using TokenType = Tokens.TokenKind;

namespace ParseTree {

  /// <summary>
  /// Parses a keyword, an optional single-identifier name with a colon, a comma-separated list of
  /// types, an optional implements section and a semicolon, followed by a trailing statement.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class TypeListClause : SyntaxNode {
    private IReturnReference[] fItems;
    private QualifiedName fTypeName;
    private ParseNode fImplementsSection;

    protected override void DoParse() {
      // The first token is always taken as the clause keyword.
      Add(new KeywordNode(Parser, Parser.Current));
      Parser.Advance(this);
      // Lookahead: an identifier followed directly by a colon is the clause's name. For "X : A,
      // B;" the name is X and the items are A and B. For "A, B;" the parser rewinds and A becomes
      // the first item.
      int pos = Parser.Position;
      if (Parser.CurrentKind() == TokenType.Identifier) {
        Parser.Advance(this);
        if (Parser.CurrentKind() == TokenType.Colon) {
          Parser.Position = pos;
          fTypeName = AddAndAdvance(new QualifiedName(Parser, QualifiedNameMode.Default)) as QualifiedName;
        }
        else Parser.Position = pos;
      }

      // A colon is consumed even when no name was read.
      if (Parser.CurrentKind() == TokenType.Colon)
        AddAndAdvance(new ColonNode(Parser, Parser.Current));

      List<IReturnReference> erased = new List<IReturnReference>(2);
      // At least one item is always parsed; each comma continues the loop, and any other token
      // ends the list.
      while (true) {
        IReturnReference temp = new IReturnReference(Parser);
        erased.Add(temp);
        AddAndAdvance(temp);
        if (Parser.CurrentKind() == TokenType.Comma)
          AddAndAdvance(new CommaNode(Parser, Parser.Current));
        else
          break;
      }
      fItems = erased.ToArray();
      // An implements section is accepted only after a named clause.
      if (
           (fTypeName != null)
        && (Parser.CurrentKind() == TokenType.Implements)
         ) {
        AddAndAdvance(new KeywordNode(Parser, Parser.Current));
        fImplementsSection = ParseNode.ParseExpression(Parser);
        Add(fImplementsSection);
      }

      // Without a semicolon the error is reported and no trailing Statement is added.
      if (Parser.CurrentKind() == TokenType.Semicolon)
        AddAndAdvance(new KeywordNode(Parser, Parser.Current));
      else {
        ReportExpected(TokenType.Semicolon, MessageSeverity.Value1);
        return;
      }
      Add(new Statement(Parser));
    }

    public TypeListClause() {}

    public TypeListClause(TokenList aStart, BranoMex.Prirara.TokenWrapper.TokenItem aEnd) : base(aStart, aEnd) {}

    public TypeListClause(TokenList aStart) : base(aStart) {}

    public QualifiedName Identifier {
      get {return fTypeName;}
    }

    public IReturnReference[] Items {
      get {return fItems;}
    }

    public IReturnReference FirstItem {
      // Null both before parsing (fItems null) and for an empty array.
      get {
        if (((fItems != null) ? fItems.Length : 0) > 0)
          return fItems[0];
        return null;
      }
    }

    public ParseNode ImplementsSection {
      get {return fImplementsSection;}
    }

    public override bool IsKeywordContainer {
      get {return true;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.TypeListClause;}
    }
  }

  /// <summary>
  /// Completion symbol for one name of a local declaration, inside an owner type and a document.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class GenericNameSymbol : CodeCompletion.ISymbolSource, CodeCompletion.IIndexedElement, ISymbolReference {
    private CodeDocument fDocument;
    private CodeCompletion.CodeCompletionProvider fProvider;
    private TypeReference fOwner;
    private int fIndex;
    private LocalDeclaration fTypedNode;
    private int fNameHash;
    private String fShortName;
    private object fTag;

    public bool ComputeIsExternal() => false;

    public GenericNameSymbol(LocalDeclaration aNode, int aIndex, TypeReference aOwner, CodeCompletion.CodeCompletionProvider aProvider, CodeDocument aDocument) {
      fTypedNode = aNode;
      fIndex = aIndex;
      fOwner = aOwner;
      fProvider = aProvider;
      fDocument = aDocument;
      // RawName reads fTypedNode and fIndex, so both have to be assigned before this line.
      fShortName = CoreModel.Helpers.StripGenericSuffix(RawName);
      fNameHash = CoreModel.Helpers.GetStringHash(fShortName);
    }

    public TypeReference GetTypeArgument(int aIndex) {
      return default(TypeReference);
    }
    public SyntaxNode SourceNode {
      get => fTypedNode;
    }

    public String SourceText {
      get => fTypedNode.GetString(false);
    }

    public NamedSymbol Compilation {
      get => null;
    }

    public ObsoleteAttribute ObsoleteInfo {
      get => null;
    }

    public object Tag {
      get { return fTag; }
      set { fTag = value; }
    }

    public TypeReference ResolvedType {
      // Not cached: each read asks the provider again, with no member context and with the owner
      // as the scope.
      get => fProvider.ResolveType((Member)null, fOwner, fDocument, fTypedNode.Type);
    }

    public bool IsAccessible {
      get {return true;} 
    }
    public bool IsVisibleToCaller {
      get => false;
    }

    public TypeReference Container {
      get => fOwner;
    }

    public AccessLevel Accessibility {
      get => AccessLevel.Public;
    }

    public EditorBrowsableState BrowsableState {
      get => EditorBrowsableState.Always;
    }

    public CodeDocument Document {
      get { return fDocument; }
    }

    public int Index {
      get { return fNameHash; }
    }

    public String RawName {
      // Taken from the declaration's Names entry at fIndex.
      get { return fTypedNode.Names[fIndex].LastIdentifier; }
    }

    public bool IsStaticMember {
      get {return true;}
    }

    public String ShortName {
      get { return fShortName; }
    }

    public TypeReference DeclaringCodeType {
      get { return fOwner; }
    }

    public TypeReference ValueType {
      get { return ResolvedType; }
    }

    public Category Kind {
      get { return Category.Reference; }
    }

    public bool IsImplicit {
      get { return false; }
    }

    public int GenericArity {
      get { return 0; }
    }

    public bool IsEmittable {
      get => true;
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class UnaryExpression : ParseNode {
    private ParseNode fOperand;
    private TokenType fTokenKind;

    /// <summary>
    /// The operator token comes first. The operand parser then depends on it: Not and At take a
    /// factor, Minus and Plus a term, and any other operator a full expression.
    /// </summary>
    protected override void DoParse() {
      SyntaxNode op = new OperatorNode(Parser, Parser.Current);
      Add(op);
      Parser.Advance(this);
      // The kind is read back from the OperatorNode just added, so it matches the token that was
      // consumed.
      fTokenKind = (op as OperatorNode).Token.Kind;
      if (fTokenKind == TokenType.Not || fTokenKind == TokenType.At)
        fOperand = ParseNode.ParseFactor(Parser);
      else if (fTokenKind == TokenType.Minus || fTokenKind == TokenType.Plus)
        fOperand = ParseNode.ParseTerm(Parser);
      else
        fOperand = ParseNode.ParseExpression(Parser);
      Add(fOperand);
    }

    public UnaryExpression(TokenList aStart) : base(aStart) {}

    public ParseNode Operand {
      get {return fOperand;}
    }

    public TokenType TokenKind {
      get {return fTokenKind;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.UnaryExpression;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class BinaryExpression : ParseNode {
    private ParseNode fLeft;
    private ParseNode fRight;
    private BinaryOperator fOperatorKind;

    /// <summary>
    /// Called once the caller has parsed the left operand and identified the operator. DoParse is
    /// called here only after the fields are set, because it reads fLeft and fOperatorKind.
    /// </summary>
    public BinaryExpression(TokenList aStart, ParseNode aLeft, BinaryOperator aOperator) : base() {
      // The left operand and the operator are taken before the node reads on from the operator.
      Initialize(aStart, false);
      fLeft = aLeft;
      fOperatorKind = aOperator;
      DoParse();
    }

    protected override void DoParse() {
      // The left operand is added first so the children stay in source order.
      Add(fLeft);
      Add(new OperatorNode(Parser, Parser.Current));
      Parser.Advance(this);
      // NotIn and IsNot span two tokens, and both become operator nodes.
      if (fOperatorKind == BinaryOperator.NotIn || fOperatorKind == BinaryOperator.IsNot) {
        Add(new OperatorNode(Parser, Parser.Current));
        Parser.Advance(this);
      }
      // Additive operators (including Or and Xor) take a term on the right, multiplicative ones
      // (including And, shifts and As) a factor, comparisons and membership tests a simple
      // expression, and any other operator a full expression.
      switch (fOperatorKind) {
        case BinaryOperator.Add:
        case BinaryOperator.Subtract:
        case BinaryOperator.Or:
        case BinaryOperator.Xor:
          fRight = ParseNode.ParseTerm(Parser);
          break;
        case BinaryOperator.Multiply:
        case BinaryOperator.Divide:
        case BinaryOperator.IntDivide:
        case BinaryOperator.Modulus:
        case BinaryOperator.And:
        case BinaryOperator.ShiftLeft:
        case BinaryOperator.ShiftRight:
        case BinaryOperator.As:
          fRight = ParseNode.ParseFactor(Parser);
          break;
        case BinaryOperator.Equal:
        case BinaryOperator.NotEqual:
        case BinaryOperator.Less:
        case BinaryOperator.LessOrEqual:
        case BinaryOperator.Greater:
        case BinaryOperator.GreaterOrEqual:
        case BinaryOperator.In:
        case BinaryOperator.Is:
        case BinaryOperator.NotIn:
        case BinaryOperator.IsNot:
        case BinaryOperator.Compare:
          fRight = ParseNode.ParseSimpleExpression(Parser);
          break;
        default:
          fRight = ParseNode.ParseExpression(Parser);
          break;
      }
      Add(fRight);
    }

    public ParseNode Left {
      get {return fLeft;}
    }

    public ParseNode Right {
      get {return fRight;}
    }

    public BinaryOperator OperatorKind {
      get {return fOperatorKind;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.BinaryExpression;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class InheritedExpression : ParseNode {
    private Designator fDesignator;

    protected override void DoParse() {
      Add(new KeywordNode(Parser, Parser.Current));
      Parser.Advance(this);
      // The keyword alone is complete at a statement or section end; otherwise a designator
      // follows, optionally with a caret.
      if (!(IsAtStatementEnd() || IsAtSectionEnd())) {
        fDesignator = new Designator(Parser);
        Add(fDesignator);
        if (Parser.CurrentKind() == TokenType.Caret)
          AddAndAdvance(new OperatorNode(Parser, Parser.Current));
      }
    }

    public InheritedExpression(TokenList aStart) : base(aStart) {}

    public Designator Designator {
      get {return fDesignator;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.InheritedExpression;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class NewExpression : ParseNode {
    private IReturnReference fTypeNode;
    private ArgumentList fArgumentList;
    private ParseNode fMember;
    private KeywordNode fKeyword;
    private ArrayBounds fArrayBounds;

    /// <summary>
    /// Picks a form from the token after the keyword. Class or record gives an anonymous type.
    /// "sequence of", set or method gives a Rule_ModifierExpression, and future gives a
    /// FutureTypeExpression. Array followed by a bracket or "of" gives a new-array form. An
    /// identifier, array or sequence starts a type with optional arguments, and anything else is
    /// reported as unexpected.
    /// </summary>
    protected override void DoParse() {
      fKeyword = new KeywordNode(Parser, Parser.Current);
      Add(fKeyword);
      Parser.Advance(this);
      if (Parser.CurrentKind() == TokenType.Class || Parser.CurrentKind() == TokenType.Record) {
        fMember = new AnonymousTypeExpression(Parser);
        AddAndAdvance(fMember);
      }
      else if (Parser.CurrentKind() == TokenType.Sequence && Parser.PeekNext().Kind == TokenType.Of) {
        fMember = new Rule_ModifierExpression(Parser);
        Add(fMember);
      }
      else if (Parser.CurrentKind() == TokenType.Set || Parser.CurrentKind() == TokenType.Method) {
        fMember = new Rule_ModifierExpression(Parser);
        Add(fMember);
      }
      else if (Parser.CurrentKind() == TokenType.Future) {
        fMember = new FutureTypeExpression(Parser);
        Add(fMember);
      }
      else {
        bool isArray;
        if (Parser.CurrentKind() == TokenType.Array) {
          TokenType next = Parser.PeekNext().Kind;
          isArray = next == TokenType.OpenBracket || next == TokenType.Of;
        }
        else isArray = false;
        if (isArray) {
          fMember = new Rule_NewArrayExpression(Parser);
          Add(fMember);
        }
        else if (Parser.Current.IsIdentifier
              || Parser.CurrentKind() == TokenType.Identifier
              || Parser.CurrentKind() == TokenType.Array
              || Parser.CurrentKind() == TokenType.Sequence) {
          fTypeNode = new IReturnReference(Parser);
          AddAndAdvance(fTypeNode);
          // Whitespace is skipped so that an argument list separated from the type is still found.
          Parser.SkipWhitespace(this);
          if (Parser.CurrentKind() == TokenType.OpenParen) {
            // The TypeOnly bit is cleared for the argument list, and the caller's flags are then
            // restored exactly; the mask leaves every other bit unchanged.
            ParserState options = Parser.Flags;
            Parser.Flags = Parser.Flags & ~ParserState.TypeOnly;
            fArgumentList = new ArgumentList(Parser);
            Parser.Flags = options;
            Add(fArgumentList);
          }
        }
        else {
          ReportUnexpected(true);
          return;
        }
      }
      // Bounds are read only when there is no argument list: "new T[10]" gets bounds, while after
      // "new T(1)" a bracket is left unread. This check also runs after the other forms.
      if (fArgumentList == null && Parser.CurrentKind() == TokenType.OpenBracket) {
        fArrayBounds = new ArrayBounds(Parser);
        Add(fArrayBounds);
      }
    }

    public NewExpression(TokenList aStart) : base(aStart) {}

    public ParseNode Member {
      get {return fMember;}
    }

    public KeywordNode Keyword {
      get {return fKeyword;}
    }

    public IReturnReference TypeNode {
      get {return fTypeNode;}
    }

    public ArgumentList ArgumentList {
      get {return fArgumentList;}
    }

    public ArrayBounds ArrayBounds {
      get {return fArrayBounds;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.NewExpression;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class AnonymousTypeExpression : ParseNode {
    private bool fIsClass;
    private AnonymousTypeMember[] fArguments;

    protected override void DoParse() {
      List<AnonymousTypeMember> members = new List<AnonymousTypeMember>();
      // A record keyword gives false here, so IsStruct is true for it.
      fIsClass = Parser.CurrentKind() == TokenType.Class;
      AddAndAdvance(new KeywordNode(Parser, Parser.Current));
      BracketNode open;
      // Without an opening parenthesis the error is reported and no members are read, so Arguments
      // stays null.
      if (Parser.CurrentKind() == TokenType.OpenParen) {
        open = new BracketNode(Parser, Parser.Current);
        AddAndAdvance(open);
      }
      else {
        ReportExpected(TokenType.OpenParen, MessageSeverity.Value1);
        return;
      }
      // At least one member is always parsed. The loop ends on a closing parenthesis, or on any
      // token other than a comma after reporting the missing parenthesis. Either way fArguments is
      // filled.
      while (true) {
        AnonymousTypeMember member = new AnonymousTypeMember(Parser);
        members.Add(member);
        AddAndAdvance(member);
        if (Parser.CurrentKind() == TokenType.CloseParen) {
          BracketNode close = new BracketNode(Parser, Parser.Current);
          AddAndAdvance(close);
          // Each bracket records the other in Matches, linking the pair both ways.
          close.Matches.Add(open);
          open.Matches.Add(close);
          break;
        }
        if (Parser.CurrentKind() == TokenType.Comma)
          AddAndAdvance(new CommaNode(Parser, Parser.Current));
        else {
          ReportExpected(TokenType.CloseParen, MessageSeverity.Value1);
          break;
        }
      }
      fArguments = members.ToArray();
    }

    public bool IsClass {
      get {return fIsClass;}
    }

    /// <summary>Written without "class": the anonymous type is a value type.</summary>
    public bool IsStruct {
      get {return !fIsClass;}
    }

    public AnonymousTypeExpression(TokenList aStart) : base(aStart) {}

    public override bool IsKeywordContainer {
      get {return true;}
    }

    public AnonymousTypeMember[] Arguments {
      get {return fArguments;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.AnonymousTypeExpression;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class AnonymousTypeMember : SyntaxNode {
    private QualifiedName fName;
    private IReturnReference fTypeNode;
    private ParseNode fExpression;

    /// <summary>
    /// Checks the next significant token and then rewinds. A colon or assign means the form "name
    /// [: type] = expression", such as "X: Integer = 5" or "Y = a". Anything else means a bare
    /// expression.
    /// </summary>
    protected override void DoParse() {
      int pos = Parser.Position;
      BranoMex.Prirara.TokenWrapper.TokenItem nextToken = Parser.NextSignificant();
      TokenType next = nextToken == null ? TokenType.None : nextToken.Kind;
      if (next == TokenType.Colon || next == TokenType.Assign) {
        Parser.Position = pos;
        // The name form has to start with an identifier.
        if (Parser.CurrentKind() == TokenType.Identifier) {
          fName = new QualifiedName(Parser, QualifiedNameMode.Default);
          AddAndAdvance(fName);
        }
        else {
          ReportExpected(TokenType.Identifier, MessageSeverity.Value1);
          return;
        }
        if (Parser.CurrentKind() == TokenType.Colon) {
          AddAndAdvance(new ColonNode(Parser, Parser.Current));
          fTypeNode = new IReturnReference(Parser);
          AddAndAdvance(fTypeNode);
        }
        // Once the name form is chosen, "=" is required even after a type.
        if (Parser.CurrentKind() == TokenType.Assign)
          AddAndAdvance(new OperatorNode(Parser, Parser.Current));
        else {
          ReportExpected(TokenType.Assign, MessageSeverity.Value1);
          return;
        }
      }
      else Parser.Position = pos;
      fExpression = ParseNode.ParseExpression(Parser);
      AddAndAdvance(fExpression);
    }

    public AnonymousTypeMember() {}

    public AnonymousTypeMember(TokenList aStart, BranoMex.Prirara.TokenWrapper.TokenItem aEnd) : base(aStart, aEnd) {}

    public AnonymousTypeMember(TokenList aStart) : base(aStart) {}

    public QualifiedName Name {
      get {return fName;}
    }

    public IReturnReference TypeNode {
      get {return fTypeNode;}
    }

    public ParseNode Expression {
      get {return fExpression;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.AnonymousTypeMember;}
    }
  }

  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class PostfixExpression : ParseNode {
    private ParseNode fInner;

    /// <summary>
    /// Like BinaryExpression, takes an operand that was already parsed and sets it before DoParse
    /// runs. DoParse then adds the operand and the single operator token after it.
    /// </summary>
    public PostfixExpression(TokenList aStart, ParseNode aInner) : base() {
      Initialize(aStart, false);
      fInner = aInner;
      DoParse();
    }

    protected override void DoParse() {
      Add(fInner);
      AddAndAdvance(new OperatorNode(Parser, Parser.Current));
    }

    public ParseNode Inner {
      get {return fInner;}
    }

    public override MessageCode NodeType {
      get {return MessageCode.PostfixExpression;}
    }
  }
}
