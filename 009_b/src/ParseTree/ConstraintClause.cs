namespace ParseTree
{
    using System;
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The constraints written after a generic method's header: "where T is IComparable,
    /// U has constructor, V is class;" — one ConstraintNode each, up to the ";".
    /// </summary>
    public sealed class ConstraintClause : SyntaxNode
    {
        private readonly List<ConstraintNode> constraints = new List<ConstraintNode>();

        public ConstraintClause(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddToken(new KeywordNode(Reader, Reader.Current));
            while (true)
            {
                ConstraintNode constraint = new ConstraintNode(Reader);
                AddChild(constraint);
                constraints.Add(constraint);
                if (Reader.PeekKind() != TokenKind.Comma)
                    break;
                AddToken(new CommaNode(Reader, Reader.Current));
            }
            if (Reader.PeekKind() == TokenKind.Semicolon)
                AddToken(new SemicolonNode(Reader, Reader.Current));
            else
                ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
        }

        public List<ConstraintNode> Constraints
        {
            get { return constraints; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.ConstraintClause; }
        }

        public override bool IsKeywordContainer
        {
            get { return true; }
        }
    }

    /// <summary>
    /// One constraint on a generic parameter: "T is SomeType" (a type constraint: Type is set),
    /// "T is class" or "T is record" (a reference or value type), "T has constructor".
    /// </summary>
    public sealed class ConstraintNode : SyntaxNode
    {
        private Identifier name;
        private IReturnReference type;
        private TokenKind kind;

        public ConstraintNode(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            if (Reader.PeekKind() != TokenKind.Identifier)
            {
                ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
                return;
            }
            name = new Identifier(Reader);
            AddChild(name);
            if (Reader.PeekKind() == TokenKind.Is)
            {
                AddToken(new KeywordNode(Reader, Reader.Current));
                TokenKind next = Reader.PeekKind();
                if (next == TokenKind.Class || next == TokenKind.Record)
                {
                    kind = next;
                    AddToken(new KeywordNode(Reader, Reader.Current));
                }
                else
                {
                    kind = TokenKind.Is;
                    type = new IReturnReference(Reader);
                    AddChild(type);
                }
            }
            else if (Reader.PeekKind() == TokenKind.Identifier && string.Equals(Reader.Current.Text, "has", StringComparison.OrdinalIgnoreCase))
            {
                AddToken(new KeywordNode(Reader, Reader.Current));
                if (Reader.PeekKind() != TokenKind.Constructor)
                {
                    ReportExpected(TokenKind.Constructor, MessageSeverity.Value1);
                    return;
                }
                kind = TokenKind.Constructor;
                AddToken(new KeywordNode(Reader, Reader.Current));
            }
            else
                ReportExpected(TokenKind.Is, MessageSeverity.Value1);
        }

        /// <summary>The constrained parameter's name as written.</summary>
        public string ParameterName
        {
            get { return name == null ? null : name.GetString(false); }
        }

        /// <summary>The type the parameter must be or derive from ("is SomeType"); null for the other forms.</summary>
        public IReturnReference Type
        {
            get { return type; }
        }

        /// <summary>Whether the constraint names a type ("is SomeType").</summary>
        public bool IsTypeConstraint
        {
            get { return kind == TokenKind.Is && type != null; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Constraint; }
        }
    }
}
