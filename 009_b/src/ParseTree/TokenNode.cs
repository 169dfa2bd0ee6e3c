namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A node that stands for one token of the source (a symbol, a literal, a keyword); the
    /// punctuation and keyword nodes derive from it.
    /// </summary>
    public class TokenNode : SyntaxNode
    {
        public TokenNode()
        {
        }

        public TokenNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public TokenNode(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Token; }
        }
    }

    /// <summary>
    /// A keyword of the source. Keywords that open and close one construct (begin/end, case/end,
    /// if/else, repeat/until) list each other in MatchingKeywords, so the editor can pair them.
    /// </summary>
    public class KeywordNode : TokenNode
    {
        private readonly NodeList matchingKeywords = new NodeList();

        public KeywordNode()
        {
        }

        public KeywordNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public KeywordNode(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Keyword; }
        }

        public NodeList MatchingKeywords
        {
            get { return matchingKeywords; }
        }
    }
}

namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>A ";" of the source (a statement or declaration terminator).</summary>
    public sealed class SemicolonNode : TokenNode
    {
        public SemicolonNode()
        {
        }

        public SemicolonNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public SemicolonNode(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Semicolon; }
        }
    }

    /// <summary>A "," of the source (between names, values or arguments).</summary>
    public sealed class CommaNode : TokenNode
    {
        public CommaNode()
        {
        }

        public CommaNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public CommaNode(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Comma; }
        }
    }
}

namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// The visibility keyword written before an accessor or member (private, protected, public,
    /// assembly ...), as the indexer and event declarations read it.
    /// </summary>
    public sealed class VisibilityNode : KeywordNode
    {
        public VisibilityNode()
        {
        }

        public VisibilityNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public VisibilityNode(TokenList parser) : base(parser, parser.CurrentToken)
        {
        }

        /// <summary>
        /// The scope the keyword names: private, protected, public or assembly; None for any
        /// other word.
        /// </summary>
        public ScopeKind Scope
        {
            get
            {
                switch (Token == null ? Tokens.TokenKind.Identifier : Token.Kind)
                {
                    case Tokens.TokenKind.Private: return ScopeKind.Private;
                    case Tokens.TokenKind.Protected: return ScopeKind.Protected;
                    case Tokens.TokenKind.Public: return ScopeKind.Public;
                    case Tokens.TokenKind.Assembly: return ScopeKind.Assembly;
                    default: return ScopeKind.None;
                }
            }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Modifier; }
        }
    }
}

namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>A "," between the items of a list (arguments, type parameters, set items).</summary>
    public sealed class SeparatorNode : TokenNode
    {
        public SeparatorNode()
        {
        }

        public SeparatorNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.ArgumentSeparator; }
        }
    }

    /// <summary>
    /// A "&lt;" or "&gt;" around a generic parameter list (TypeParameterList); the two list each
    /// other in Matches, as parentheses and brackets do.
    /// </summary>
    public sealed class AngleBracketNode : TokenNode, IMatchingToken
    {
        private readonly NodeList matches = new NodeList();

        public AngleBracketNode()
        {
        }

        public AngleBracketNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.AngleBracket; }
        }

        public NodeList Matches
        {
            get { return matches; }
        }

        public MatchKind MatchKind
        {
            get { return MatchKind.Value1; }
        }
    }
}
