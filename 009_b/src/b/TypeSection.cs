namespace b
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// A type section: the "type" keyword and the type declarations that follow it, each
    /// "Name[&lt;T&gt;] = [modifiers] definition". The definition decides the node: a class, record or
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
            while (Reader.PeekKind() == TokenKind.Identifier || Reader.PeekKind() == TokenKind.OpenBracket)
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
            switch (Reader.PeekKind())
            {
                case TokenKind.Enum:
                case TokenKind.Flags:
                    return new EnumDeclaration(Reader, attributes, name, genericParameters, assignment, modifiers);
                case TokenKind.Delegate:
                case TokenKind.Reference:
                case TokenKind.Procedure:
                case TokenKind.Function:
                case TokenKind.Method:
                    return new ParsedDelegateType(Reader, attributes, name, visibility, assignment, modifiers, genericParameters);
                case TokenKind.Class:
                case TokenKind.Record:
                case TokenKind.Interface:
                    return genericParameters != null
                        ? new GenericScope(Reader, attributes, name, genericParameters, assignment, visibility, modifiers)
                        : new Scope(Reader, attributes, name, genericParameters, assignment, visibility, modifiers);
                case TokenKind.Identifier:
                    return new TypeAliasDeclaration(Reader, name, assignment, modifiers);
                default:
                    AddChild(name);
                    AddChild(assignment);
                    ReportExpected(TokenKind.Identifier);
                    return null;
            }
        }

        /// <summary>The declaration whose name is lowerName (lower case); null when there is none.</summary>
        public NamedSymbol FindSymbol(string lowerName)
        {
            foreach (NamedSymbol declaration in fDeclarations)
                if (declaration.NameNode != null && declaration.NameNode.LowerName == lowerName)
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
