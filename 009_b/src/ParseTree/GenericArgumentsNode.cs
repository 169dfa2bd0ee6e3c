namespace ParseTree
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The type arguments written after a name in an expression, "Name&lt;T1, T2&gt;". The
    /// expression parser tries it where "&lt;" may also be the less-than operator: the list is
    /// valid only when it closes with "&gt;", and the parser rewinds when it is not.
    /// </summary>
    public sealed class GenericArgumentsNode : SyntaxNode
    {
        private readonly List<GenericArgumentNode> units = new List<GenericArgumentNode>();
        private bool valid;

        public GenericArgumentsNode(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new TokenNode(Reader, Reader.Current));
            while (true)
            {
                GenericArgumentNode unit = new GenericArgumentNode(Reader);
                AddChild(unit);
                units.Add(unit);
                if (Reader.PeekKind() == TokenKind.GreaterThan)
                {
                    AddAndAdvance(new TokenNode(Reader, Reader.Current));
                    valid = true;
                    return;
                }
                if (Reader.PeekKind() != TokenKind.Comma)
                    return;
                AddAndAdvance(new CommaNode(Reader, Reader.Current));
            }
        }

        /// <summary>The arguments in source order.</summary>
        public List<GenericArgumentNode> Units
        {
            get { return units; }
        }

        /// <summary>Whether the list was closed by "&gt;".</summary>
        public bool IsValid
        {
            get { return valid; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.㽽; }
        }
    }

    /// <summary>One type argument of a GenericArgumentsNode: the type as written.</summary>
    public sealed class GenericArgumentNode : SyntaxNode
    {
        private IReturnReference typeNode;

        public GenericArgumentNode(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            typeNode = new IReturnReference(Reader);
            AddChild(typeNode);
        }

        public IReturnReference TypeNode
        {
            get { return typeNode; }
        }

        /// <summary>The type's name; null for an array, set or pointer type.</summary>
        public QualifiedName Name
        {
            get { return typeNode == null ? null : typeNode.Name; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.GenericArgument; }
        }
    }
}
