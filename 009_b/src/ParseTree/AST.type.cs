/*
 * Parses a class block into a node whose first child is the opening token already consumed by the
 * caller. It checks in turn for the class keyword, a qualified name, optional generic parameters
 * and a semicolon. Then it loops over members, each chosen by its keyword, until a closing token
 * and semicolon are read. A missing expected token or an unknown member token reports an error and
 * stops parsing at once, leaving the closing keyword null.
 */
namespace ParseTree {
  #pragma warning disable 1591

  using TokenKind = Tokens.TokenKind;

  public sealed class ClassBlockNode : NamedSymbol {
    private SyntaxNode closingKeyword;
    private SyntaxNode firstMember;
    private IndexerDeclaration defaultIndexer;

    /// <summary>
    /// True only when the node ends on a later line than its closing keyword.
    /// </summary>
    protected override bool GetExtendEnd() {
      bool result = false;
      if (closingKeyword != null && GetEndLine(false) > closingKeyword.GetEndLine(true))
        result = true;
      return result;
    }

    protected override DeclarationKind GetDeclarationType() {
      return DeclarationKind.Value0;
    }

    public ClassBlockNode(TokenList aParser) : base(aParser) { }

    protected override void DoParse() {
      Add(new TokenNode(Parser, Parser.LastToken));
      Parser.SetCurrentNode(this);
      if (Parser.NextToken() == TokenKind.Class)
        AddChild(new TokenNode(Parser, Parser.LastToken));
      else {
        ReportExpected(TokenKind.Class, MessageSeverity.Value1);
        return;
      }

      NameNode = new QualifiedName(Parser, QualifiedNameMode.Value0);
      if (Parser.PeekKind() == TokenKind.LessThan) {
        GenericParameters = new ParameterList(Parser);
        Add(GenericParameters);
        // The simple name joins the last identifier of the qualified name with the text of the
        // generic parameter list.
        simpleName = string.Concat(NameNode.LastIdentifier, GenericParameters.GetString(false));
      }
      if (Parser.NextToken() == TokenKind.Semicolon)
        AddChild(new SeparatorNode(Parser, Parser.LastToken));
      else {
        ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
        return;
      }

      bool finished = false;
      // A "class" token only sets the prefix and uses continue, so the reset at the end of the
      // loop is skipped and the prefix applies to the next member alone.
      SyntaxNode prefix = null;
      while (!finished) {
        TokenList tokens = TakeCommentTokens();
        SyntaxNode member;
        switch (Parser.NextToken()) {
          case TokenKind.Class:
            prefix = new TokenNode(Parser, Parser.LastToken);
            Parser.SetCurrentNode(prefix);
            continue;
          case TokenKind.Const:
            AttachTokens(tokens);
            member = new Clause(Parser, true);
            Add(member);
            if (firstMember == null) firstMember = member;
            break;
          case TokenKind.Var:
            AttachTokens(tokens);
            member = new FieldListNode(Parser, prefix, true);
            Add(member);
            if (firstMember == null) firstMember = member;
            break;
          case TokenKind.Procedure:
          case TokenKind.Function:
          case TokenKind.Method:
          case TokenKind.Constructor:
          case TokenKind.Destructor:
            // Methods, properties and events receive the comment tokens directly instead of
            // through AttachTokens.
            member = new MethodImplementation(Parser, tokens, prefix);
            Add(member);
            if (firstMember == null) firstMember = member;
            break;
          case TokenKind.Property:
            IndexerDeclaration indexer = new IndexerDeclaration(Parser, tokens, prefix, true);
            Add(indexer);
            // If more than one property has the Default modifier, the last one read becomes the
            // default indexer.
            if (indexer.HasModifier(TokenKind.Default)) defaultIndexer = indexer;
            if (firstMember == null) firstMember = indexer;
            break;
          case TokenKind.Event:
            member = new EventDeclaration(Parser, tokens, prefix, true);
            Add(member);
            if (firstMember == null) firstMember = member;
            break;
          // A Default token closes the block and must be followed by a semicolon.
          case TokenKind.Default:
            AttachTokens(tokens);
            closingKeyword = new TokenNode(Parser, Parser.LastToken);
            Add(closingKeyword);
            Parser.SetCurrentNode(this);
            if (Parser.NextToken() == TokenKind.Semicolon)
              AddChild(new SeparatorNode(Parser, Parser.LastToken));
            else {
              ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
              return;
            }
            finished = true;
            break;
          default:
            ReportUnexpected(true);
            return;
        }
        prefix = null;
      }
    }

    public override bool IsKeywordContainer { get { return true; } }

    public SyntaxNode ClosingKeyword { get { return closingKeyword; } }

    public IndexerDeclaration DefaultIndexer { get { return defaultIndexer; } }

    public override MessageCode NodeType { get { return MessageCode.ClassBlockNode; } }
  }
}
