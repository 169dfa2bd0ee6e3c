namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    // The one-token nodes a designator ("a.b(1)[2]") and a statement list are made of: each
    // stands for its token and tells its kind by NodeType, which completion and
    // Designator.ToString read.

    /// <summary>A name in a designator (an identifier, self).</summary>
    public sealed class NameNode : TokenNode
    {
        public NameNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Name; }
        }
    }

    /// <summary>"inherited" at the start of a designator.</summary>
    public sealed class InheritedNode : TokenNode
    {
        public InheritedNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Inherited; }
        }
    }

    /// <summary>A name with generic arguments in a designator.</summary>
    public sealed class GenericNameNode : TokenNode
    {
        public GenericNameNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.GenericName; }
        }
    }

    /// <summary>The "." (or ":") between the parts of a designator.</summary>
    public sealed class MemberAccessNode : TokenNode
    {
        public MemberAccessNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.MemberAccess; }
        }
    }

    /// <summary>A string or character literal.</summary>
    public sealed class StringNode : TokenNode
    {
        public StringNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        /// <summary>The literal's value: its text without the quotes (Helpers.Unquote).</summary>
        public string GetValue()
        {
            return CoreModel.Helpers.Unquote(GetString(false));
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.StringLiteral; }
        }
    }

    /// <summary>A ";" that stands for an empty statement (a case branch with nothing after its colon).</summary>
    public sealed class EmptyStatementNode : TokenNode
    {
        public EmptyStatementNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Empty; }
        }
    }
}
