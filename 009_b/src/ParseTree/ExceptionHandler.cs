namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// One handler of an except section, "on E: EType do Statement" (ExceptOnClause to the try
    /// parser): the exception's optional name, its type and the statement that handles it.
    /// </summary>
    public sealed class ExceptionHandler : SyntaxNode
    {
        private QualifiedName fName;
        private IReturnReference fExceptionType;
        private Statement fHandler;

        public ExceptionHandler(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndSync(new KeywordNode(Reader, Reader.Current));
            // "on E: T" names the exception; "on T" only gives its type.
            int position = Reader.Position;
            if (Reader.PeekKind() == TokenKind.Identifier)
            {
                Reader.Advance(this);
                bool named = Reader.PeekKind() == TokenKind.Colon;
                Reader.Position = position;
                if (named)
                {
                    fName = new QualifiedName(Reader, QualifiedNameMode.Value0);
                    AddChild(fName);
                    AddAndSync(new ColonNode(Reader, Reader.Current));
                }
            }
            fExceptionType = new IReturnReference(Reader);
            AddChild(fExceptionType);
            if (Reader.PeekKind() != TokenKind.Do)
            {
                ReportExpected(TokenKind.Do);
                return;
            }
            AddAndSync(new KeywordNode(Reader, Reader.Current));
            fHandler = new Statement(Reader);
            AddChild(fHandler);
        }

        /// <summary>The exception's name; null for "on T do".</summary>
        public QualifiedName Identifier
        {
            get { return fName; }
        }

        /// <summary>The exception type handled.</summary>
        public IReturnReference FirstItem
        {
            get { return fExceptionType; }
        }

        public Statement Handler
        {
            get { return fHandler; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.ExceptionHandler; }
        }
    }
}
