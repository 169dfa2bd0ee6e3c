/*
 * Parse-tree nodes for keyword-led construction expressions, array construction, modifier-prefixed
 * type expressions, indexed elements and member access. Each DoParse reads tokens from the shared
 * token list, adds child nodes in source order and keeps the significant children in fields for
 * consumers. When a required token is missing, the parse reports the expected token and stops
 * early, which leaves the later fields null, so readers must check for null. An argument list is
 * parsed only when an open parenthesis follows the type identifier.
 */
namespace ParseTree {
    using BranoMex.Prirara.Compiler;
    using CodeCompletion;

public sealed class Rule_NewExpression : ParseNode {
    private Identifier identifier;
    private ArgumentList arguments;

    protected override void DoParse()
    {
        // The current token is taken as the leading keyword; it is added as a child and consumed
        // before the type name is read.
        AddChild(new KeywordNode(Parser, Parser.Current));
        Parser.Advance(this);
        identifier = new Identifier(Parser);
        AddChild(identifier);
        // Arguments stays null when no '(' follows the name.
        if (Parser.CurrentKind() == Tokens.TokenKind.OpenParen)
        {
            arguments = new ArgumentList(Parser);
            AddChild(arguments);
        }
    }

    public Rule_NewExpression(TokenList parser): base(parser) { }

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

    public ArgumentList Arguments
    {
        get
        {
            return arguments;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.NewExpression;
        }
    }
}

public class Rule_IndexedElement : ParseNode {
    private ParseNode element;
    private Identifier index;

    public Rule_IndexedElement(TokenList parser): base(parser) { }

    protected override void DoParse()
    {
        // The identifier comes first, and a parenthesised expression must follow it.
        index = new Identifier(Parser);
        if (Parser.CurrentKind() != Tokens.TokenKind.OpenParen)
        {
            // Without '(', the error is reported and Element stays null.
            ReportExpected(Tokens.TokenKind.OpenParen, MessageSeverity.Value1);
            return;
        }
        AddAndAdvance(new ParenthesisNode(Parser, Parser.Current));
        element = ParseNode.ParseExpression(Parser);
        // A missing ')' is reported after the inner expression has been parsed, so Element can be
        // set even though the closing parenthesis is absent.
        if (Parser.CurrentKind() != Tokens.TokenKind.CloseParen)
        {
            ReportExpected(Tokens.TokenKind.CloseParen, MessageSeverity.Value1);
            return;
        }
        AddAndAdvance(new ParenthesisNode(Parser, Parser.Current));
    }

    public Identifier Index
    {
        get
        {
            return index;
        }
    }

    public ParseNode Element
    {
        get
        {
            return element;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.IndexedElement;
        }
    }
}

public sealed class Rule_NewArrayExpression : ParseNode {
    private Identifier identifier;
    private ArgumentList arguments;
    private BracketNode brackets;

    protected override void DoParse()
    {
        AddChild(new KeywordNode(Parser, Parser.Current));
        Parser.Advance(this);
        // An optional bracket group after the keyword is kept in Brackets; the 'of' keyword is
        // required after it.
        if (Parser.CurrentKind() == Tokens.TokenKind.OpenBracket)
        {
            brackets = new BracketNode(Parser);
            AddAndAdvance(brackets);
        }
        if (Parser.CurrentKind() == Tokens.TokenKind.Of) AddAndAdvance(new KeywordNode(Parser, Parser.Current)); else
        {
            // Without 'of', the node ends here with Identifier and Arguments both null.
            ReportExpected(Tokens.TokenKind.Of, MessageSeverity.Value1);
            return;
        }
        identifier = new Identifier(Parser);
        AddChild(identifier);
        if (Parser.CurrentKind() == Tokens.TokenKind.OpenParen)
        {
            arguments = new ArgumentList(Parser);
            AddChild(arguments);
        }
    }

    public Rule_NewArrayExpression(TokenList parser): base(parser) { }

    public override bool IsKeywordContainer
    {
        get
        {
            return true;
        }
    }

    public BracketNode Brackets
    {
        get
        {
            return brackets;
        }
    }

    public Identifier Identifier
    {
        get
        {
            return identifier;
        }
    }

