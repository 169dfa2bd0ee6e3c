namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The modifier keywords written between a type declaration's "=" and its kind, as in
    /// "TFoo = public sealed partial class": each is a KeywordNode child. The declaration that
    /// takes the node marks it as its type modifier.
    /// </summary>
    public sealed class ModifierNode : SyntaxNode
    {
        private bool isTypeModifier;

        public ModifierNode(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            while (IsModifier(Reader.PeekKind()))
                AddAndAdvance(new KeywordNode(Reader, Reader.Current));
        }

        /// <summary>The keywords that may modify a type declaration.</summary>
        public static bool IsModifier(TokenKind kind)
        {
            switch (kind)
            {
                case TokenKind.Abstract:
                case TokenKind.Sealed:
                case TokenKind.Final:
                case TokenKind.Partial:
                case TokenKind.Static:
                case TokenKind.Unsafe:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Set by the type declaration the modifiers belong to.</summary>
        public bool IsTypeModifier
        {
            get { return isTypeModifier; }
            set { isTypeModifier = value; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Modifiers; }
        }
    }
}
