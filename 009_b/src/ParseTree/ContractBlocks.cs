namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A method's "require" section: the preconditions between the declarations and "begin". Each
    /// is an expression, optionally followed by a colon and its message, and ends with ";".
    /// </summary>
    public sealed class RequireBlock : SyntaxNode
    {
        public RequireBlock(TokenList context)
        {
            Initialize(context, true);
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
            while (!Context.AtEnd)
            {
                TokenKind kind = Context.CurrentTokenKind();
                if (kind == TokenKind.Begin || kind == TokenKind.Ensure || kind == TokenKind.End)
                    break;
                if (!ParseCondition(this))
                    break;
            }
        }

        /// <summary>
        /// Parses one condition with its optional message into owner. A missing semicolon is
        /// reported and ends the section, since the next condition cannot be found without it.
        /// </summary>
        internal static bool ParseCondition(SyntaxNode owner)
        {
            TokenList context = owner.Context;
            owner.AddChild(ParseNode.ParseExpression(context));
            if (context.CurrentTokenKind() == TokenKind.Colon)
            {
                owner.AddAndAdvance(new OperatorNode(context, context.CurrentToken));
                owner.AddChild(ParseNode.ParseExpression(context));
            }
            if (context.CurrentTokenKind() != TokenKind.Semicolon)
            {
                owner.ReportExpected(TokenKind.Semicolon);
                return false;
            }
            owner.AddAndAdvance(new SemicolonNode(context, context.CurrentToken));
            return true;
        }

        public override bool IsKeywordContainer { get { return true; } }

        public override MessageCode NodeType { get { return MessageCode.RequireSection; } }
    }

    /// <summary>
    /// A method's "ensure" section: the postconditions after the body's statements, up to the
    /// method's "end"; each is written as in a require section.
    /// </summary>
    public sealed class EnsureBlock : SyntaxNode
    {
        public EnsureBlock(TokenList context)
        {
            Initialize(context, true);
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Context, Context.CurrentToken));
            while (!Context.AtEnd && Context.CurrentTokenKind() != TokenKind.End)
            {
                if (!RequireBlock.ParseCondition(this))
                    break;
            }
        }

        public override bool IsKeywordContainer { get { return true; } }

        public override MessageCode NodeType { get { return MessageCode.EnsureSection; } }
    }
}