    public ArgumentList Arguments
    {
        get
        {
            return arguments;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.NewArrayExpression;
        }
    }
}

public sealed class Rule_ModifierExpression : ParseNode {
    private ModifierKind modifier;
    private ArgumentList arguments;
    private Identifier identifier;

    protected override void DoParse()
    {
        // There are three openings. 'static' must be followed by 'class', 'partial' may be
        // followed by 'class', and any other token is taken alone as the keyword. Modifier is set
        // only in the first two cases and otherwise keeps its default value.
        if (Parser.CurrentKind() == Tokens.TokenKind.Static)
        {
            AddAndAdvance(new KeywordNode(Parser, Parser.Current));
            modifier = ModifierKind.Static;
            if (Parser.CurrentKind() == Tokens.TokenKind.Class) AddAndAdvance(new KeywordNode(Parser, Parser.Current)); else
            {
                ReportExpected(Tokens.TokenKind.Class, MessageSeverity.Value1);
                return;
            }
        }
        else if (Parser.CurrentKind() == Tokens.TokenKind.Partial)
        {
            AddAndAdvance(new KeywordNode(Parser, Parser.Current));
            modifier = ModifierKind.Partial;
            if (Parser.CurrentKind() == Tokens.TokenKind.Class) AddAndAdvance(new KeywordNode(Parser, Parser.Current));
        }
        else
        {
            AddChild(new KeywordNode(Parser, Parser.Current));
            Parser.Advance(this);
        }
        // All three paths then require 'of' before the type identifier.
        if (Parser.CurrentKind() == Tokens.TokenKind.Of) AddAndAdvance(new KeywordNode(Parser, Parser.Current)); else
        {
            ReportExpected(Tokens.TokenKind.Of, MessageSeverity.Value1);
            return;
        }
        identifier = new Identifier(Parser);
        AddChild(identifier);
        if (Parser.CurrentKind() == Tokens.TokenKind.OpenParen)
        {
            arguments = new ArgumentList(Parser);
            AddChild(arguments);
        }
    }

    public Rule_ModifierExpression(TokenList parser): base(parser) { }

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

    public ArgumentList Arguments
    {
        get
        {
            return arguments;
        }
    }

    public ModifierKind Modifier
    {
        get
        {
            return modifier;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.ModifierExpression;
        }
    }
}

public class Rule_MemberAccess : ParseNode {
    private ParseNode target;
    private SyntaxNode operatorNode;
    private ParseNode member;

    /// <summary>
    /// The target has already been parsed by the caller and is passed in; DoParse adds it as the
    /// first child.
    /// </summary>
    public Rule_MemberAccess(TokenList parser, ParseNode target): base(parser)
    {
        this.target = target;
    }

    protected override void DoParse()
    {
        AddChild(target);
        // A '[' right after the target makes the member an array-bounds node with no operator
        // token, so Operator stays null.
        if (Parser.CurrentKind() == Tokens.TokenKind.OpenBracket) member = new ArrayBounds(Parser); else
        {
            // A colon counts as member access only while the parser's DisableColon flag is clear.
            // When the flag is set, the colon becomes a plain operator node, as does any other
            // token that is not a dot.
            if (Parser.CurrentKind() == Tokens.TokenKind.Colon && (Parser.Flags & ParserState.DisableColon) == 0) operatorNode = AddAndAdvance(new MemberAccessNode(Parser, Parser.Current));
            else if (Parser.CurrentKind() == Tokens.TokenKind.Dot) operatorNode = AddAndAdvance(new MemberAccessNode(Parser, Parser.Current));
            else operatorNode = AddAndAdvance(new OperatorNode(Parser, Parser.Current));
            // Whatever the operator, the member after it is parsed as a designator.
            member = new Designator(Parser);
        }
        AddChild(member);
    }

    public ParseNode Target
    {
        get
        {
            return target;
        }
    }

    public SyntaxNode Operator
    {
        get
        {
            return operatorNode;
        }
    }

    public ParseNode Member
    {
        get
        {
            return member;
        }
    }

    public override MessageCode NodeType
    {
        get
        {
            return MessageCode.MemberAccess;
        }
    }
}
}
