/*
 * Parses a property declaration (keyword, name, optional bracketed parameters, colon, type,
 * optional read and write keywords, semicolon) and turns it into code-completion entries for the
 * property and its generated accessors. DoParse fills the name, parameter list and read/write
 * flags. InternalGetExpansion then reads them together with NodeContext.Options. It decides
 * whether each accessor is a field or a method and builds declaration and implementation text for
 * each. Parameter keys are resolved through the provider passed in, and GetParameterString caches
 * its result on first use.
 */
namespace ParseTree
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using BranoMex.Prirara.CodeModel;

    public sealed class PropertyDeclaration : FieldNode, IAccessorInfo, CodeCompletion.PropertyDeclaration
    {
        /// <summary>
        /// Set only when a read keyword was parsed and AddNext returned a node; IsEmpty reports
        /// this flag.
        /// </summary>
        private bool m_HasRead;
        /// <summary>
        /// Set the same way for the write keyword; HasWrite reports it.
        /// </summary>
        private bool m_HasWrite;
        private QualifiedName m_Name;

        protected override string GetDisplayText()
        {
            return m_Name.LastIdentifier;
        }

        protected override Operator GetDisplayImage()
        {
            return Operator.Property;
        }

        /// <summary>
        /// Uses the full name, while GetDisplayDescriptionEx uses only the last identifier. Both
        /// read m_ReturnType, which is set only once parsing has reached the type.
        /// </summary>
        protected override string GetDisplayDescription()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} : {1}", m_Name.GetString(false), m_ReturnType.ToString());
        }

        protected override string GetDisplayDescriptionEx()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} : {1}", m_Name.LastIdentifier, m_ReturnType.ToString());
        }

        /// <summary>
        /// Builds completion entries: index 0 is always the property itself, followed by the getter
        /// entry (if read) and then the setter entry (if write through a method). For a property
        /// Count of type Integer with read and write, this yields three entries: Count, the getter,
        /// and SetCount.
        /// </summary>
        /// <summary>
        /// The declared type as a signature name: the resolved type's normalized name, the text as
        /// written when it does not resolve.
        /// </summary>
        private string ReturnTypeKey(CodeCompletion.CodeCompletionProvider provider)
        {
            // Yields an empty string when the type node is missing or is not an IReturnReference.
            IReturnReference type = m_ReturnType as IReturnReference;
            return type == null ? "" : type.GetResolvedKey(provider);
        }

        internal override Configuration.ParseOptions[] InternalGetExpansion(string scopeName, CodeCompletion.CodeCompletionProvider serviceProvider)
        {

            // Six builders run side by side. data holds the property's own declaration and
            // dataForViewing its signature key. implemented and methods hold the getter's
            // declaration and body, and the two ForViewing builders hold the setter's declaration
            // and body.
            System.Text.StringBuilder data = new System.Text.StringBuilder();
            System.Text.StringBuilder dataForViewing = new System.Text.StringBuilder();
            System.Text.StringBuilder implemented = new System.Text.StringBuilder();
            System.Text.StringBuilder implementedForViewing = new System.Text.StringBuilder();
            System.Text.StringBuilder methods = new System.Text.StringBuilder();
            System.Text.StringBuilder methodsForViewing = new System.Text.StringBuilder();

            // Local copies, so the rule below can clear them without changing the parsed flags.
            bool hasRead = m_HasRead;
            bool hasWrite = m_HasWrite;

            data.Append("property ");
            data.Append(m_Name.LastIdentifier);

            // With no options set, reads default to a backing field and writes to a method.
            PropertyAccess readAccess = PropertyAccess.Field;
            if (NodeContext.Options != null)
                readAccess = NodeContext.Options.ReadAccess;
            PropertyAccess writeAccess = PropertyAccess.Method;
            if (NodeContext.Options != null)
                writeAccess = NodeContext.Options.WriteAccess;

            // Indexed properties always use methods for both accessors, since parameters are only
            // written into method signatures.
            if (m_Parameters.Count > 0)
            {
                readAccess = PropertyAccess.Method;
                writeAccess = PropertyAccess.Method;
            }

            bool alwaysShowFields = false;
            if (NodeContext.Options != null)
                alwaysShowFields = NodeContext.Options.IsEnabled;

            // With no parameters, the option enabled and both accessors present, both flags are
            // cleared. The result is then a single entry, and data gets no read or write clause.
            if (m_Parameters.Count == 0)
                if (alwaysShowFields)
                    if (hasRead)
                        if (hasWrite)
                        {
                            hasWrite = false;
                            hasRead = false;
                        }

            // Getter text is built for the chosen access kind even when there is no read, and it
            // is used only when hasRead holds. For Count: a field gives fCount, and a method gives
            // method GetCount plus method Scope.GetCount for the body.
            switch (readAccess)
            {
                case PropertyAccess.Field:
                    implemented.AppendFormat("f{0}", m_Name.LastIdentifier);

                    break;

                case PropertyAccess.Method:
                    implemented.AppendFormat("method Get{0}", m_Name.LastIdentifier);
                    methods.AppendFormat("method {0}.Get{1}", scopeName, m_Name.LastIdentifier);

                    break;
            }

            // A field write needs no generated member, so only the method case starts setter text.
            switch (writeAccess)
            {
                case PropertyAccess.Field:
                    break;

                case PropertyAccess.Method:
                    implementedForViewing.AppendFormat("method Set{0}(", m_Name.LastIdentifier);
                    methodsForViewing.AppendFormat("method {0}.Set{1}(", scopeName, m_Name.LastIdentifier);

                    break;
            }

            if (m_Parameters.Count > 0)
            {
                data.Append('[');
                implemented.Append('(');
                methods.Append('(');

                // Parameter signatures are joined with "; " in every builder, while dataForViewing
                // concatenates the resolved keys with no separator.
                for (int i = 0; i < m_Parameters.Count; i++)
                {
                    Parameter p = m_Parameters[i];
                    if (i > 0)
                    {
                        data.Append("; ");
                        implemented.Append("; ");
                        methods.Append("; ");
                        implementedForViewing.Append("; ");
                        methodsForViewing.Append("; ");
                    }

                    string s = p.GetSignature();
                    data.Append(s);
                    implemented.Append(s);
                    methods.Append(s);
                    implementedForViewing.Append(s);
                    methodsForViewing.Append(s);


                    dataForViewing.Append(p.GetResolvedKey(serviceProvider));
                }

                data.Append(']');
                implemented.Append(')');
                methods.Append(')');
                // The setter takes its value after the index parameters, so its lists end with a
                // separator instead of a closing bracket.
                implementedForViewing.Append("; ");
                methodsForViewing.Append("; ");
            }

            // Example with one parameter signature S and type text T: data becomes property
            // Items[S]: T and implemented becomes method GetItems(S): T;. The setter declaration
            // later becomes method SetItems(S; value: T);.
            string returnType = String.Format(CultureInfo.InvariantCulture, ": {0}", m_ReturnType.ToString());

            data.Append(returnType);
            implemented.AppendFormat("{0};", returnType);

            // Getter and setter implementations get an empty begin/end body, separated by CRLF
            // line breaks.
            if (readAccess == PropertyAccess.Method)
                methods.AppendFormat("{0};\r\nbegin\r\nend;", returnType);

            if (writeAccess == PropertyAccess.Method)
            {
                implementedForViewing.AppendFormat("value{0});", returnType);
                methodsForViewing.AppendFormat("value{0});\r\nbegin\r\nend;", returnType);
            }

            // Entry 0 is the property. The getter takes the next index if there is a read, then
            // the setter if it is written through a method. Read plus method write gives count 3,
            // access 1 and assign 2. Write only gives count 2 with assign 1, and -1 marks an entry
            // that is not created.
            int count = 1;
            int access = -1;
            int assign = -1;

            if (hasRead)
            {
                access = count;
                ++count;
            }

            if (hasWrite && (writeAccess != PropertyAccess.Field))
            {
                assign = count;
                ++count;
            }

            Configuration.ParseOptions[] result = new Configuration.ParseOptions[count];

            result[0] = new Configuration.ParseOptions();

            // A field getter's Signature is the type key. A method getter's Signature is the
            // parameter keys, and its ResultType is the type key.
            if (hasRead)
                switch (readAccess)
                {
                    case PropertyAccess.Field:
                        data.AppendFormat(CultureInfo.InvariantCulture, " read f{0}", m_Name.LastIdentifier);
                        result[access] = new Configuration.ParseOptions();
                        result[access].Label = String.Format(CultureInfo.InvariantCulture, "f{0}", m_Name.LastIdentifier);
                        result[access].Verbosity = Configuration.Verbosity.Field;
                        result[access].DefaultVisibility = ScopeKind.Member;
                        result[access].Declaration = implemented.ToString();
                        result[access].Signature = ReturnTypeKey(serviceProvider);

                        break;

                    case PropertyAccess.Method:
                        data.AppendFormat(" read Get{0}", m_Name.LastIdentifier);
                        result[access] = new Configuration.ParseOptions();
                        result[access].Label = String.Format(CultureInfo.InvariantCulture, "Get{0}", m_Name.LastIdentifier);
                        result[access].Verbosity = Configuration.Verbosity.Method;
                        result[access].DefaultVisibility = ScopeKind.Member;
                        result[access].Declaration = implemented.ToString();
                        result[access].Implementation = methods.ToString();
                        result[access].Signature = dataForViewing.ToString();
                        result[access].ResultType = ReturnTypeKey(serviceProvider);

                        break;
                }

            // Set before the setter appends its @type: suffix to dataForViewing, so the property
            // and getter signatures hold only the parameter keys.
            result[0].Signature = dataForViewing.ToString();
            result[0].ResultType = ReturnTypeKey(serviceProvider);

            if (hasWrite)
                switch (writeAccess)
                {
                    // A field write only adds a write clause to data; no entry was reserved for it
                    // above.
                    case PropertyAccess.Field:
                        data.AppendFormat(" write f{0}", m_Name.LastIdentifier);

                        break;

                    case PropertyAccess.Method:
                        data.AppendFormat(" write Set{0}", m_Name.LastIdentifier);
                        result[assign] = new Configuration.ParseOptions();
                        result[assign].Label = String.Format(CultureInfo.InvariantCulture, "Set{0}", m_Name.LastIdentifier);
                        result[assign].Verbosity = Configuration.Verbosity.Method;
                        result[assign].DefaultVisibility = ScopeKind.Member;
                        result[assign].Declaration = implementedForViewing.ToString();
                        result[assign].Implementation = methodsForViewing.ToString();
                        // Setter signature example: parameter keys K and type key R give K@R:.
                        dataForViewing.AppendFormat("@{0}:", ReturnTypeKey(serviceProvider));
                        result[assign].Signature = dataForViewing.ToString();

                        break;
                }


            // Entry 0 is completed last because only now does data hold the read and write clauses
            // and the final semicolon, e.g. property Count: T read fCount write SetCount;.
            data.Append(';');

            result[0].Label = m_Name.LastIdentifier;
            result[0].Verbosity = Configuration.Verbosity.Property;
            result[0].Declaration = data.ToString();

            return result;
        }

        private bool m_IsDefault = false;
        private List<Parameter> m_Parameters = new List<Parameter>();
        /// <summary>
        /// Cache for GetParameterString, filled on its first call.
        /// </summary>
        private string m_ParameterString = null;

        public PropertyDeclaration(TokenList parser, TokenList modifiers) : base(parser)
        {
            m_Modifiers = modifiers;
            m_Scope = ScopeKind.Property;
        }

        /// <summary>
        /// Each missing piece (name, semicolon between parameters, colon, final semicolon) reports
        /// the expected token and returns. Later fields then stay unset and FinishDeclaration is
        /// not reached.
        /// </summary>
        protected override void DoParse()
        {
            Add(new KeywordNode(parser, parser.CurrentToken));
            parser.SkipTrivia(this);
            // The name is taken at the current token, or at the next one when the current token is
            // not an identifier.
            if (parser.CurrentToken.IsIdentifier)
            {
                m_Name = new QualifiedName(parser, QualifiedNameMode.Default);
                Add(m_Name);
            }
            else if (parser.Peek() == Tokens.TokenKind.Identifier)
            {
                m_Name = new QualifiedName(parser, QualifiedNameMode.Default);
                AddNext(m_Name);
            }
            else
            {
                ReportExpected(Tokens.TokenKind.Identifier, MessageSeverity.Value1);
                return;
            }

            if (parser.Peek() == Tokens.TokenKind.OpenBracket)
            {
                BracketNode openBracket = new BracketNode(parser, parser.CurrentToken);
                AddNext(openBracket);
                // Reads parameters until a closing bracket; the two bracket nodes are linked as
                // each other's match.
                while (true)
                {
                    Parameter parameter = new Parameter(parser);
                    m_Parameters.Add(parameter);
                    Add(parameter);
                    if (parser.Peek() == Tokens.TokenKind.CloseBracket)
                    {
                        BracketNode closeBracket = new BracketNode(parser, parser.CurrentToken);
                        AddNext(closeBracket);
                        closeBracket.Matches.Add(openBracket);
                        openBracket.Matches.Add(closeBracket);
                        break;
                    }
                    if (parser.Peek() == Tokens.TokenKind.Semicolon)
                        AddNext(new SemicolonNode(parser, parser.CurrentToken));
                    else
                    {
                        ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
                        return;
                    }
                }
            }

            if (parser.Peek() == Tokens.TokenKind.Colon)
                AddNext(new ColonNode(parser, parser.CurrentToken));
            else
            {
                ReportExpected(Tokens.TokenKind.Colon, MessageSeverity.Value1);
                return;
            }

            m_ReturnType = new IReturnReference(parser);
            Add(m_ReturnType);

            // Read is checked before write, and each is accepted at most once.
            if (parser.Peek() == Tokens.TokenKind.Read)
                m_HasRead = AddNext(new KeywordNode(parser, parser.CurrentToken)) != null;
            if (parser.Peek() == Tokens.TokenKind.Write)
                m_HasWrite = AddNext(new KeywordNode(parser, parser.CurrentToken)) != null;

            if (parser.Peek() == Tokens.TokenKind.Semicolon)
            {
                m_Terminator = new SemicolonNode(parser, parser.CurrentToken);
                AddNext(m_Terminator);
            }
            else
            {
                ReportExpected(Tokens.TokenKind.Semicolon, MessageSeverity.Value1);
                return;
            }

            FinishDeclaration(false, DeclarationKind.Property);
        }

        /// <summary>
        /// The index is zero-based; an index out of range throws ArgumentOutOfRangeException from
        /// the list.
        /// </summary>
        public Parameter GetParameter(int index)
        {
            return m_Parameters[index];
        }

        /// <summary>
        /// Built once from the resolved parameter keys using the first provider given. Later calls
        /// return the cached string whatever provider they pass, and no parameters give an empty
        /// string.
        /// </summary>
        public string GetParameterString(CodeCompletion.CodeCompletionProvider provider)
        {
            if (m_ParameterString == null)
            {
                StringBuilder sb = new StringBuilder();

                if (m_Parameters != null)
                {
                    foreach (Parameter parameter in m_Parameters)
                        sb.Append(parameter.GetResolvedKey(provider));
                }

                m_ParameterString = sb.ToString();
            }
            return m_ParameterString;
        }

        public override bool IsKeywordContainer
        {
            get
            {
                return true;
            }
        }

        /// <summary>The property's name node (Identifier), as its accessors take their names from it.</summary>
        public QualifiedName Code { get { return Identifier; } }

        public QualifiedName Identifier
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// True exactly when a read keyword was parsed.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return m_HasRead;
            }
        }

        public bool HasWrite
        {
            get
            {
                return m_HasWrite;
            }
        }

        public bool IsDefault
        {
            get
            {
                return m_IsDefault;
            }
        }

        public int ParameterCount
        {
            get
            {
                return m_Parameters.Count;
            }
        }

        public override MessageCode NodeType
        {
            get
            {
                return MessageCode.PropertyDeclaration;
            }
        }
    }
}
