namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A member declaration with a type after its name (field, property): the declared type
    /// node, the modifier tokens written before it, the scope it sits in and its ";".
    /// </summary>
    public abstract class FieldNode : DisplayNodeBase
    {
        protected SyntaxNode m_ReturnType;
        protected ScopeKind m_Scope;
        protected SemicolonNode m_Terminator;

        public FieldNode()
        {
        }

        public FieldNode(TokenList parser) : base(parser)
        {
        }

        public FieldNode(TokenList parser, TokenItem token) : base(parser, token)
        {
        }

        /// <summary>The declared type; null until the type has been parsed.</summary>
        public SyntaxNode FieldType
        {
            get { return m_ReturnType; }
        }

        /// <summary>The declared visibility (Visibility), as a field member reads it.</summary>
        public ScopeKind VisibilityToken
        {
            get { return Visibility; }
        }

        public new ScopeKind Scope
        {
            get { return m_Scope; }
        }

        /// <summary>The declared type as a type reference node (FieldType); null until parsed.</summary>
        public override IReturnReference TypeNode
        {
            get { return m_ReturnType as IReturnReference; }
        }

        /// <summary>The declared type (as TypeNode).</summary>
        public IReturnReference Type
        {
            get { return TypeNode; }
        }

        /// <summary>How many names the declaration has; they are its first name children (a comma between two is a child too).</summary>
        public int NameCount { get; protected set; }

        /// <summary>The name at the given place among the NameCount name children.</summary>
        public QualifiedName GetName(int index)
        {
            foreach (SyntaxNode child in Children)
                if (child is QualifiedName && index-- == 0)
                    return (QualifiedName)child;
            return null;
        }

        /// <summary>
        /// The entries that declaring the member inserts: the member itself first, then what it
        /// needs beside it (a property's getter and setter).
        /// </summary>
        internal abstract Configuration.ParseOptions[] InternalGetExpansion(string scopeName, CodeCompletion.CodeCompletionProvider provider);
    }
}
