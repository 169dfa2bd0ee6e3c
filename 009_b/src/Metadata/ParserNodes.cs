/*
 * Parse-tree nodes for parenthesised expressions, for a keyword-led prefix construct that can wrap
 * an expression, an identifier or a statement, and for a node that holds a single statement.
 * Rule_NilCoalescingOp hands off to Rule_DereferenceOp when a statement keyword follows its
 * leading keyword, so a statement can stand where an operand is parsed. A missing parenthesis is
 * reported, and parsing of that node stops.
 */
namespace ParseTree {
    using BranoMex.Prirara.Compiler;
    using CodeCompletion;
public sealed class Rule_ParenthesizedExpression : ParseNode {
    private ParseNode inner;

    protected override void DoParse()
    {

        // The current token is taken as the opening parenthesis without checking its kind.
        ParenthesisNode star = new ParenthesisNode(Parser, Parser.Current);

        AddChild(star);

        Parser.Advance(this);

        inner = ParseNode.ParseExpression(Parser);

        AddChild(inner);

        if (Parser.CurrentKind() == Tokens.TokenKind.CloseParen) 
        { 
            ParenthesisNode rightParen = new ParenthesisNode(Parser, Parser.Current);

            AddAndAdvance(rightParen);

            // The two parentheses are linked to each other through Matches only when the closing
            // one is found.
            star.Matches.Add(rightParen);
            rightParen.Matches.Add(star);
        }
        else ReportExpected(Tokens.TokenKind.CloseParen, MessageSeverity.Value1);
        
    }

    public override string ToString()
    {
        // Renders the inner expression's text wrapped in parentheses.
        return "(" + inner.ToString() + ")";
    }

    public Rule_ParenthesizedExpression(TokenList parser): base(parser) { }

    public ParseNode Expression
    {
        get
        {
            return inner;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.ParenthesizedExpression;
        }
    }
}

public sealed class Rule_NilCoalescingOp : ParseNode {
    private ParseNode firstExpression;
    private Identifier identifier;
    private bool firstIsNot;

    /// <summary>
    /// Keywords that start a statement; when one of these follows the leading keyword, the node
    /// switches to a nested statement.
    /// </summary>
    private static bool IsStatementKeyword(Tokens.TokenKind kind)
    {
        switch (kind)
        {
            case Tokens.TokenKind.Begin:
            case Tokens.TokenKind.Break:
            case Tokens.TokenKind.Case:
            case Tokens.TokenKind.Continue:
            case Tokens.TokenKind.Exit:
            case Tokens.TokenKind.For:
            case Tokens.TokenKind.If:
            case Tokens.TokenKind.Inherited:
            case Tokens.TokenKind.Locking:
            case Tokens.TokenKind.Loop:
            case Tokens.TokenKind.Raise:
            case Tokens.TokenKind.Repeat:
            case Tokens.TokenKind.Try:
            case Tokens.TokenKind.Using:
            case Tokens.TokenKind.While:
            case Tokens.TokenKind.With:
            case Tokens.TokenKind.Yield:
                return true;
            default:
                return false;
        }
    }

    protected override void DoParse()
    {
        // Whether the leading keyword is 'not' is recorded before the keyword is consumed, and
        // IsPrefix reports it.
        firstIsNot = Parser.CurrentKind() == Tokens.TokenKind.Not;

        AddChild(new KeywordNode(Parser, Parser.Current));

        Parser.Advance(this);

        if (IsStatementKeyword(Parser.CurrentKind()))
        {
            firstExpression = new Rule_DereferenceOp(Parser);

            AddChild(firstExpression);

            return;
        }

        if (firstIsNot)
        {
            // After 'not', a 'nil' keyword is consumed and parsing continues; anything else is
            // parsed as a whole expression and ends the node.
            if (Parser.CurrentKind() == Tokens.TokenKind.Nil)
            {
                AddChild(new KeywordNode(Parser, Parser.Current));

                Parser.Advance(this);
            }
            else
            {
                firstExpression = ParseNode.ParseExpression(Parser);

                AddChild(firstExpression);

                return;
            }
        }

        // This is checked again because a statement keyword can also follow 'not nil'.
        if (IsStatementKeyword(Parser.CurrentKind()))
        {
            firstExpression = new Rule_DereferenceOp(Parser);

            AddChild(firstExpression);
        }
        else
        {
            // An identifier is read unless '(' comes right away.
            if (Parser.CurrentKind() != Tokens.TokenKind.OpenParen)
            {
                identifier = new Identifier(Parser);

                AddChild(identifier);
            }

            // Once 'not nil' has been consumed, a parenthesised expression is required; otherwise
            // it is parsed only when '(' follows. For example, a keyword followed by a name with
            // no '(' ends with only Identifier set.
            if (Parser.CurrentKind() == Tokens.TokenKind.OpenParen || firstIsNot)
            {
                if (Parser.CurrentKind() != Tokens.TokenKind.OpenParen) {ReportExpected(Tokens.TokenKind.OpenParen, MessageSeverity.Value1);

                    return;}

                AddAndAdvance(new ParenthesisNode(Parser, Parser.Current));

                firstExpression = ParseNode.ParseExpression(Parser);

                AddChild(firstExpression);

                if (Parser.CurrentKind() != Tokens.TokenKind.CloseParen) {ReportExpected(Tokens.TokenKind.CloseParen, MessageSeverity.Value1);

                    return;}

                AddAndAdvance(new ParenthesisNode(Parser, Parser.Current));
            }
        }
    }

    public Rule_NilCoalescingOp(TokenList parser): base(parser) { }

    public override bool IsKeywordContainer
    {
        get
        {
            return true;
        }
    }

    public Identifier Identifier
    {
        get
        {
            return identifier;
        }
    }


    public bool IsPrefix
    {
        get
        {
            return firstIsNot;
        }
    }


    public ParseNode FirstExpression
    {
        get
        {
            return firstExpression;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.NilCoalescingOp;
        }
    }
} // endclass Rule_NilCoalescingOp

public sealed class Rule_DereferenceOp : ParseNode {
    private Statement statement;
    private Statement secondOperand;

    protected override void DoParse()
    {
        // Parses exactly one statement, which becomes the only child.
        statement = new Statement(Parser);

        AddChild(statement);
    }

    public Rule_DereferenceOp(TokenList parser): base(parser) { }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.DereferenceOp;
        }
    }

    /// <summary>
    /// DoParse never sets SecondOperand; it holds only what is assigned through the setter.
    /// </summary>
    public Statement SecondOperand
    {
        get
        {
            return secondOperand;
        }
        set
        {
            secondOperand = value;
        }
    }
}
}
