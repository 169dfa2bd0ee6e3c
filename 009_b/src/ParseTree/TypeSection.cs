namespace ParseTree
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A type section: the "type" keyword and the type declarations that follow it, each
    /// "Name[&lt;T&gt;] [nested in Outer] = [modifiers] definition". The definition decides the node: a class, record or
    /// interface (Scope), an enum, a delegate type, or another type's name (an alias). The sections of a unit's interface and
    /// implementation (SectionNode.UsesClauses) are searched by name for the symbols they declare.
    /// </summary>
    public sealed class TypeSection : SyntaxNode
    {
        private readonly List<NamedSymbol> fDeclarations = new List<NamedSymbol>();

        public TypeSection(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            AddAndAdvance(new KeywordNode(Reader, Reader.Current));
            while (Reader.PeekKind() == TokenKind.Identifier || Reader.PeekKind() == TokenKind.OpenBracket || Reader.Current != null && Reader.Current.IsSoftKeyword && Reader.PeekNext() != null && System.Array.IndexOf(new[] { TokenKind.Equal, TokenKind.LessThan, TokenKind.Nested }, Reader.PeekNext().Kind) >= 0)
            {
                NamedSymbol declaration = ParseDeclaration();
                if (declaration == null)
                    return;
                AddChild(declaration);
                fDeclarations.Add(declaration);
            }
        }

        /// <summary>
        /// Reads one declaration up to its definition and hands the rest to the node the
        /// definition starts; null when the declaration is broken off (the error is on this node).
        /// </summary>
        private NamedSymbol ParseDeclaration()
        {
            AttributeSectionCollection attributes = ParseAttributes();
            QualifiedName name = new QualifiedName(Reader, QualifiedNameMode.Value0);
            ParameterList genericParameters = null;
            if (Reader.PeekKind() == TokenKind.LessThan)
                genericParameters = new ParameterList(Reader);
            // "Name nested in Outer = ...": the type is declared in Outer (NestedInName); the clause's
            // nodes stand before the "=" in the declaration.
            List<SyntaxNode> nesting = new List<SyntaxNode>();
            foreach (TokenKind keyword in new[] { TokenKind.Nested, TokenKind.In })
                if (Reader.PeekKind() == keyword && (keyword == TokenKind.Nested || nesting.Count > 0))
                {
                    nesting.Add(new KeywordNode(Reader, Reader.Current));
                    Reader.Advance(nesting[nesting.Count - 1]);
                }
            QualifiedName outer = nesting.Count > 0 ? new QualifiedName(Reader, QualifiedNameMode.Value0) : null;
            if (Reader.PeekKind() != TokenKind.Equal)
            {
                AddChild(name);
                ReportExpected(TokenKind.Equal);
                return null;
            }
            SyntaxNode assignment = new TokenNode(Reader, Reader.Current);
            Reader.Advance(assignment);
            VisibilityNode visibility = null;
            TokenKind kind = Reader.PeekKind();
            if (kind == TokenKind.Public || kind == TokenKind.Assembly || kind == TokenKind.Private || kind == TokenKind.Protected)
            {
                visibility = new VisibilityNode(Reader, Reader.Current);
                Reader.Advance(visibility);
            }
            ModifierNode modifiers = ModifierNode.IsModifier(Reader.PeekKind()) ? new ModifierNode(Reader) : null;
            NamedSymbol declaration;
            switch (Reader.PeekKind())
            {
                case TokenKind.Enum:
                case TokenKind.Flags:
                case TokenKind.OpenParenthesis:
                    declaration = new EnumDeclarationNode(Reader, attributes, name, genericParameters, assignment, modifiers);
                    break;
                case TokenKind.Delegate:
                case TokenKind.Reference:
                case TokenKind.Procedure:
                case TokenKind.Function:
                case TokenKind.Method:
                    declaration = new ParsedDelegateType(Reader, attributes, name, visibility, assignment, modifiers, genericParameters);
                    break;
                case TokenKind.Class:
                case TokenKind.Record:
                case TokenKind.Interface:
                    declaration = genericParameters != null
                        ? new GenericScope(Reader, attributes, name, genericParameters, assignment, visibility, modifiers)
                        : new Scope(Reader, attributes, name, genericParameters, assignment, visibility, modifiers);
                    break;
                case TokenKind.Identifier:
                    declaration = new TypeAliasDeclaration(Reader, name, assignment, modifiers);
                    break;
                default:
                    AddChild(name);
                    AddChild(assignment);
                    ReportExpected(TokenKind.Identifier);
                    return null;
            }
            if (outer != null)
            {
                nesting.Add(outer);
                for (int i = nesting.Count - 1; i >= 0; i--)
                    declaration.InsertChild(declaration.Children.IndexOf(assignment), nesting[i]);
                declaration.NestedInName = outer;
            }
            return declaration;
        }

        /// <summary>
        /// The declaration whose name is lowerName (lower case), or, for a generic type, the name its methods' implementations
        /// are qualified with ("box&lt;t&gt;", Scope.MethodQualifier); not a forward one ("class;"); null when there is none.
        /// </summary>
        public NamedSymbol FindSymbol(string lowerName)
        {
            foreach (NamedSymbol declaration in fDeclarations)
                if (declaration.NameNode != null && (declaration.NameNode.LowerName == lowerName || declaration is Scope && Support.LexUtilities.Utf8ToLower(((Scope)declaration).MethodQualifier) == lowerName) && !(declaration is Scope && ((Scope)declaration).IsForward))
                    return declaration;
            return null;
        }

        public List<NamedSymbol> Declarations
        {
            get { return fDeclarations; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.TypeSection; }
        }
    }
}
