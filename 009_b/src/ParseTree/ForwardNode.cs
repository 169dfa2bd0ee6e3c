namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The "forward" marker after a method header's semicolon, with its own semicolon: the body
    /// follows later in the unit (MethodHeaderNode.Forward).
    /// </summary>
    public sealed class ForwardNode : SyntaxNode
    {
        public ForwardNode(TokenList parser)
        {
            Initialize(parser, true);
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            if (Reader.PeekKind() == TokenKind.Semicolon)
                AddAndAdvance(new SemicolonNode(Reader, Reader.Current));
            else
                ReportExpected(TokenKind.Semicolon);
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Forward; }
        }
    }
}
