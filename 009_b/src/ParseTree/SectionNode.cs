namespace ParseTree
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

        /// <summary>The section's uses clause (NameList); null when the section has none.</summary>
        public NameListNode Uses
        {
            get { return nameList; }
        }

        public NameListNode NameList
        {
            get
            {
                return nameList;
            }
        }

        /// <summary>The section's keyword node (HeaderNode): what names the section.</summary>
        public KeywordNode NameNode
        {
            get { return headerNode; }
        }

        /// <summary>The node of the section's keyword.</summary>
        public SyntaxNode DeclarationName { get; protected set; }

        /// <summary>The section's name node (its keyword, for a section that names none).</summary>
        public SyntaxNode Name { get; protected set; }

        /// <summary>The names after the keyword (an access hint or uses list): the NameList.</summary>
        public NameListNode AccessHint
        {
            get { return nameList; }
            protected set { nameList = value; }
        }

        /// <summary>The node that closes the section ("end"), its last visible node.</summary>
        public SyntaxNode ClosingNode
        {
            get { return lastVisibleNode; }
            protected set { lastVisibleNode = value; }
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
