namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The bracketed expressions after a name or an array creation, "[n]" or "[n, m]" (an index,
    /// IndexerNode/IndexNode to the designator and member access, or the bounds of a new array):
    /// one expression a dimension between brackets that are linked to each other for the editor.
    /// </summary>
    public sealed class ArrayBounds : ParseNode
    {
        public ArrayBounds(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            BracketNode open = new BracketNode(Context, Context.CurrentToken);
            AddAndAdvance(open);
            while (true)
            {
                AddChild(ParseNode.ParseExpression(Context));
                if (Context.CurrentTokenKind() != TokenKind.Comma)
                    break;
                AddAndAdvance(new CommaNode(Context, Context.CurrentToken));
            }
            if (Context.CurrentTokenKind() != TokenKind.CloseBracket)
            {
                ReportExpected(TokenKind.CloseBracket);
                return;
            }
            BracketNode close = new BracketNode(Context, Context.CurrentToken);
            AddAndAdvance(close);
            open.Matches.Add(close);
            close.Matches.Add(open);
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.ArrayIndex; }
        }
    }
}
