/*
 * Parses an enum declaration whose attributes, name, generic parameters, visibility and modifiers
 * the caller has already read. Parsing runs inside the constructor: an optional flags or enum
 * keyword, a parenthesised comma-separated list of values that may each carry attributes, an
 * optional "of" base type, then skipped comments and directives, then a required semicolon. Any
 * missing token is reported and parsing stops there, leaving a partial node whose value lists hold
 * only the values read so far.
 */
namespace ParseTree {
  using System.Collections.Specialized;
  using Tokens;

  public sealed class EnumDeclarationNode : NamedSymbol {
    private StringCollection values;
    private System.Collections.Generic.List<EnumValueNode> valueNodes = new System.Collections.Generic.List<EnumValueNode>();
    private IReturnReference baseType;
    private bool isFlags;

    protected override DeclarationKind GetDeclarationType() {
      return DeclarationKind.Value4;
    }

    /// <summary>
    /// Fields and children are set up before DoParse, because the parse appends to values and
    /// valueNodes and adds further children.
    /// </summary>
    public EnumDeclarationNode(TokenList scanner, AttributeSectionCollection attributeList, QualifiedName name, ParameterList genericParameters, SyntaxNode visibility, ModifierNode modifiers) {
      values = new StringCollection();
      isFlags = false;
      Initialize(scanner, false);
      attributes.AddRange(attributeList);
      NameNode = name;
      AddChild(name);
      if (genericParameters != null) {
        IsGeneric = true;
        GenericParameters = genericParameters;
        AddChild(genericParameters);
      }
      AddChild(visibility);
      if (modifiers != null) {
        Modifiers = modifiers;
        Modifiers.IsTypeModifier = true;
        AddChild(modifiers);
      }
      DoParse();
    }

    protected override void DoParse() {
      // Only the flags keyword sets isFlags; the enum keyword is kept as a node and has no other
      // effect.
      if (Scanner.PeekKind() == TokenKind.Flags) {
        AddNode(new KeywordNode(Scanner, Scanner.Current));
        isFlags = true;
      } else if (Scanner.PeekKind() == TokenKind.Enum) AddNode(new KeywordNode(Scanner, Scanner.Current));
      // Without the opening parenthesis the node ends with no values at all.
      if (Scanner.PeekKind() != TokenKind.OpenParenthesis) {
        ReportExpected(TokenKind.OpenParenthesis, MessageSeverity.Value1);
        return;
      }
      ParenthesisNode open = new ParenthesisNode(Scanner, Scanner.Current);
      AddNode(open);
      bool first = true;
      // The first value needs no comma, and every later one does. For "(a, b)" this adds a, then a
      // comma node and b, then the closing parenthesis. For "(a b)" it reports the missing comma
      // after a and stops.
      while (true) {
        if (Scanner.PeekKind() == TokenKind.CloseParenthesis) {
          ParenthesisNode close = new ParenthesisNode(Scanner, Scanner.Current);
          AddNode(close);
          // The two parentheses are linked in both directions so that either can find its partner.
          close.Matches.Add(open);
          open.Matches.Add(close);
          break;
        }
        if (first) first = false; else {
          if (Scanner.PeekKind() != TokenKind.Comma) {
            ReportExpected(TokenKind.Comma, MessageSeverity.Value1);
            return;
          }
          AddNode(new CommaNode(Scanner, Scanner.Current));
        }
        AttributeSectionCollection valueAttributes = ParseAttributes();
        EnumValueNode value = new EnumValueNode(Scanner, valueAttributes);
        QualifiedName identifier = value.Identifier;
        // A null is stored when the value has no identifier, so that Values and ValueNodes keep
        // the same indexes.
        values.Add(identifier != null ? identifier.ToString() : null);
        // The value goes both to the list of value nodes (ValueNodes[i] names Values[i]) and
        // to the children.
        valueNodes.Add(value);
        AddChild(value);
      }
      // The base type is parsed only after the "of" keyword, so BaseType stays null when no
      // keyword is present.
      if (Scanner.PeekKind() == TokenKind.Of) {
        AddNode(new KeywordNode(Scanner, Scanner.Current));
        baseType = AddNode(new IReturnReference(Scanner)) as IReturnReference;
      }
      while (true) {
        TokenKind token = Scanner.PeekKind();
        // Comment and directive tokens between the value list and the semicolon are consumed
        // without adding nodes.
        if (!(token == TokenKind.CommentBlock | token == TokenKind.CommentLine | token == TokenKind.Directive)) {
          break;
        }
        Scanner.NextToken();
      }
      if (Scanner.PeekKind() != TokenKind.Semicolon) {
        ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
        return;
      }
      AddNode(new SemicolonNode(Scanner, Scanner.Current));
    }

    public bool IsFlags {
      get { return isFlags; }
    }
    public StringCollection Values {
      get { return values; }
    }
    /// <summary>The value nodes in order; Values holds their names.</summary>
    public System.Collections.Generic.List<EnumValueNode> ValueNodes {
      get { return valueNodes; }
    }
    public IReturnReference BaseType {
      get { return baseType; }
    }
    public override MessageCode NodeType {
      get { return MessageCode.EnumDeclaration; }
    }
  }
}
