namespace ParseTree
{
    // names the code model's callers (a/) give to members these nodes hold under
    // other names.

    public sealed partial class Statement
    {
        /// <summary>The statement's keyword (set by each Parse*; CodeCompletionProvider switches on it).</summary>
        public Tokens.TokenKind Kind
        {
            get { return keyword; }
        }
    }

    public abstract partial class DisplayNodeBase
    {
        /// <summary>The attribute sections written before the declaration (Attributes; a/EventSymbol reads it as End).</summary>
        public AttributeSectionCollection End
        {
            get { return Attributes; }
        }

        /// <summary>The attribute sections written before the declaration (Attributes; a/End-Of-File looks attributes up in it).</summary>
        public AttributeSectionCollection Environment
        {
            get { return Attributes; }
        }
    }

    public sealed partial class Parameter
    {
        /// <summary>Whether the parameter may be left out of a call: it has a default value (HasInitializer).</summary>
        public bool IsOptional
        {
            get { return HasInitializer; }
        }
    }
}
