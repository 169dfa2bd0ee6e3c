namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A keyword that names a built-in type (Integer, Word, Byte as an enum's underlying type;
    /// array, sequence, ...), so completion can tell it from other keywords.
    /// </summary>
    public sealed class BuiltInTypeNode : TokenNode
    {
        public BuiltInTypeNode()
        {
        }

        public BuiltInTypeNode(TokenList parser, TokenItem context) : base(parser, context)
        {
        }

        public BuiltInTypeNode(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.BuiltinType; }
        }
    }
}
