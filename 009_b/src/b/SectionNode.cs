namespace b
{
    using System.Collections.Generic;

    /// <summary>
    /// Base for section nodes. Its fields are filled in by subclasses during parsing.
    /// </summary>
    public class SectionNode : SyntaxNode
    {
        protected SyntaxNode lastHiddenNode;
        protected SyntaxNode lastVisibleNode;
        protected SyntaxNode nextVisibleNode;
        protected NameListNode nameList;
        protected KeywordNode headerNode;
        /// <summary>
        /// Holds TypeSection nodes despite its name.
        /// </summary>
        protected List<TypeSection> usesClauses = new List<TypeSection>();
        protected TokenList tokenBuffer = new TokenList();

        public SectionNode()
        {
        }
        public SectionNode(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context)
        {
        }
        public SectionNode(TokenList parser) : base(parser)
        {
        }

        public KeywordNode HeaderNode
        {
            get
            {
                return headerNode;
            }
        }

        public List<TypeSection> UsesClauses
        {
            get
            {
                return usesClauses;
            }
        }

        public NameListNode NameList
        {
            get
            {
                return nameList;
            }
        }

        public TokenList TokenBuffer
        {
            get
            {
                return tokenBuffer;
            }
        }

        public override MessageCode NodeType
        {
            get
            {
                return MessageCode.Value116;
            }
        }

        public override SyntaxNode LastHiddenNode
        {
            get
            {
                return lastHiddenNode;
            }
        }

        public override SyntaxNode LastVisibleNode
        {
            get
            {
                return lastVisibleNode;
            }
        }

        public override SyntaxNode NextVisibleNode
        {
            get
            {
                return nextVisibleNode;
            }
        }
    }
}
