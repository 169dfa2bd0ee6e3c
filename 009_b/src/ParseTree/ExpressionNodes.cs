namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;

    // The expression forms ParseNode.ParseFactor and ParsePostfix start by their first token that
    // have no node of their own in the first commit. Each reads its keyword or operator and its
    // parts, reporting the first missing token and stopping there.

    /// <summary>"if Condition then Value [else Alternative]" as an expression.</summary>
    public sealed class IfExpression : ParseNode
    {
        private ParseNode fCondition;
        private ParseNode fValue;
        private ParseNode fAlternative;

        public IfExpression(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            fCondition = ParseExpression(Reader);
            AddChild(fCondition);
            if (Reader.PeekKind() != TokenKind.Then)
            {
                ReportExpected(TokenKind.Then);
                return;
            }
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            fValue = ParseExpression(Reader);
            AddChild(fValue);
            if (Reader.PeekKind() == TokenKind.Else)
            {
                AddAndAdvance(new KeywordNode(Reader, Reader.Current));
                fAlternative = ParseExpression(Reader);
                AddChild(fAlternative);
            }
        }

        public ParseNode Condition { get { return fCondition; } }
        public ParseNode Value { get { return fValue; } }
        /// <summary>The else value; null when none is written.</summary>
        public ParseNode Alternative { get { return fAlternative; } }

        public override MessageCode NodeType
        {
            get { return MessageCode.IfExpression; }
        }
    }

    /// <summary>
    /// "case Selector of Labels: Value; ... [else Value] end" as an expression: each branch's
    /// labels (expressions separated by commas) and value are its children in order.
    /// </summary>
    public sealed class CaseExpression : ParseNode
    {
        private ParseNode fSelector;

        public CaseExpression(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            fSelector = ParseExpression(Reader);
            AddChild(fSelector);
            if (Reader.PeekKind() != TokenKind.Of)
            {
                ReportExpected(TokenKind.Of);
                return;
            }
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            while (!Reader.AtEnd && Reader.PeekKind() != TokenKind.End)
            {
                if (Reader.PeekKind() == TokenKind.Else)
                {
                    AddAndAdvance(new KeywordNode(Reader, Reader.Current));
                    AddChild(ParseExpression(Reader));
                }
                else
                {
                    while (true)
                    {
                        AddChild(ParseExpression(Reader));
                        if (Reader.PeekKind() != TokenKind.Comma)
                            break;
                        AddAndAdvance(new CommaNode(Reader, Reader.Current));
                    }
                    if (Reader.PeekKind() != TokenKind.Colon)
                    {
                        ReportExpected(TokenKind.Colon);
                        return;
                    }
                    AddAndAdvance(new ColonNode(Reader, Reader.Current));
                    AddChild(ParseExpression(Reader));
                }
                if (Reader.PeekKind() == TokenKind.Semicolon)
                    AddAndAdvance(new SemicolonNode(Reader, Reader.Current));
                else if (Reader.PeekKind() != TokenKind.End)
                {
                    ReportExpected(TokenKind.End);
                    return;
                }
            }
            if (Reader.PeekKind() == TokenKind.End)
                AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            else
                ReportExpected(TokenKind.End);
        }

        public ParseNode Selector { get { return fSelector; } }

        public override MessageCode NodeType
        {
            get { return MessageCode.CaseExpression; }
        }
    }

    /// <summary>"^T", a pointer type written in an expression.</summary>
    public sealed class PointerTypeExpression : ParseNode
    {
        private IReturnReference fTargetType;

        public PointerTypeExpression(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new OperatorNode(Reader, Reader.Current));
            fTargetType = new IReturnReference(Reader);
            AddChild(fTargetType);
        }

        public IReturnReference TargetType { get { return fTargetType; } }

        public override MessageCode NodeType
        {
            get { return MessageCode.PointerTypeExpression; }
        }
    }

    /// <summary>"future T" after "new": the keyword and the future's value type.</summary>
    public sealed class FutureTypeExpression : ParseNode
    {
        private IReturnReference fValueType;

        public FutureTypeExpression(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            fValueType = new IReturnReference(Reader);
            AddChild(fValueType);
        }

        public IReturnReference ValueType { get { return fValueType; } }

        public override MessageCode NodeType
        {
            get { return MessageCode.FutureTypeExpression; }
        }
    }

    /// <summary>"typeof(T)" and "sizeof(T)": the keyword and the type in parentheses.</summary>
    public abstract class TypeOperatorExpression : ParseNode
    {
        private IReturnReference fOperandType;

        protected TypeOperatorExpression(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            if (Reader.PeekKind() != TokenKind.OpenParen)
            {
                ReportExpected(TokenKind.OpenParen);
                return;
            }
            ParenthesisNode open = new ParenthesisNode(Reader, Reader.Current);
            AddAndAdvance(open);
            fOperandType = new IReturnReference(Reader);
            AddChild(fOperandType);
            if (Reader.PeekKind() != TokenKind.CloseParen)
            {
                ReportExpected(TokenKind.CloseParen);
                return;
            }
            ParenthesisNode close = new ParenthesisNode(Reader, Reader.Current);
            AddAndAdvance(close);
            open.Matches.Add(close);
            close.Matches.Add(open);
        }

        public IReturnReference OperandType { get { return fOperandType; } }
    }

    /// <summary>"typeof(T)", the System.Type of a type.</summary>
    public sealed class TypeOfExpression : TypeOperatorExpression
    {
        public TypeOfExpression(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.TypeOfExpression; }
        }
    }

    /// <summary>"sizeof(T)", the size of a value type.</summary>
    public sealed class SizeOfExpression : TypeOperatorExpression
    {
        public SizeOfExpression(TokenList parser) : base(parser)
        {
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.SizeOfExpression; }
        }
    }

    /// <summary>"p^": the value a pointer expression points at (Target and the caret).</summary>
    public sealed class DereferenceExpression : ParseNode
    {
        private readonly ParseNode fTarget;

        public DereferenceExpression(TokenList parser, ParseNode target)
        {
            Initialize(parser, false);
            fTarget = target;
            Add(fTarget);
            AddAndAdvance(new OperatorNode(Reader, Reader.Current));
        }

        public ParseNode Target { get { return fTarget; } }

        public override MessageCode NodeType
        {
            get { return MessageCode.DereferenceOp; }
        }
    }
}
