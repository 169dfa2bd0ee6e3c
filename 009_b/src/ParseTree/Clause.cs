namespace ParseTree
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A const section: the "const" keyword and the constants that follow it, each a
    /// ConstDeclaration. A section of a class registers its constants as members (loading).
    /// </summary>
    public sealed class Clause : SyntaxNode
    {
        private readonly bool fLoading;
        private readonly List<ConstDeclaration> fConstants = new List<ConstDeclaration>();

        public Clause(TokenList parser) : this(parser, false)
        {
        }

        public Clause(TokenList parser, bool loading)
        {
            fLoading = loading;
            Initialize(parser, true);
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
            // Each constant starts with its name, so the section ends at the first token that is
            // not an identifier.
            while (Context.CurrentTokenKind() == TokenKind.Identifier)
            {
                ConstDeclaration constant = new ConstDeclaration(Context, fLoading);
                AddChild(constant);
                fConstants.Add(constant);
            }
        }

        public List<ConstDeclaration> Constants
        {
            get { return fConstants; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.ConstSection; }
        }
    }
}
