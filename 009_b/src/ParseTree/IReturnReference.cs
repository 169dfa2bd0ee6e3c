namespace ParseTree
{
    /// <summary>
    /// A type as written in the source: after the colon of a result, variable, parameter or
    /// property, or after "of". Either "array of T", "set of T", "^T", or a dotted type name
    /// (generic arguments go with the name). Attributes written between the colon and the type
    /// belong to it (a delegate's return value).
    /// </summary>
    public class IReturnReference : SyntaxNode
    {
        private QualifiedName name;
        private IReturnReference elementType;
        private AttributeSectionCollection attributes;

        public IReturnReference()
        {
        }

        public IReturnReference(TokenList parser) : base(parser)
        {
        }

        public IReturnReference(TokenList parser, AttributeSectionCollection attributes) : base(parser)
        {
            this.attributes = attributes;
        }

        protected override void DoParse()
        {
            Tokens.TokenKind kind = Reader.PeekKind();
            if (kind == Tokens.TokenKind.Array || kind == Tokens.TokenKind.Set)
            {
                Consume(new KeywordNode(Reader, Reader.CurrentToken));
                if (Reader.PeekKind() != Tokens.TokenKind.Of)
                {
                    ReportExpected(Tokens.TokenKind.Of);
                    return;
                }
                Consume(new KeywordNode(Reader, Reader.CurrentToken));
                elementType = new IReturnReference(Reader);
                Add(elementType);
                return;
            }
            if (kind == Tokens.TokenKind.Caret)
            {
                Consume(new TokenNode(Reader, Reader.CurrentToken));
                elementType = new IReturnReference(Reader);
                Add(elementType);
                return;
            }
            name = new QualifiedName(Reader, QualifiedNameMode.Default);
            Add(name);
            // A generic type's arguments follow its name ("List<String>").
            if (Reader.PeekKind() == Tokens.TokenKind.LessThan)
            {
                genericArguments = new GenericArgumentsNode(Reader);
                Add(genericArguments);
            }
        }

        private GenericArgumentsNode genericArguments;

        /// <summary>The type arguments written after a generic type's name; null when there are none.</summary>
        public GenericArgumentsNode GenericArguments
        {
            get { return genericArguments; }
        }

        /// <summary>
        /// The type as written, normalized: what a header compares when it matches by simple
        /// names.
        /// </summary>
        public string GetKey(CodeCompletion.CodeCompletionProvider provider)
        {
            return CoreModel.Helpers.ToUpperFast(GetString(false));
        }

        /// <summary>
        /// The name of the type the provider resolves this to, normalized; the text as written
        /// when it does not resolve (as a parameter's key is made).
        /// </summary>
        public string GetResolvedKey(CodeCompletion.CodeCompletionProvider provider)
        {
            CoreModel.TypeReference symbol = provider.ResolveType(this);
            if (symbol == null)
                return GetKey(provider);
            if (symbol is CoreModel.GenericInstance)
                symbol = symbol.SelfType;
            return CoreModel.Helpers.ToUpperFast(CoreModel.OverloadResolver.GetTypeName(symbol));
        }

        /// <summary>The type name; null for an array, set or pointer type.</summary>
        public QualifiedName Name
        {
            get { return name; }
        }

        /// <summary>The element type of an array or set, or the target of a pointer type.</summary>
        public IReturnReference ElementType
        {
            get { return elementType; }
        }

        /// <summary>The attribute sections that belong to this type; null when none were written.</summary>
        public AttributeSectionCollection Attributes
        {
            get { return attributes; }
        }

        public override MessageCode NodeType
        {
            // Value173: the kind the provider looks for on a type reference (its type lookups, the
            // completion after a property's type).
            get { return MessageCode.Value173; }
        }
    }
}
