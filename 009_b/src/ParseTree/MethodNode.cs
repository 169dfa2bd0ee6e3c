namespace ParseTree
{
    /// <summary>
    /// A method declared in a class or interface section: its header (kind keyword, name,
    /// parameters, result type, directives) and the modifier tokens read before it. FindDeclaration
    /// and FindImplementation pair it with its implementation by comparing headers.
    /// </summary>
    public class MethodNode : DisplayNodeBase, RoutineNode
    {
        private MethodHeaderNode header;

        public MethodNode()
        {
        }

        public MethodNode(TokenList parser) : base(parser)
        {
        }

        public MethodNode(TokenList parser, TokenList modifiers) : base(parser)
        {
            // The base constructor has parsed the header and its directives into the list already.
            m_Modifiers.AddRange(modifiers);
        }

        protected override void DoParse()
        {
            header = new MethodHeaderNode(Reader);
            Add(header);
            ParseDirectives(false, DirectiveFlags.Calling | DirectiveFlags.Value2);
        }

        public MethodHeaderNode Header
        {
            get { return header; }
        }

        /// <summary>The result type its header gives; null for a procedure.</summary>
        public IReturnReference ResultType { get; protected set; }

        /// <summary>The method's name as written, without its class qualifier.</summary>
        public string Name
        {
            get { return header == null || header.Name == null ? "" : header.Name.LeafName; }
        }

        protected override string GetDisplayText()
        {
            // A nameless method shows its kind, as MethodImplementation's display text does.
            if (header != null && header.Name == null && (header.Kind == MethodKind.Value1 || header.Kind == MethodKind.Value2))
                return header.Kind == MethodKind.Value1 ? "constructor" : "finalizer";
            return Name;
        }

        protected override Operator GetDisplayImage()
        {
            return Operator.Method;
        }

        protected override string GetDisplayDescription()
        {
            return header == null ? "" : header.GetHeaderText();
        }

        protected override string GetDisplayDescriptionEx()
        {
            return header == null ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture, header.GetHeaderFormat(), Name);
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.Value154; }
        }
    }
}
