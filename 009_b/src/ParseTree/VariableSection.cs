namespace ParseTree
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A var section: the "var" keyword and the declarations that follow it, each a
    /// LocalDeclaration ending in ";". The section ends at the first token that does not start a
    /// name.
    /// </summary>
    public sealed class VariableSection : SyntaxNode
    {
        private readonly List<LocalDeclaration> fDeclarations = new List<LocalDeclaration>();

        public VariableSection(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            while (Reader.PeekKind() == TokenKind.Identifier)
            {
                LocalDeclaration declaration = new LocalDeclaration(Reader);
                AddChild(declaration);
                fDeclarations.Add(declaration);
                if (Reader.PeekKind() == TokenKind.Semicolon)
                    AddAndAdvance(new SemicolonNode(Reader, Reader.Current));
                else
                {
                    ReportExpected(TokenKind.Semicolon);
                    return;
                }
            }
        }

        public List<LocalDeclaration> Declarations
        {
            get { return fDeclarations; }
        }

        /// <summary>The number of declarations in the section (Declarations.Count).</summary>
        public int DeclarationCount
        {
            get { return Declarations.Count; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.VarSection; }
        }
    }

    /// <summary>
    /// One declaration of a var section or statement, "a, b: T := value": the names, the declared
    /// type (Type, null when the type is left to the value) and the initial value (Expression,
    /// null when none is written). Its names are the symbols completion lists (IdentifierSymbol,
    /// GenericNameSymbol take one name each).
    /// </summary>
    public sealed class LocalDeclaration : SyntaxNode
    {
        private readonly List<QualifiedName> fNames = new List<QualifiedName>();
        private IReturnReference fType;
        private ParseNode fExpression;

        public LocalDeclaration(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            while (true)
            {
                QualifiedName name = new QualifiedName(Reader, QualifiedNameMode.Value0);
                AddChild(name);
                fNames.Add(name);
                if (Reader.PeekKind() != TokenKind.Comma)
                    break;
                AddAndAdvance(new CommaNode(Reader, Reader.Current));
            }
            if (Reader.PeekKind() == TokenKind.Colon)
            {
                AddAndAdvance(new ColonNode(Reader, Reader.Current));
                fType = new IReturnReference(Reader);
                AddChild(fType);
            }
            if (Reader.PeekKind() == TokenKind.Assign)
            {
                AddAndAdvance(new TokenNode(Reader, Reader.Current));
                fExpression = ParseNode.ParseExpression(Reader);
                AddChild(fExpression);
            }
        }

        /// <summary>The declared names in source order.</summary>
        public List<QualifiedName> Names
        {
            get { return fNames; }
        }

        /// <summary>The number of names declared (Names.Count).</summary>
        public int NameCount
        {
            get { return fNames.Count; }
        }

        public IReturnReference Type
        {
            get { return fType; }
        }

        public ParseNode Expression
        {
            get { return fExpression; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.LocalDeclaration; }
        }
    }

    /// <summary>
    /// A var statement in a statement list or class body, "var a, b: T := value": the keyword and
    /// one LocalDeclaration. The list it stands in takes the ";" after it.
    /// </summary>
    public sealed class LocalVarStatement : SyntaxNode
    {
        private LocalDeclaration fDeclaration;

        public LocalVarStatement(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            fDeclaration = new LocalDeclaration(Reader);
            AddChild(fDeclaration);
        }

        public LocalDeclaration Declaration
        {
            get { return fDeclaration; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.LocalVarStatement; }
        }
    }
}
