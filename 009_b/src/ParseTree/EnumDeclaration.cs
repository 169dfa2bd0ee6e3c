/*
 * Parses an enum declaration that follows a name and an assignment already read by the caller. The
 * constructor adds the name, optional generic parameters, the assignment and optional modifiers as
 * children, then parses the rest. That rest is either a parenthesised list of values, whose
 * identifiers are collected into ValueNames, or a single underlying type given as a built-in
 * keyword or an identifier. Trailing platform, deprecated and library markers are skipped and a
 * semicolon is required. Each syntax error is reported and ends parsing at that point.
 */
namespace ParseTree {
  using System;
  using System.Collections.Generic;

  public sealed class EnumDeclaration : NamedSymbol {
    private System.Collections.Specialized.StringCollection valueNames;
    private Identifier underlyingType;
    private BuiltInTypeNode underlyingKeyword;

    public EnumDeclaration(TokenList scanner, AttributeSectionCollection declAttributes, QualifiedName name, ParameterList genericParameters, SyntaxNode assignment, ModifierNode modifiers) {
      this.valueNames = new System.Collections.Specialized.StringCollection();
      this.Initialize(scanner, false);
      this.attributes.AddRange(declAttributes);
      this.NameNode = name;
      this.AddChild(name);
      if (genericParameters != null) {
        this.IsGeneric = true;
        this.GenericParameters = genericParameters;
        this.AddChild(genericParameters);
      }
      this.AddChild(assignment);
      if (modifiers != null) {
        this.Modifiers = modifiers;
        this.Modifiers.IsTypeModifier = true;
        this.AddChild(modifiers);
      }
      this.DoParse();
    }

    protected override DeclarationKind GetDeclarationType() {
      return DeclarationKind.Value5;
    }

    protected override void DoParse() {
      // The current token is added as a child before whitespace is skipped, so the enum keyword
      // check looks at the next significant token.
      this.AddChild(new TokenNode(this.Scanner, this.Scanner.CurrentToken));
      this.Scanner.SkipWhitespace((SyntaxNode)this);
      if (this.Scanner.PeekKind() == Tokens.TokenKind.Enum) {
        this.Consume(new TokenNode(this.Scanner, this.Scanner.CurrentToken));
      }
      else {
        this.ReportExpected(Tokens.TokenKind.Enum, MessageSeverity.Value1);
        return;
      }
      ParenthesisNode openParen;
      bool first;
      AttributeSectionCollection valueAttributes;
      EnumValueNode valueNode;
      ParenthesisNode closeParen;
      Tokens.TokenKind kind;
      if (this.Scanner.PeekKind() == Tokens.TokenKind.OpenParen) {
        openParen = new ParenthesisNode(this.Scanner, this.Scanner.CurrentToken);
        this.Consume(openParen);
        this.Scanner.SkipWhitespace((SyntaxNode)this);
        first = true;
        // For a list such as (Red, Green), the first value needs no comma, each later one must be
        // preceded by one, and the closing parenthesis ends the loop. A missing comma reports an
        // error and returns with the parentheses unpaired.
        while (true) {
          if (this.Scanner.PeekKind() == Tokens.TokenKind.CloseParen) {
            closeParen = new ParenthesisNode(this.Scanner, this.Scanner.CurrentToken);
            this.Consume(closeParen);
            // Links the two parentheses to each other so either one can find its match.
            closeParen.Matches.Add(openParen);
            openParen.Matches.Add(closeParen);
            break;
          }
          if (first) {
            first = false;
          }
          else if (this.Scanner.PeekKind() == Tokens.TokenKind.Comma) {
            this.Consume(new CommaNode(this.Scanner, this.Scanner.CurrentToken));
          }
          else {
            this.ReportExpected(Tokens.TokenKind.Comma, MessageSeverity.Value1);
            return;
          }
          valueAttributes = this.ParseAttributes();
          valueNode = new EnumValueNode(this.Scanner, valueAttributes);
          // Only values that parsed an identifier add a name, so ValueNames can hold fewer entries
          // than there are value nodes.
          if (valueNode.Identifier != null) {
            this.valueNames.Add(valueNode.Identifier.ToString());
          }
          this.AddChild(valueNode);
        }
        this.underlyingType = null;
      }
      else {
        kind = this.Scanner.PeekKind();
        // Without a list, the enum names its underlying type. An integer, word or byte keyword
        // fills UnderlyingKeyword, an identifier fills UnderlyingType, and anything else is an
        // error.
        if (kind == Tokens.TokenKind.IntegerKeyword | kind == Tokens.TokenKind.WordKeyword | kind == Tokens.TokenKind.ByteKeyword) {
          this.underlyingKeyword = this.Consume(new BuiltInTypeNode(this.Scanner, this.Scanner.CurrentToken)) as BuiltInTypeNode;
        }
        else if (this.Scanner.PeekKind() == Tokens.TokenKind.Identifier) {
          this.underlyingType = this.Consume(new Identifier(this.Scanner)) as Identifier;
        }
        else {
          this.ReportExpected(Tokens.TokenKind.Identifier, MessageSeverity.Value1);
          return;
        }
      }
      while (true) {
        kind = this.Scanner.PeekKind();
        if (!(kind == Tokens.TokenKind.Platform | kind == Tokens.TokenKind.Deprecated | kind == Tokens.TokenKind.Library)) {
          break;
        }
        // These markers are passed over with Advance and are not recorded in any field.
        this.Scanner.Advance(this);
      }
      if (this.Scanner.PeekKind() != Tokens.TokenKind.Semicolon) {
        this.ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
        return;
      }
      this.Consume(new SemicolonNode(this.Scanner, this.Scanner.CurrentToken));
    }

    public override bool IsKeywordContainer {
      get {
        return true;
      }
    }

    public System.Collections.Specialized.StringCollection ValueNames {
      get {
        return this.valueNames;
      }
    }

    public BuiltInTypeNode UnderlyingKeyword {
      get {
        return this.underlyingKeyword;
      }
    }

    public Identifier UnderlyingType {
      get {
        return this.underlyingType;
      }
    }

    public override MessageCode NodeType {
      get {
        return MessageCode.EnumDeclaration;
      }
    }
  }
}
