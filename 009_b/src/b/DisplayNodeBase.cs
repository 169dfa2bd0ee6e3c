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

        /// <summary>The attribute sections written before the declaration.</summary>
        public AttributeSectionCollection Attributes
        {
            get { return attributes; }
        }
    }
}
