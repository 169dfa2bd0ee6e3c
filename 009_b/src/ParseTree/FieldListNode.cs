namespace ParseTree
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using TokenKind = Tokens.TokenKind;

    /// <summary>
    /// The fields a class declares after "var": the keyword, then one VariableField a line
    /// ("a, b: T;") until a token that starts no name. A "class" prefix makes them class members.
    /// </summary>
    public sealed class FieldListNode : DisplayNodeBase
    {
        private readonly List<FieldNode> fFields = new List<FieldNode>();
        private readonly bool fLoading;

        public FieldListNode(TokenList parser, SyntaxNode prefix, bool loading)
        {
            Initialize(parser, false);
            fLoading = loading;
            if (prefix != null)
            {
                Add(prefix);
                IsClassMember = true;
            }
            DoParse();
        }

        protected override void DoParse()
        {
            AddAndSync(new KeywordNode(Reader, Reader.Current));
            while (Reader.PeekKind() == TokenKind.Identifier)
            {
                VariableField field = new VariableField(Reader);
                field.IsClassMember = IsClassMember;
                field.Visibility = Visibility;
                AddChild(field);
                fFields.Add(field);
            }
        }

        /// <summary>The field declarations, one a line.</summary>
        public List<FieldNode> Fields
        {
            get { return fFields; }
        }

        protected override string GetDisplayText()
        {
            StringBuilder text = new StringBuilder();
            foreach (FieldNode field in fFields)
            {
                if (text.Length > 0)
                    text.Append("; ");
                text.Append(field.DisplayText);
            }
            return text.ToString();
        }

        protected override Operator GetDisplayImage()
        {
            return fFields.Count > 0 ? fFields[0].DisplayImage : VariableField.FieldImage(Visibility);
        }

        protected override string GetDisplayDescription()
        {
            return GetDisplayText();
        }

        protected override string GetDisplayDescriptionEx()
        {
            return GetDisplayText();
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Value114; }
        }
    }

    /// <summary>
    /// One field declaration of a class, "a, b: T;": its names are its first name children (NameCount
    /// of them, with the commas between them), its type the FieldType.
    /// </summary>
    public sealed class VariableField : FieldNode
    {
        public VariableField(TokenList parser) : base(parser)
        {
        }

        protected override void DoParse()
        {
            while (true)
            {
                AddChild(new QualifiedName(Reader, QualifiedNameMode.Default));
                NameCount++;
                if (Reader.PeekKind() != TokenKind.Comma)
                    break;
                AddAndSync(new CommaNode(Reader, Reader.Current));
            }
            if (Reader.PeekKind() != TokenKind.Colon)
            {
                ReportExpected(TokenKind.Colon);
                return;
            }
            AddAndSync(new ColonNode(Reader, Reader.Current));
            IReturnReference type = new IReturnReference(Reader);
            m_ReturnType = type;
            AddChild(type);
            if (Reader.PeekKind() == TokenKind.Semicolon)
            {
                m_Terminator = new SemicolonNode(Reader, Reader.Current);
                AddAndSync(m_Terminator);
            }
            else
                ReportExpected(TokenKind.Semicolon);
        }

        /// <summary>
        /// A field's image in the member list: the field block (42) moved by its visibility, as
        /// the completion list numbers them (protected 1, assembly 2, private 3 after public).
        /// </summary>
        internal static Operator FieldImage(ScopeKind visibility)
        {
            switch (visibility)
            {
                case ScopeKind.Protected:
                    return (Operator)43;
                case ScopeKind.Assembly:
                    return (Operator)44;
                case ScopeKind.Private:
                    return (Operator)45;
                default:
                    return (Operator)42;
            }
        }

        private string GetNames()
        {
            StringBuilder names = new StringBuilder();
            for (int i = 0; i < NameCount; i++)
            {
                if (i > 0)
                    names.Append(", ");
                names.Append(GetName(i).GetString(false));
            }
            return names.ToString();
        }

        protected override string GetDisplayText()
        {
            return GetNames();
        }

        protected override Operator GetDisplayImage()
        {
            return FieldImage(Visibility);
        }

        protected override string GetDisplayDescription()
        {
            return m_ReturnType == null ? GetNames() : string.Format(CultureInfo.InvariantCulture, "{0} : {1}", GetNames(), m_ReturnType.GetString(false));
        }

        protected override string GetDisplayDescriptionEx()
        {
            return GetDisplayDescription();
        }

        /// <summary>Declaring the field inserts its declaration line.</summary>
        internal override Configuration.ParseOptions[] InternalGetExpansion(string scopeName, CodeCompletion.CodeCompletionProvider provider)
        {
            Configuration.ParseOptions entry = new Configuration.ParseOptions();
            entry.Label = GetNames();
            entry.Verbosity = Configuration.Verbosity.Field;
            entry.DefaultVisibility = Visibility;
            entry.Declaration = GetDisplayDescription() + ";";
            entry.ResultType = m_ReturnType == null ? "" : m_ReturnType.GetString(false);
            return new Configuration.ParseOptions[] { entry };
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Value113; }
        }
    }
}
