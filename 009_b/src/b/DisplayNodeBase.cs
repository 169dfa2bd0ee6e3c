namespace b
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A declaration node the editor lists and describes (constant, enum value, indexer, event,
    /// field, property, method): the subclass gives its text, image and descriptions.
    /// </summary>
    public abstract class DisplayNodeBase : SyntaxNode
    {
        protected AttributeSectionCollection attributes = new AttributeSectionCollection();
        /// <summary>The modifier tokens written before the declaration (class, public, ...).</summary>
        protected TokenList m_Modifiers = new TokenList();

        public DisplayNodeBase()
        {
        }

        public DisplayNodeBase(TokenList parser) : base(parser)
        {
        }

        public DisplayNodeBase(TokenList parser, TokenItem token) : base(parser, token)
        {
        }

        protected abstract string GetDisplayText();
        protected abstract Operator GetDisplayImage();
        protected abstract string GetDisplayDescription();
        protected abstract string GetDisplayDescriptionEx();

        public string DisplayText
        {
            get { return GetDisplayText(); }
        }

        public Operator DisplayImage
        {
            get { return GetDisplayImage(); }
        }

        public string DisplayDescription
        {
            get { return GetDisplayDescription(); }
        }

        public string DisplayDescriptionEx
        {
            get { return GetDisplayDescriptionEx(); }
        }

        /// <summary>The type written after the declaration's name (a constant's, event's or indexer's); null when none is.</summary>
        public SyntaxNode DataType { get; protected set; }

        /// <summary>The visibility the declaration has: its section's, or its own modifier's.</summary>
        public ScopeKind Visibility { get; set; }

        /// <summary>Whether the declaration is a class (static) member.</summary>
        public bool IsClassMember { get; set; }

        /// <summary>Whether the member is a class (static) member (as IsClassMember).</summary>
        public bool IsStatic { get { return IsClassMember; } }

        /// <summary>The ";" that ends the declaration; null while it is missing.</summary>
        public SyntaxNode Terminator { get; protected set; }

        public TokenList Modifiers
        {
            get { return m_Modifiers; }
        }

        /// <summary>Whether a modifier token of the kind was written before the declaration.</summary>
        public bool HasModifier(Tokens.TokenKind kind)
        {
            if (m_Modifiers != null)
                foreach (TokenItem token in m_Modifiers)
                    if (token.Kind == kind)
                        return true;
            return false;
        }

        /// <summary>The attribute sections written before the declaration.</summary>
        public AttributeSectionCollection Attributes
        {
            get { return attributes; }
        }
    }
}
