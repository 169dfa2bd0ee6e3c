namespace ParseTree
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

        protected AttributeSectionCollection attributes = new AttributeSectionCollection();
        /// <summary>The name as the runtime knows it: generic types carry their arity ("TList`2").</summary>
        protected string simpleName;
        private QualifiedName fNameNode;
        private ParameterList fGenericParameters;
        private bool fIsGeneric;
        private ModifierNode fModifiers;
        private VisibilityNode fVisibilityClause;
        private bool fHasVisibility;

        protected abstract DeclarationKind GetDeclarationType();

        public DeclarationKind DeclarationType
        {
            get { return GetDeclarationType(); }
        }

        /// <summary>The declared name.</summary>
        public QualifiedName NameNode
        {
            get { return fNameNode; }
            protected set { fNameNode = value; }
        }

        /// <summary>The outer type named in "Name nested in Outer = ..."; null for a declaration without the clause.</summary>
        public QualifiedName NestedInName { get; set; }

        /// <summary>The declared name as written, with its qualifier.</summary>
        public string FullName
        {
            get { return fNameNode == null ? "" : fNameNode.GetString(false); }
        }

        /// <summary>The declared name as written (FullName): what the type is looked up by.</summary>
        public string TypeName
        {
            get { return FullName; }
        }

        public string SimpleName
        {
            get { return simpleName; }
        }

        /// <summary>The generic parameters written after the name; null when there are none.</summary>
        public ParameterList GenericParameters
        {
            get { return fGenericParameters; }
            protected set { fGenericParameters = value; }
        }

        public bool IsGeneric
        {
            get { return fIsGeneric; }
            protected set { fIsGeneric = value; }
        }

        /// <summary>The modifier keywords after "="; null when none are written.</summary>
        public ModifierNode Modifiers
        {
            get { return fModifiers; }
            protected set { fModifiers = value; }
        }

        /// <summary>The visibility keyword after "="; null when none is written.</summary>
        public VisibilityNode VisibilityClause
        {
            get { return fVisibilityClause; }
            protected set { fVisibilityClause = value; }
        }

        public bool HasVisibility
        {
            get { return fHasVisibility; }
            protected set { fHasVisibility = value; }
        }

        /// <summary>The attribute sections written before the declaration.</summary>
        public AttributeSectionCollection Attributes
        {
            get { return attributes; }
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
