namespace b
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A type declaration node (class block, enum, alias, delegate): the node FindEnclosingType
    /// returns, and the node a source type is made from. The subclass says what it declares.
    /// </summary>
    public abstract class NamedSymbol : SyntaxNode
    {
        public NamedSymbol()
        {
        }

        public NamedSymbol(TokenList parser) : base(parser)
        {
        }

        public NamedSymbol(TokenList parser, TokenItem token) : base(parser, token)
        {
        }

        protected abstract DeclarationKind GetDeclarationType();

        public DeclarationKind DeclarationType
        {
            get { return GetDeclarationType(); }
        }
    }

    /// <summary>
    /// What a declaration node declares. The ValueN members are the placeholders the files name;
    /// the named ones are the names the callers use, their numbers not known.
    /// </summary>
    public enum DeclarationKind
    {
        Value0,
        Value1,
        Value2,
        Value3,
        Value4,
        Value5,
        Value6,
        Type,
        Property,
        Delegate,
    }
}
