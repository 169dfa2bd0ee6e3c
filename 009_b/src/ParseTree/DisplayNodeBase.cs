namespace ParseTree
{
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// A declaration node the editor lists and describes (constant, enum value, indexer, event,
    /// field, property, method): the subclass gives its text, image and descriptions.
    /// </summary>
    public abstract partial class DisplayNodeBase : SyntaxNode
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

        /// <summary>The declaration's name node (a constant's, indexer's or event's name); null where none is kept.</summary>
        public SyntaxNode Name { get { return GetNameNode(); } }

        protected virtual SyntaxNode GetNameNode() { return null; }

        /// <summary>The type written after the declaration's name (a constant's, event's or indexer's); null when none is.</summary>
        public SyntaxNode DataType { get; protected set; }

        /// <summary>The visibility the declaration has: its section's, or its own modifier's.</summary>
        public ScopeKind Visibility { get; set; }

        /// <summary>The declared visibility (Visibility), as the accessors and events read it.</summary>
        public ScopeKind Scope { get { return Visibility; } }

        /// <summary>The written type as a type reference node (DataType; a field's or property's its TypeNode).</summary>
        public virtual IReturnReference TypeNode { get { return DataType as IReturnReference; } }

        /// <summary>The written type (TypeNode), as the event and accessor symbols resolve it.</summary>
        public IReturnReference TypeReference { get { return TypeNode; } }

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

        /// <summary>Whether the declaration is external (its "external;" directive): it has no body here.</summary>
        public bool IsExternal
        {
            get { return HasModifier(Tokens.TokenKind.External); }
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

        /// <summary>
        /// Reads the directives written after the declaration ("virtual;", "deprecated;", at unit
        /// level "public;"), each word with its ";", into the tree and into Modifiers, where
        /// HasModifier finds them (a constant read at unit level takes its visibility from them).
        /// </summary>
        protected internal void ParseDirectives(bool unitLevel, DirectiveFlags flags)
        {
            while (IsDirective(Reader.PeekKind(), unitLevel, flags))
            {
                m_Modifiers.Add(Reader.CurrentToken);
                AddAndAdvance(new KeywordNode(Reader, Reader.CurrentToken));
                if (Reader.PeekKind() != Tokens.TokenKind.Semicolon)
                {
                    ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
                    return;
                }
                AddAndAdvance(new SemicolonNode(Reader, Reader.CurrentToken));
            }
        }

        /// <summary>The last step of a member declaration (constant, indexer, event): its directives.</summary>
        protected void RegisterMember(bool unitLevel, MemberKind kind)
        {
            ParseDirectives(unitLevel, DirectiveFlags.None);
        }

        /// <summary>The last step of a property declaration: its directives.</summary>
        protected void FinishDeclaration(bool unitLevel, DeclarationKind kind)
        {
            ParseDirectives(unitLevel, DirectiveFlags.None);
        }

        private static bool IsDirective(Tokens.TokenKind kind, bool unitLevel, DirectiveFlags flags)
        {
            switch (kind)
            {
                case Tokens.TokenKind.Abstract:
                case Tokens.TokenKind.Virtual:
                case Tokens.TokenKind.Override:
                case Tokens.TokenKind.Final:
                case Tokens.TokenKind.Reintroduce:
                case Tokens.TokenKind.Sealed:
                case Tokens.TokenKind.Static:
                case Tokens.TokenKind.Deprecated:
                case Tokens.TokenKind.Platform:
                case Tokens.TokenKind.Empty:
                case Tokens.TokenKind.External:
                case Tokens.TokenKind.Locked:
                case Tokens.TokenKind.Async:
                case Tokens.TokenKind.Unsafe:
                case Tokens.TokenKind.Default:
                    return true;
                case Tokens.TokenKind.Public:
                case Tokens.TokenKind.Assembly:
                    return unitLevel;
                case Tokens.TokenKind.Stdcall:
                case Tokens.TokenKind.Cdecl:
                case Tokens.TokenKind.Safecall:
                    return (flags & DirectiveFlags.Calling) != 0;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Which directives ParseDirectives reads beyond the common ones: Calling the calling
    /// conventions. Value2 is the code model's flag whose directives its code does not show.
    /// </summary>
    [System.Flags]
    public enum DirectiveFlags
    {
        None = 0,
        Calling = 1,
        Value2 = 2
    }
}
