/*
 * Parses a unit's declaration section and its method implementations into syntax nodes.
 * DeclarationSectionNode reads the section keyword and an optional access hint. It then loops,
 * choosing a member parser from the kind of the next token, until it reads "end" followed by a dot
 * or the tokens run out. MethodImplementation parses a header, its directives, local declarations,
 * optional require and ensure blocks and a begin body, in that order. It also supplies the display
 * name, icon and description drawn from the header.
 */
namespace ParseTree {
  #pragma warning disable 1591

  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using BranoMex.Prirara.Compiler.Properties;
  using TokenKind = Tokens.TokenKind;

  public sealed class DeclarationSectionNode : SectionNode {
    /// <summary>
    /// Set only when an "end" followed by a dot closes the section, and null otherwise;
    /// ClosingKeyword and ClosingNode both expose it.
    /// </summary>
    private SyntaxNode closingKeyword;
    private SyntaxNode terminator;

    protected override void DoParse() {
      // The section keyword ("implementation") is the current token: it is the section's name.
      this.DeclarationName = new TokenNode(Parser, Parser.Current);
      Consume(this.DeclarationName);
      Parser.SetCurrentNode(this);
      // The first child is the keyword token consumed just above, so it also serves as the
      // section's name.
      this.Name = this[0];

      if (Parser.PeekKind() == TokenKind.AccessHint) {
        this.AccessHint = new NameListNode(Parser);
        AddChild(this.AccessHint);
      }
      bool last = false;
      while (!Parser.AtEnd && !last) {
        // Comment tokens before each member are collected into tokenBuffer before the member's
        // kind is inspected.
        tokenBuffer.AddRange(TakeCommentTokens());
        // Each member's parser reads its own keyword, so the keyword is only looked at here.
        switch (Parser.PeekKind()) {
          case TokenKind.Const:
            Add(new Clause(Parser));
            break;
          case TokenKind.Uses:
            TypeSection uses = new TypeSection(Parser);
            Add(uses);
            usesClauses.Add(uses);
            break;
          case TokenKind.Var:
            Add(new VariableSection(Parser));
            break;
          // A leading "class" is consumed here and handed to MethodDeclaration as its prefix. If
          // no method keyword follows, the prefix is kept as a lone child carrying the error.
          case TokenKind.Class:
            Parser.NextToken();
            SyntaxNode prefix = new TokenNode(Parser, Parser.LastToken);
            Parser.SetCurrentNode(prefix);
            TokenKind next = Parser.PeekKind();
            if (next == TokenKind.Procedure || next == TokenKind.Function || next == TokenKind.Method
              || next == TokenKind.Constructor || next == TokenKind.Destructor || next == TokenKind.Operator) {
              Add(new MethodDeclaration(Parser, prefix));
            } else {
              prefix.AttachNotification(MessageKind.Error, Resources.MethodExpected, MessageSeverity.Value0);
              Add(prefix);
            }
            break;
          case TokenKind.Procedure:
          case TokenKind.Function:
          case TokenKind.Method:
          case TokenKind.Constructor:
          case TokenKind.Destructor:
          case TokenKind.Operator:
            Add(new MethodDeclaration(Parser));
            break;
          // "end" closes the section only when the token after it is a dot. For example, "end."
          // sets last and stops the loop, while "end;" is reported as unexpected and the loop goes
          // on.
          case TokenKind.End:
            BranoMex.Prirara.TokenWrapper.TokenItem following = Parser.PeekNext();
            if (following != null && following.Kind == TokenKind.Dot) {
              Parser.NextToken();
              closingKeyword = new TokenNode(Parser, Parser.LastToken);
              Add(closingKeyword);
              ClosingNode = closingKeyword;
              Parser.SetCurrentNode(this);
              Parser.NextToken();
              terminator = new TokenNode(Parser, Parser.LastToken);
              AddChild(terminator);
              // The dot terminator is the last node made current before the loop exits.
              Parser.SetCurrentNode(terminator);
              last = true;
            } else
              ReportUnexpected(true);
            break;
          case TokenKind.Default:
            // A class block reads on from its consumed opening token.
            Parser.NextToken();
            Add(new ClassBlockNode(Parser));
            break;
          // Any other token is skipped until one of these member keywords or "end" is reached.
          // Default is not in the list.
          default:
            ParseUntil(new TokenKind[] { TokenKind.Const, TokenKind.Uses, TokenKind.Var, TokenKind.Class, TokenKind.Procedure, TokenKind.Function,
              TokenKind.Method, TokenKind.Constructor, TokenKind.Destructor, TokenKind.Operator, TokenKind.End }, false);
            break;
        }
      }
    }

    public DeclarationSectionNode() { }
    public DeclarationSectionNode(TokenList aParser, BranoMex.Prirara.TokenWrapper.TokenItem aContext) : base(aParser, aContext) { }
    public DeclarationSectionNode(TokenList aParser) : base(aParser) { }

    public override bool IsKeywordContainer { get { return true; } }

    public SyntaxNode ClosingKeyword { get { return closingKeyword; } }

    public SyntaxNode Terminator { get { return terminator; } }

    public override MessageCode NodeType { get { return MessageCode.Value138; } }
  }

  public sealed class MethodImplementation : MethodNode, RoutineNode, IMethodBody {
    private MethodHeaderNode header;
    private DeclarationList body;
    private EnsureBlock ensureSection;
    private RequireBlock requireSection;
    private List<VariableSection> variableSections;
    private List<Clause> constantSections;
    private List<MethodDeclaration> nestedMethods;

