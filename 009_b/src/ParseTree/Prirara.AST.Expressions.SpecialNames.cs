/*
 * Parses expressions by recursive descent over a TokenList, with one static method per precedence
 * level. ParseExpression handles relational operators over ParseSimpleExpression's additive ones,
 * which sit over ParseTerm's multiplicative ones, which sit over ParseFactor's operands.
 * ParseFactor picks a node type from the current token, using one-token lookahead and, for
 * parentheses, TryParseLambda's backtracking scan. It then hands the operand to ParsePostfix,
 * whose behaviour on ':' and generic brackets depends on the parser's Flags. Each binary loop
 * folds operators left to right into BinaryExpression nodes, and LambdaExpression reads a
 * parameter list, the arrow, and either a begin-block statement or an expression body.
 */
namespace ParseTree
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using Tokens = global::Tokens.TokenKind;

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class ParseNode : SyntaxNode
  {
    public ParseNode(TokenList ahParser) : base(ahParser)
    {
    }

    /// <summary>For a node that takes an already parsed part before it reads on (a postfix form).</summary>
    protected ParseNode()
    {
    }

    /// <summary>
    /// Rebuilds source-like text from the children in order. Tokens whose kind IsKeywordKind
    /// accepts are written with a space on each side, and other children by their own ToString, so
    /// nested nodes render recursively.
    /// </summary>
    public override String ToString()
    {
      var lBuilder = new System.Text.StringBuilder("");
      if (this != null)
        foreach (SyntaxNode el in this)
          if (IsKeywordKind(el.Token.Kind))
            lBuilder.AppendFormat(" {0} ", el.Token.Text);
          else
            lBuilder.Append(el.ToString());
      return lBuilder.ToString();
    }

    /// <summary>
    /// Decides whether the current token starts a lambda and leaves the position where it began. A
    /// leading arrow means a parameterless lambda. Otherwise the opening token is skipped, and the
    /// scan accepts only ')' or a comma-separated run of identifiers closed by ')', followed by an
    /// arrow. For example, '(a, b) =&gt;' yields a lambda, while '(a + b)' fails at '+'. Every exit
    /// restores the saved position, so a lambda is parsed from its opening bracket and a null
    /// result leaves the caller untouched.
    /// </summary>
    public static LambdaExpression TryParseLambda(TokenList ahParser)
    {
      if (ahParser.CurrentKind() == Tokens.Arrow)
        return new LambdaExpression(ahParser);
      var lSaveStart = ahParser.Position;
      ahParser.NextToken();
      if (ahParser.CurrentKind() == Tokens.CloseRound)
      {
        ahParser.NextToken();
        if (ahParser.CurrentKind() == Tokens.Arrow)
        {
          ahParser.Position = lSaveStart;
          return new LambdaExpression(ahParser);
        }
        ahParser.Position = lSaveStart;
        return null;
      }
      // Each pass expects an identifier, then either ')' (which must be followed by the arrow) or
      // a comma before the next identifier. End of file or any other token aborts with null.
      while (true)
      {
        if (ahParser.IsEndOfFile || ahParser.Token.Kind != Tokens.Identifier)
        {
          ahParser.Position = lSaveStart;
          return null;
        }
        ahParser.NextToken();
        if (!ahParser.IsEndOfFile && ahParser.Token.Kind == Tokens.CloseRound)
        {
          ahParser.NextToken();
          if (!ahParser.IsEndOfFile && ahParser.Token.Kind == Tokens.Arrow)
          {
            ahParser.Position = lSaveStart;
            return new LambdaExpression(ahParser);
          }
          ahParser.Position = lSaveStart;
          return null;
        }
        if (!ahParser.IsEndOfFile && ahParser.Token.Kind == Tokens.Comma)
          ahParser.NextToken();
        else
        {
          ahParser.Position = lSaveStart;
          return null;
        }
      }
    }

    /// <summary>
    /// Parses the multiplicative level. It reads a factor, and while a multiplying operator
    /// follows, it makes the tree so far the left operand of a new BinaryExpression, so 'a * b div
    /// c' becomes (a * b) div c. 'and', 'shl', 'shr' and 'as' bind at this level too, tighter than
    /// '+', 'or' and the relational operators.
    /// </summary>
    public static ParseNode ParseTerm(TokenList ahParser)
    {
      ParseNode lNode = ParseFactor(ahParser);
      if (lNode == null) return null;
      ahParser.SetCurrentNode(lNode);
      while (!ahParser.IsEndOfFile && IsMultiplyOperator(ahParser.Token.Kind))
      {
        BinaryOperator lOperator;
        switch (ahParser.Token.Kind)
        {
          case Tokens.Asterisk: lOperator = BinaryOperator.Multiply; break;
          case Tokens.Slash: lOperator = BinaryOperator.Divide; break;
          case Tokens.Div: lOperator = BinaryOperator.IntegerDivide; break;
          case Tokens.Mod: lOperator = BinaryOperator.Modulus; break;
          case Tokens.And: lOperator = BinaryOperator.And; break;
          case Tokens.Shl: lOperator = BinaryOperator.ShiftLeft; break;
          case Tokens.Shr: lOperator = BinaryOperator.ShiftRight; break;
          case Tokens.As: lOperator = BinaryOperator.As; break;
          default: lOperator = BinaryOperator.Add; break;
        }
        lNode = new BinaryExpression(ahParser, lNode, lOperator);
      }
      return lNode;
    }

    /// <summary>
    /// Lists the token kinds that keep ParseTerm's loop going; each has its own case in that
    /// switch.
    /// </summary>
    private static bool IsMultiplyOperator(Tokens aKind)
    {
      return aKind == Tokens.Div || aKind == Tokens.Asterisk || aKind == Tokens.And || aKind == Tokens.Slash
        || aKind == Tokens.Mod || aKind == Tokens.Shl || aKind == Tokens.Shr || aKind == Tokens.As;
    }

    /// <summary>
    /// Parses one operand and then its postfix suffixes. The node type is chosen from the current
    /// token and, for some words, from the token after it.
    /// </summary>
    public static ParseNode ParseFactor(TokenList ahParser)
    {
      ParseNode lResult = null;
      ParseNode lNode;
      bool lIsDesignator;
      if (ahParser.Token.IsKeyword)
      {
        var lKind = ahParser.Token.Kind;
        // The keywords the switch below gives a node of their own ("new", typeof, sizeof, not,
        // old, if and case expressions) are no designators either: a designator does not read them.
        lIsDesignator = !(lKind == Tokens.Create || lKind == Tokens.Sequence || lKind == Tokens.Parallel
          || lKind == Tokens.Array || lKind == Tokens.Queryable
          || lKind == Tokens.New || lKind == Tokens.TypeOf || lKind == Tokens.SizeOf || lKind == Tokens.Not
          || lKind == Tokens.Old || lKind == Tokens.If || lKind == Tokens.Case);
      }
      else
        lIsDesignator = false;

      // Keywords outside the excluded set are read as designators; every other token is routed by
      // kind below.
      if (lIsDesignator)
        lNode = new Designator(ahParser);
      else
      {
        switch (ahParser.CurrentKind())
        {
          case Tokens.IntegerLiteral:
          case Tokens.RealLiteral:
          case Tokens.StringLiteral:
          case Tokens.CharLiteral:
          case Tokens.HexLiteral:
          case Tokens.CharCodeLiteral:
          case Tokens.Result:
          case Tokens.True:
          case Tokens.False:
            lNode = new Designator(ahParser);
            break;
          case Tokens.At:
          case Tokens.Not:
          case Tokens.Plus:
          case Tokens.Minus:
          case Tokens.Old:
            lNode = new UnaryExpression(ahParser);
            break;
          case Tokens.Caret:
            lNode = new PointerTypeExpression(ahParser);
            break;
          case Tokens.If:
            lNode = new IfExpression(ahParser);
            break;
          case Tokens.Create:
          case Tokens.New:
            lNode = new NewExpression(ahParser);
            break;
          case Tokens.TypeOf:
            lNode = new TypeOfExpression(ahParser);
            break;
          case Tokens.SizeOf:
            lNode = new SizeOfExpression(ahParser);
            break;
          case Tokens.Self:
          case Tokens.Inherited:
          case Tokens.Nil:
            lNode = new KeywordExpression1(ahParser);
            break;
          case Tokens.Case:
            lNode = new CaseExpression(ahParser);
            break;
          case Tokens.OpenSquare:
            lNode = new SetConstructor(ahParser);
            break;
          case Tokens.Identifier:
          case Tokens.String:
          case Tokens.Object:
          case Tokens.Sequence:
          case Tokens.Parallel:
          case Tokens.Future:
          case Tokens.Array:
          case Tokens.Queryable:
            // One token of lookahead separates constructs that start with these words. 'array'
            // before '[' or 'of' is an array creation, while 'parallel sequence', 'queryable of',
            // 'queryable sequence' and 'sequence of' are modifier forms. An identifier directly
            // before an arrow is a one-parameter lambda, and anything else is a designator.
            if (ahParser.Token.Kind == Tokens.Array
              && (ahParser.PeekNext().Kind == Tokens.OpenSquare || ahParser.PeekNext().Kind == Tokens.Of))
              lNode = new Rule_NewArrayExpression(ahParser);
            else if (ahParser.Token.Kind == Tokens.Parallel && ahParser.PeekNext().Kind == Tokens.Sequence)
              lNode = new Rule_ModifierExpression(ahParser);
            else if (ahParser.Token.Kind == Tokens.Queryable
              && (ahParser.PeekNext().Kind == Tokens.Of || ahParser.PeekNext().Kind == Tokens.Sequence))
              lNode = new Rule_ModifierExpression(ahParser);
            else if (ahParser.Token.Kind == Tokens.Sequence && ahParser.PeekNext().Kind == Tokens.Of)
              lNode = new Rule_ModifierExpression(ahParser);
            else if (ahParser.PeekNext().Kind == Tokens.Arrow && ahParser.Token.Kind == Tokens.Identifier)
              lNode = new LambdaExpression(ahParser);
            else
              lNode = new Designator(ahParser);
            break;
          case Tokens.OpenRound:
          case Tokens.Arrow:
            // A parenthesis or arrow is first tried as a lambda. Only when TryParseLambda returns
            // null, with the position unchanged, is it parsed as a parenthesized expression.
            lNode = TryParseLambda(ahParser);
            if (lNode == null)
            {
              var lSaveOptions = ahParser.Flags;
              // Clears DisableColon for the contents of the parentheses so ParsePostfix accepts
              // ':' suffixes inside them. The caller's flags are restored afterwards, so the outer
              // context keeps its setting.
              ahParser.Flags = ahParser.Flags & ~ParserState.DisableColon;
              lNode = new Rule_ParenthesizedExpression(ahParser);
              ahParser.Flags = lSaveOptions;
            }
            break;
          default:
            // Any other token yields a placeholder node holding that token plus an 'expression
            // expected' error. Parsing goes on, and this node still passes through ParsePostfix.
            lNode = new ParseNode(ahParser);
            lNode.AddChild(new TokenNode(ahParser, ahParser.Token));
            lNode.AttachNotification(MessageKind.Error, BranoMex.Prirara.Compiler.Properties.Resources.ExpressionExpected, MessageSeverity.Value0);
            break;
        }
      }
      if (lNode != null) lResult = ParsePostfix(lNode, ahParser);
      return lResult;
    }

    /// <summary>
    /// Parses the additive level the same way as ParseTerm, one step looser. Terms are joined by
    /// '+', '-', 'or' and 'xor' and grouped left to right, so 'a - b + c' is (a - b) + c.
    /// </summary>
    public static ParseNode ParseSimpleExpression(TokenList ahParser)
    {
      ParseNode lNode = ParseTerm(ahParser);
      if (lNode == null) return null;
      ahParser.SetCurrentNode(lNode);
      while (!ahParser.IsEndOfFile && IsAddOperator(ahParser.Token.Kind))
      {
        BinaryOperator lOperator;
        switch (ahParser.Token.Kind)
        {
          case Tokens.Plus: lOperator = BinaryOperator.Add; break;
          case Tokens.Minus: lOperator = BinaryOperator.Subtract; break;
          case Tokens.Or: lOperator = BinaryOperator.Or; break;
          case Tokens.Xor: lOperator = BinaryOperator.Xor; break;
          default: lOperator = BinaryOperator.Add; break;
        }
        lNode = new BinaryExpression(ahParser, lNode, lOperator);
      }
      return lNode;
    }

    private static bool IsAddOperator(Tokens aKind)
    {
      return aKind == Tokens.Plus || aKind == Tokens.Minus || aKind == Tokens.Or || aKind == Tokens.Xor;
    }

    /// <summary>
    /// Parses the relational level over simple expressions and returns a new ParseNode whose one
    /// child is the resulting tree. 'not' counts as an operator only in 'not in', and 'is' becomes
    /// IsNot when 'not' follows it. Operators group left to right, so 'a &lt; b = c' is (a &lt; b)
    /// = c.
    /// </summary>
    public static ParseNode ParseExpression(TokenList ahParser)
    {
      BinaryOperator lOperator = default(BinaryOperator);
      ParseNode lNode = ParseSimpleExpression(ahParser);
      if (lNode == null) return null;
      ahParser.SetCurrentNode(lNode);
      while (!ahParser.IsEndOfFile && IsRelationalOperator(ahParser.Token.Kind))
      {
        if (ahParser.Token.Kind == Tokens.Not)
        {
          if (ahParser.PeekNext() != null && ahParser.PeekNext().Kind == Tokens.In)
            lOperator = BinaryOperator.NotIn;
          else
          {
            // A 'not' without 'in' is kept as a token child of the left operand and reported as
            // expecting 'in'.
            var lNot = new TokenNode(ahParser, ahParser.Token);
            lNode.Add(lNot);
            lNot.ReportExpected(Tokens.In, MessageSeverity.Value1);
          }
        }
        else if (ahParser.Token.Kind == Tokens.Is)
        {
          if (ahParser.PeekNext() != null && ahParser.PeekNext().Kind == Tokens.Not)
            lOperator = BinaryOperator.IsNot;
          else
            lOperator = BinaryOperator.Is;
        }
        else
        {
          switch (ahParser.CurrentKind())
          {
            case Tokens.Equal: lOperator = BinaryOperator.Equal; break;
            case Tokens.NotEqual: lOperator = BinaryOperator.NotEqual; break;
            case Tokens.Less: lOperator = BinaryOperator.Less; break;
            case Tokens.LessOrEqual: lOperator = BinaryOperator.LessOrEqual; break;
            case Tokens.Greater: lOperator = BinaryOperator.Greater; break;
            case Tokens.GreaterOrEqual: lOperator = BinaryOperator.GreaterOrEqual; break;
            case Tokens.In: lOperator = BinaryOperator.In; break;
            case Tokens.Is: lOperator = BinaryOperator.Is; break;
            case Tokens.Implies: lOperator = BinaryOperator.Implies; break;
            default: lOperator = BinaryOperator.Add; break;
          }
        }
        lNode = new BinaryExpression(ahParser, lNode, lOperator);
      }
      var lResult = new ParseNode(ahParser);
      lResult.Add(lNode);
      return lResult;
    }

    /// <summary>
    /// Lists the token kinds that keep ParseExpression's loop going; 'not' is included so that 'not
    /// in' can be recognised.
    /// </summary>
    private static bool IsRelationalOperator(Tokens aKind)
    {
      return aKind == Tokens.Greater || aKind == Tokens.GreaterOrEqual || aKind == Tokens.Less
        || aKind == Tokens.Equal || aKind == Tokens.LessOrEqual || aKind == Tokens.NotEqual
        || aKind == Tokens.In || aKind == Tokens.Not || aKind == Tokens.Is || aKind == Tokens.Implies;
    }

    /// <summary>
    /// Wraps aNode in suffix nodes for as long as a suffix token follows, each new node taking the
    /// tree built so far, so in 'p.x^' the dereference wraps the member access. '^', '.' and '['
    /// always continue the loop. ':' continues it only while DisableColon is clear, and the generic
    /// opener only while DisallowGenerics is clear, so callers can keep those tokens for an
    /// enclosing construct. The first other token ends the loop.
    /// </summary>
    public static ParseNode ParsePostfix(ParseNode aNode, TokenList ahParser)
    {
      while (true)
      {
        var lKind = ahParser.CurrentKind();
        if (lKind == Tokens.Caret) { aNode = new DereferenceExpression(ahParser, aNode); continue; }
        if ((lKind == Tokens.Colon && (ahParser.Flags & ParserState.DisableColon) == 0)
          || (lKind == Tokens.OpenGeneric && (ahParser.Flags & ParserState.DisallowGenerics) == 0)
          || lKind == Tokens.Dot
          || lKind == Tokens.OpenSquare)
          aNode = new PostfixExpression(ahParser, aNode);
        else
          break;
      }
      return aNode;
    }

    public override MessageCode NodeType { get { return MessageCode.Value129; } }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class LambdaExpression : ParseNode
  {
    /// <summary>
    /// Set only for a 'begin' body; it stays null for an expression body.
    /// </summary>
    private Statement trailer;
    /// <summary>
    /// Set only for an expression body; it stays null for a 'begin' body.
    /// </summary>
    private ParseNode expression;

    /// <summary>
    /// Parses 'x =&gt;', '() =&gt;', '(a, b) =&gt;' or a bare '=&gt;', followed by a body. The
    /// opening and closing bracket nodes are recorded as each other's match. A missing identifier,
    /// ')' or arrow is reported and parsing stops there, which leaves the node with both body
    /// fields null.
    /// </summary>
    protected override void DoParse()
    {
      if (Parser.CurrentKind() == Tokens.Identifier)
        Parameters.Add(AddChild(new QualifiedName(Parser, QualifiedNameMode.Value0)) as QualifiedName);
      else if (Parser.CurrentKind() == Tokens.OpenRound)
      {
        var lOpen = new BracketNode(Parser, Parser.Token);
        AddChild(lOpen);
        BracketNode lClose;
        if (Parser.CurrentKind() == Tokens.CloseRound)
        {
          lClose = new BracketNode(Parser, Parser.Token);
          AddChild(lClose);
          lClose.Matches.Add(lOpen);
          lOpen.Matches.Add(lClose);
        }
        else
          while (true)
          {
            // Each pass reads one identifier parameter, then a comma continues the list and ')'
            // closes it.
            if (Parser.CurrentKind() == Tokens.Identifier)
            {
              var lName = new QualifiedName(Parser, QualifiedNameMode.Value0);
              Parameters.Add(lName);
              AddChild(lName);
            }
            else
            {
              ReportExpected(Tokens.Identifier, MessageSeverity.Value1);
              return;
            }
            if (Parser.CurrentKind() == Tokens.Comma)
              AddChild(new SeparatorNode(Parser, Parser.Token));
            else
            {
              if (Parser.CurrentKind() == Tokens.CloseRound)
              {
                lClose = new BracketNode(Parser, Parser.Token);
                AddChild(lClose);
                lClose.Matches.Add(lOpen);
                lOpen.Matches.Add(lClose);
                break;
              }
              ReportExpected(Tokens.CloseRound, MessageSeverity.Value1);
              return;
            }
          }
      }
      else if (Parser.CurrentKind() != Tokens.Arrow)
      {
        ReportExpected(Tokens.Identifier, MessageSeverity.Value1);
        return;
      }
      if (Parser.CurrentKind() != Tokens.Arrow)
      {
        ReportExpected(Tokens.Arrow, MessageSeverity.Value1);
        return;
      }
      AddChild(new TokenNode(Parser, Parser.Token));
      // A 'begin' keyword makes the body a statement stored in trailer; anything else is parsed as
      // an expression stored in expression. After a complete parse exactly one of the two is set.
      if (Parser.CurrentKind() == Tokens.Begin)
        trailer = AddChild(new Statement(Parser)) as Statement;
      else
        expression = AddChild(ParseNode.ParseExpression(Parser)) as ParseNode;
    }

    /// <summary>
    /// C# runs this initializer before the base constructor, so the list exists whenever DoParse
    /// adds to it.
    /// </summary>
    private List<QualifiedName> parameters = new List<QualifiedName>();

    public LambdaExpression(TokenList ahParser) : base(ahParser)
    {
    }

    public List<QualifiedName> Parameters { get { return parameters; } }

    public ParseNode Expression { get { return expression; } }

    /// <summary>The lambda's expression body (as Expression); null for a statement body.</summary>
    public ParseNode Body { get { return expression; } }

    /// <summary>
    /// Returns the statement body, or null when the lambda has an expression body.
    /// </summary>
    public Statement Trailer { get { return trailer; } }

    public override MessageCode NodeType { get { return MessageCode.LambdaExpression; } }
  }
}
