/*
 * Builds a named declaration node from a name, an assignment and optional type modifiers. It then
 * parses the aliased type as an IReturnReference child, which Expression returns.
 */
namespace ParseTree {

  /// <summary>
  /// Parses "Name = Type;" as a type alias (the type a type reference); a missing semicolon is
  /// reported but the alias is still kept.
  /// </summary>
  public sealed class TypeAliasDeclaration : NamedSymbol {
    private IReturnReference expression;

    public TypeAliasDeclaration(TokenList scanner, QualifiedName name, SyntaxNode assignment, ModifierNode modifiers) {
      this.Initialize(scanner, false);
      this.NameNode = name;
      this.AddChild(name);
      this.AddChild(assignment);
      if (modifiers != null) {
        this.Modifiers = modifiers;
        // Marks the modifiers as type modifiers, as EnumDeclaration does.
        this.Modifiers.IsTypeModifier = true;
        this.AddChild(modifiers);
      }
      this.DoParse();
    }

    protected override DeclarationKind GetDeclarationType() {
      return DeclarationKind.Value6;
    }

    protected override void DoParse() {
      // Created and added before the semicolon check, so Expression is never null after
      // construction.
      this.expression = new IReturnReference(this.Scanner);
      this.AddChild(this.expression);
      if (this.Scanner.PeekKind() == Tokens.TokenKind.Semicolon) {
        this.Consume(new SemicolonNode(this.Scanner, this.Scanner.CurrentToken));
      }
      else {
        this.ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
      }
      return;
    }

    public IReturnReference Expression {
      get {
        return this.expression;
      }
    }

    public override MessageCode NodeType {
      get {
        return MessageCode.TypeAliasDeclaration;
      }
    }
  }
}