    /// <summary>
    /// Matching runs on a lowercased copy, but the substring is cut from the original text, so its
    /// casing is kept. The first matching prefix wins; for example, "Procedure Foo(x)" matches
    /// "procedure " and yields "Foo(x)".
    /// </summary>
    private string StripPrefix(string text, string[] prefixes) {
      string lower = Support.LexUtilities.Utf8ToLower(text);
      for (int i = 0; i < prefixes.Length; i++) {
        if (lower.StartsWith(prefixes[i], StringComparison.InvariantCulture))
          return text.Substring(prefixes[i].Length);
      }
      return text;
    }

    /// <summary>
    /// True when the last child ends on a later line than the body, for example when trailing nodes
    /// follow the begin block. It is false when there is no body.
    /// </summary>
    protected override bool GetExtendEnd() {
      bool result = false;
      if (body != null && GetLastChild().GetEndLine(false) > body.GetEndLine(true))
        result = true;
      return result;
    }

    protected override string GetDisplayText() {
      string result;
      if (header.Name != null)
        result = header.Name.GetString(false);
      else {
        switch (header.Kind) {
          case MethodKind.Value1:
            result = "constructor";
            break;
          case MethodKind.Value2:
            result = "finalizer";
            break;
          default:
            result = Resources.UnnamedMethod;
            break;
        }
      }
      return result;
    }

    /// <summary>
    /// Each listed Visibility value selects a method icon; values not listed here return
    /// default(Operator).
    /// </summary>
    protected override Operator GetDisplayImage() {
      Operator result = default(Operator);
      switch (Visibility) {
        case ScopeKind.Value5:
          result = Operator.Value72;
          break;
        case ScopeKind.Value0:
          result = Operator.Method;
          break;
        case ScopeKind.Value1:
          result = Operator.StaticMethod;
          break;
        case ScopeKind.Value2:
        case ScopeKind.Value3:
        case ScopeKind.Value4:
          result = Operator.PrivateMethod;
          break;
      }
      return result;
    }

    /// <summary>
    /// A named header is formatted with a space before its name and then has its leading keyword
    /// stripped. An anonymous header gets an empty name and is not stripped.
    /// </summary>
    protected override string GetDisplayDescription() {
      if (header.Name == null)
        return string.Format(CultureInfo.InvariantCulture, header.GetHeaderFormat(), "");
      else
        return StripPrefix(string.Format(CultureInfo.InvariantCulture, header.GetHeaderFormat(), " " + header.Name.GetString(false)),
          new string[] { "method ", "procedure ", "function " });
    }

    protected override string GetDisplayDescriptionEx() {
      return GetDisplayDescription();
    }

    /// <summary>
    /// The lists are created before DoParse because parsing fills them. The prefix is added before
    /// parsing so it comes ahead of the header among the children. Visibility is set only after
    /// parsing, with Virtual checked before Override.
    /// </summary>
    public MethodImplementation(TokenList aParser, TokenList aTokens, SyntaxNode aPrefix) {
      variableSections = new List<VariableSection>();
      constantSections = new List<Clause>();
      nestedMethods = new List<MethodDeclaration>();
      Initialize(aParser, false);
      Modifiers.AddRange(aTokens);
      if (aPrefix != null) {
        Add(aPrefix);
        IsClassMember = true;
      }
      DoParse();
      if (HasModifier(TokenKind.Virtual))
        Visibility = ScopeKind.Virtual;
      else if (HasModifier(TokenKind.Override))
        Visibility = ScopeKind.Value2;
    }

    protected override void DoParse() {
      header = new MethodHeaderNode(Parser);
      ResultType = header.ReturnType;
      // A constructor-kind header always marks the method as a class member, even without a
      // "class" prefix.
      if (header.Kind == MethodKind.Value1)
        IsClassMember = true;
      Add(header);
      ParseDirectives(false, DirectiveFlags.Calling | DirectiveFlags.Value2);

      bool found;
      // Nested methods and var and const sections may come in any order and any number of times;
      // the loop repeats while an iteration found one.
      do {
        found = false;
        TokenKind token = Parser.NextToken();
        if (token == TokenKind.Method || token == TokenKind.Function || token == TokenKind.Procedure) {
          MethodDeclaration nested = new MethodDeclaration(Parser);
          AddChild(nested);
          nestedMethods.Add(nested);
          found = true;
        } else if (Parser.NextToken() == TokenKind.Var) {
          VariableSection variables = new VariableSection(Parser);
          AddChild(variables);
          variableSections.Add(variables);
          found = true;
        } else if (Parser.NextToken() == TokenKind.Const) {
          Clause constants = new Clause(Parser);
          AddChild(constants);
          constantSections.Add(constants);
          found = true;
        }
      } while (found);

      // Require, ensure and begin are tried in this fixed order. Without a begin the body stays
      // null.
      if (Parser.NextToken() == TokenKind.Require) {
        requireSection = new RequireBlock(Parser);
        AddChild(requireSection);
      }
      if (Parser.NextToken() == TokenKind.Ensure) {
        ensureSection = new EnsureBlock(Parser);
        AddChild(ensureSection);
      }
      if (Parser.NextToken() == TokenKind.Begin) {
        body = new DeclarationList(Parser, this);
        Add(body);
      }
    }

    public override string ToString() {
      return header.ToString();
    }

    public MethodHeaderNode Header { get { return header; } }

    public DeclarationList Body { get { return body; } }

    public EnsureBlock EnsureSection {
      get { return ensureSection; }
      set { ensureSection = value; }
    }

    public RequireBlock RequireSection { get { return requireSection; } }

    public List<VariableSection> VariableSections { get { return variableSections; } }

    public List<Clause> ConstantSections { get { return constantSections; } }

    public List<MethodDeclaration> NestedMethods { get { return nestedMethods; } }

    public override MessageCode NodeType { get { return MessageCode.MethodImplementation; } }
  }
}
