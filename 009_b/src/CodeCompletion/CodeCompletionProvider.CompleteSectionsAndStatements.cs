namespace CodeCompletion {
    public partial class CodeCompletionProvider : CoreModel.OverloadResolver {

		/// <summary>
		/// Resolves a parsed name that may carry generic arguments. With arguments, the lookup name
		/// gets a backtick and the argument count, so "List" with one argument is looked up as
		/// "List`1". Each argument is first looked up in the given scope; if it is missing there
		/// and no argument so far was found there (match below 2), it is looked up again with the
		/// generic type itself as the scope. Any argument that stays unresolved makes the whole
		/// result null.
		/// </summary>
		public CoreModel.TypeReference FindType([System.Runtime.InteropServices.DefaultParameterValue(null)] CoreModel.MethodSymbol member, [System.Runtime.InteropServices.DefaultParameterValue(null)] CoreModel.TypeReference scope, [System.Runtime.InteropServices.DefaultParameterValue(null)] ParseTree.CodeDocument document, ParseTree.QualifiedName name, ParseTree.GenericArgumentsNode genericArguments)
        {
            // The lock is released in the finally block, so the early null returns inside the try
            // also release it.
            EnterLock();
            try
            {
                if (name == null)
                    return null;
                CoreModel.TypeReference result;
                int match, i;
                // The arity is formatted with invariant culture so the suffix digits do not depend
                // on the current culture.
                if (genericArguments == null)
                    result = FindType(member, scope, document, CoreModel.StringHelper.Clean(name.GetString(false)));
                else result = FindType(member, scope, document, CoreModel.StringHelper.Clean(name.GetString(false))+"`"+genericArguments.Units.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                if (result != null) {
                    // match tracks where arguments were found: 0 none yet, 1 found only inside the
                    // generic type, 2 at least one found in the outer scope.
                    match = 0;
                    if (genericArguments != null) {
                        var arguments = new CoreModel.TypeReference[genericArguments.Units.Count];
                        var last = arguments.Length-1;
                        for (i = 0; i<=last; i++) {
                            arguments[i] = FindType(member, scope, document, genericArguments.Units[i].Name);
                            // Once match is 2 it stays 2, and later arguments that miss in the
                            // outer scope are not retried inside the generic type, so they end the
                            // lookup with null.
                            if (arguments[i] != null) match = 2;
                            if (arguments[i] == null && match < 2) {
                            	// The generic type found above is passed as the scope, so names
                            	// known only inside that type can resolve here.
                            	arguments[i] = FindType(member, result, document, genericArguments.Units[i].Name);
                            	if (arguments[i] != null) match = 1;
                            }
                            if (arguments[i] == null) return null;
                        }
                        // If every argument was found only inside the generic type, match stays 1
                        // and the open generic type is returned without building an instance.
                        if (match != 1)
                            result = base.MakeGenericInstance(result, arguments);
                    }
                }
                return result;
            }
            finally {
          		ExitLock();
        	}
        }

		/// <summary>
		/// Looks up a plain name with no member, scope or document. Unlike the other overloads it
		/// neither cleans the name nor takes the lock itself.
		/// </summary>
		public CoreModel.TypeReference FindType(string name) {
			return FindType(null, null, null, name);
		}

		/// <summary>
		/// Builds the symbol context for a source position through GetContext, then looks up the
		/// cleaned name against that context's member, scope and document.
		/// </summary>
		public CoreModel.TypeReference FindType(ParseTree.CodeDocument document, ParseTree.SourcePosition position, string name) {
			EnterLock();
			try {
                SymbolContext context = GetContext(document, position, false, true);
                // The explicit cast requires context.Member to be a MethodSymbol or null; any
                // other member type makes the cast throw.
                return FindType((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, CoreModel.StringHelper.Clean(name));
        	}
			finally {
				ExitLock();
			}
        }

        /// <summary>
        /// Takes the lock and forwards to the six-argument overload, passing baseType both as the
        /// starting type and as the type being completed.
        /// </summary>
        public void CompleteBaseTypes(SymbolContext context, CoreModel.TypeReference baseType, bool isInterface, BranoMex.Prirara.CodeModel.IDEListItemCollection items, [System.Runtime.InteropServices.DefaultParameterValue(true)] bool includeAll) {
            EnterLock();
            try {
                CompleteBaseTypes(context, baseType, baseType, isInterface, items, includeAll);
            }
            finally {
                ExitLock();
            }
        }
        /// <summary>
        /// Looks up in MatchContext with no member, and returns no result to the caller.
        /// </summary>
        public void LookupMatch(string name, CoreModel.TypeReference expectedType, CoreModel.MethodList use, CoreModel.ArgumentList arguments) { FindBestMatch(null, name, MatchContext, expectedType, use, arguments); }

        /// <summary>
        /// Turns a type into source text, recursing through array, pointer, generic and nesting
        /// structure. Null gives "", an integer range gives text such as "1 .. 10", an array of
        /// Integer gives "array of Integer", and a pointer to Byte gives "^Byte". Each recursive
        /// call takes the lock again while the outer call still holds it.
        /// </summary>
        public string FormatTypeName(ParseTree.CodeDocument document, bool implementation,  CoreModel.TypeReference type) {
        	EnterLock();
	            string result;
	            try {
	                if (type == null)
	                    result = "";
	                else if (type.IsIntegerRange) 
	                    result = type.Low.ToString()+" .. "+type.High;
	                else if (type.IsArray)
	                    result = "array of "+FormatTypeName(document, implementation, type.SubType);
	                else if (type.IsUnmanagedPtr)
	                    result = "^"+FormatTypeName(document, implementation, type.SubType);
	                else if (type is CoreModel.GenericInstance) { int i; 
	                    // The open generic type is formatted first; its backtick arity is cut off
	                    // in the final branch, so a List`2 instance with Integer and String prints
	                    // as "List<Integer,String>".
	                    result = FormatTypeName(document, implementation, (type as CoreModel.GenericInstance).GenericType)+"<";
	                    var last = (type as CoreModel.GenericInstance).TypeArguments.Count-1;
	                    for (i = 0; i<=last; i++) {
	                        // A comma goes before every argument but the first, with no space
	                        // after it.
	                        if (i != 0) result+=",";
	                        result += FormatTypeName(document, implementation, ((type as CoreModel.GenericInstance).TypeArguments[i]));
	                    }
	                    result += ">";                    
	                } else if (type.NestedIn != null) {
	                    // Nested types print as Outer.Inner. A "&" goes before the inner name when
	                    // the type's FullName is a registered keyword.
	                    result = FormatTypeName(document, implementation, type.NestedIn)+".";
	                    if (ParseTree.KeywordRegistry.Keywords.ContainsKey(type.FullName))
	                        result += "&";
	                    result += type.Name;
	                } else {                 
	                    // A type's Name is its upper-case key; the text shows it as declared (FullName), a generic parameter as declared (NameWithCase; its FullName is "!0(owner)").
	                    string name = type.Kind == CoreModel.TypeKind.GenericParameter ? type.NameWithCase : type.FullName, fullName = name;
	                    // A namespace prefix is dropped only when the document's uses list
	                    // contains it. The implementation flag chooses ImplementationUses or
	                    // InterfaceUses, and document must be non-null on this path.
	                    int dot = fullName.LastIndexOf('.');
	                    if (dot != -1) {
	                        string namespaceName = fullName.Substring(0, dot);
	                        if (implementation ? document.ImplementationUses.Contains(namespaceName) : document.InterfaceUses.Contains(namespaceName)) {
	                            // For example, "System.Collections.Generic.List`1" with that
	                            // namespace in uses becomes "List`1", and then just "List" after
	                            // the backtick cut.
	                            name = name.Substring(dot+1);
	                            fullName = fullName.Substring(dot+1);
	                        }
	                    }
	                    // The keyword check runs on the name after the namespace is stripped, so a
	                    // short name that equals a keyword gets the "&" escape.
	                    if (ParseTree.KeywordRegistry.Keywords.ContainsKey(fullName)) result = "&"; else result = "";
	                    // Everything from the first backtick onward is removed, because generic
	                    // arity is shown through the angle-bracket arguments instead.
	                    if (name.IndexOf('`') != -1) name = name.Substring(0, name.IndexOf('`'));
	                    result += name;
	                }
	            }
	            finally {
		          	ExitLock();
		        }
	            // result is set on every branch inside the try, so it can be returned after the
	            // finally has released the lock.
	            return result;
        }

        /// <summary>
        /// Chooses the uses list from where the context sits: the implementation section when
        /// context.IsImplementation is true, otherwise the interface section.
        /// </summary>
        public string FormatContextTypeName(SymbolContext context, CoreModel.TypeReference type) {
        	return FormatTypeName(context.Document, context.IsImplementation, type);
        }

        /// <summary>
        /// Gives the type of the expression at a node. For type names (a ClassReference; 010's Type is
        /// TypeName, which a field's TypeValue reports), plain expressions and methods, the expected
        /// type is returned only when it fits: a metaclass, an array, or any non-null expected type.
        /// If it does not fit, the result stays null. Events use their declared type. Every other
        /// kind asks the base class.
        /// </summary>
        public CoreModel.TypeReference ResolveExpressionType(SymbolContext context, ParseTree.ParseNode node, [System.Runtime.InteropServices.DefaultParameterValue(null)] CoreModel.TypeReference expectedType) {
	            CoreModel.TypeReference result = default (CoreModel.TypeReference);
	            EnterLock();
	            try {
	                // The context is parsed before ResolveSymbol runs, so the lookup sees the
	                // current state of the tree.
	                ParseContext(context);
	                CoreModel.ExpressionNode symbol = ResolveSymbol(context, node);
	                // An unresolved node gives null, and the lock is still released by the finally
	                // block.
	                if (symbol == null) return result;
	                switch (symbol.ValueKind) {
	                    case CoreModel.ValueKind.ClassReference:
	                        if (expectedType != null && expectedType.IsMetaClassFor != null) result = expectedType;
	                        break;
	                    case CoreModel.ValueKind.Expression:
	                        if (expectedType != null && expectedType.IsArray) result = expectedType;
	                        break;
	                    case CoreModel.ValueKind.Method:
	                        if (expectedType != null) result = expectedType;
	                        break;
	                    case CoreModel.ValueKind.Event:
	                        // The symbol must be a TypedSymbol here; if the as-cast yields null,
	                        // reading Type throws.
	                        result = (symbol as TypedSymbol).Type;
	                        break;
	                    default:
	                        // Passes no member to GetSymbolType, so the base class resolves the
	                        // type from the symbol alone.
	                        result = base.GetSymbolType(null, symbol);
	                        break;
	                }
	            }
	            finally {
		          	ExitLock();
		        }
	            return result;
        }

        public CoreModel.TypeReference Instantiate(CoreModel.TypeReference type, CoreModel.TypeReference owner) {
        	// Replaces generic parameters in type using owner, passing null as the second argument
        	// of the base InstantiateGenerics.
        	return base.InstantiateGenerics(type, null, owner);
        }

        /// <summary>
        /// Walks up the link chain from the cursor, skipping Group links and at most one Token link
        /// of kind Value55 between them. It returns true when the first non-Group ancestor above
        /// that chain has children and ends before the current token ends. Any other shape,
        /// including reaching the root, returns false.
        /// </summary>
        internal bool IsAfterCompletedNode(SymbolContext context) {
            bool result = default (bool);
            ChainLink link = context.Link;
            for(;;) {
                // A Group parent is stepped into first, so the checks below start from the
                // outermost Group of that run.
                if (link.ParentNodeType == ParseTree.MessageCode.Group)
                    link = link.Parent;
                if (link.NodeType != ParseTree.MessageCode.Group) 
                    return result;
                // Only a Token of kind Value55 may sit between Group links; any other token kind
                // stops the walk with false.
                if (link.ParentNodeType == ParseTree.MessageCode.Token) {
                    if ((link.Parent.Node as ParseTree.TokenNode).Token.Kind != Tokens.TokenKind.Value55)
                        return false;
                    link = link.Parent;
                    if (link.NodeType != ParseTree.MessageCode.Group)
                        return result;
                }
                link = link.Parent;
                if (link == null)
                    return result;
                // Another Group above restarts the loop, so chains of nested groups are climbed
                // one run at a time.
                if (link.NodeType == ParseTree.MessageCode.Group)
                    continue;
                // The condition is true when Children is non-null and has at least one item. On
                // the next pass this non-Group link fails the Group test, so only one ancestor is
                // ever compared.
                if (!((link.Node.Children != null ? link.Node.Children.Count == 0 : true)) && link.Node.GetEndPoint(true) < context.CurrentToken.GetEndPoint(true)) {
                    return true;
                }
            }
        }

        /// <summary>
        /// At the start of a file the only item offered is "namespace", and the handler always
        /// returns true.
        /// </summary>
        internal bool CompleteFileStart(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "namespace", ""), false);
            return true;
        }

        /// <summary>
        /// With an empty node only "interface" is offered. On a name node of kind Value137 no
        /// completion is available. Otherwise the child scopes of other documents whose text starts
        /// with the typed prefix are offered as namespace items.
        /// </summary>
        internal bool CompleteNamespace(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Empty) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "interface", ""), false);
                return true;
            }
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Value137)
                throw new Parsing.CompletionUnavailableException("c445d60");
            // The prefix is cleaned the same way as each scope text, so both sides of the
            // StartsWith comparison match.
            string prefix = CoreModel.StringHelper.Clean(GetNodeName(context, context.CurrentNode));
            if (childScopes != null) {
                // The remainder is cut from the raw SourceText by the prefix length, so a scope
                // "System.IO" with prefix "System." yields "IO". A linear scan over items skips
                // names already listed. If childScopes is null nothing is added, but the handler
                // still returns true.
                foreach (var pair in childScopes) if (pair.Value != context.Document) { var name = pair.Value.SourceText; if (!CoreModel.StringHelper.Clean(name).StartsWith(prefix, System.StringComparison.InvariantCulture)) continue; name = name.Substring(prefix.Length); for (int i = 0, last = items.Count-1; i<=last; i++) {if (items[i].Text == name) {name = null; break;}}; if (name != null) items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Namespace, name, GetNamespaceDescription(name)), false); }
            }
            return true;
        }

        internal bool CompleteInterfaceSection(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // Link.Node must be a DeclarationSection. "uses" is offered only while the section has
            // no uses clause, because a section takes at most one.
            if ((context.Link.Node as ParseTree.DeclarationSection).Uses == null)
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "uses", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "type", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "const", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "var", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "method", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "procedure", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "function", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "implementation", ""), false);
            return true;
        }

        internal bool CompleteImplementationSection(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // Link.Node must be a DeclarationSectionNode. While the cursor is on the section's own
            // name node, no keywords apply and completion is refused.
            if (context.CurrentNode == (context.Link.Node as ParseTree.DeclarationSectionNode).NameNode)
                throw new Parsing.CompletionUnavailableException("c445d60");
            if ((context.Link.Node as ParseTree.DeclarationSectionNode).Uses == null)
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "uses", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "const", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "type", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "var", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "class", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "method", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "procedure", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "constructor", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "finalizer", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "operator", ""), false);
            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "end.", ""), false);
            return true;
        }

        /// <summary>
        /// Completes inside a type declaration, where Link.Node holds the modifier list. The cursor
        /// position picks the result: on the type name only "nested in" is offered; right after "="
        /// every type kind and modifier is offered. On modifiers, only the modifiers not yet
        /// written are offered, plus the type kinds they still allow.
        /// </summary>
        internal bool CompleteTypeDeclaration(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            bool result = default (bool);
            ParseTree.SyntaxNode modifiers = context.Link.Node;
            // With no modifier entries there is nothing to anchor completion on, so it is refused,
            // as it is on the "type" keyword itself.
            if (modifiers.Count == 0)
                throw new Parsing.CompletionUnavailableException("c445d60");
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && context.CurrentNode.Token.Kind == Tokens.TokenKind.Type)
                throw new Parsing.CompletionUnavailableException("c445d60");
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Empty) {
                // An empty node returns false with no items added.
                return false;
            }
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Value137 || context.CurrentNode.NodeType == ParseTree.MessageCode.Identifier || context.CurrentNode.NodeType == ParseTree.MessageCode.GenericName) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "nested in", ""), false);
                return true;
            }
            // This list spells "array" on its own, while the modifier branch below offers "array
            // of".
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Token && context.CurrentNode.Token.Kind == Tokens.TokenKind.Equal) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "public", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "assembly", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "abstract", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sealed", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "static", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "partial", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "unsafe", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "interface", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "class", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "flags", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "enum", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sequence of", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "parallel sequence of", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "queryable sequence of", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "queryable", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "parallel", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sequence", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "nullable", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "future", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "array", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "set of", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "delegate", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "method", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "procedure", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "function", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "record", ""), false);
                return true;
            }
            // CurrentNode.Previous is read only when CurrentNode is not a Modifiers node, so it
            // must be non-null in that case. The branch is also taken when the cursor sits on a
            // sealed, partial, unsafe or static keyword.
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Modifiers || context.CurrentNode.Previous.NodeType == ParseTree.MessageCode.Modifiers || (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && (context.CurrentNode.Token.Kind == Tokens.TokenKind.Sealed || context.CurrentNode.Token.Kind == Tokens.TokenKind.Partial || context.CurrentNode.Token.Kind == Tokens.TokenKind.Unsafe || context.CurrentNode.Token.Kind == Tokens.TokenKind.Static))) {
                bool hasSealed = false, hasStatic = false, hasPartial = false, hasUnsafe = false;
                int last = modifiers.Count-1;
                // One pass over the modifier list records which of the four modifier keywords are
                // present. Each missing one is then offered once, so a duplicate modifier is never
                // proposed.
                for (int i = 0; i<=last; i++) {if (modifiers[i].NodeType == ParseTree.MessageCode.Keyword) {switch(modifiers[i].Token.Kind) {
                    case Tokens.TokenKind.Sealed : hasSealed = true; break;
                    case Tokens.TokenKind.Partial : hasPartial = true; break;
                    case Tokens.TokenKind.Unsafe : hasUnsafe = true; break;
                    case Tokens.TokenKind.Static : hasStatic = true; break;
                }}}; if (!hasSealed) items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sealed", ""), false); if (!hasStatic) items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "static", ""), false); if (!hasPartial) items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "partial", ""), false); if (!hasUnsafe) items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "unsafe", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "interface", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "class", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "record", ""), false);
                // Any of partial, sealed, static or unsafe removes the enum, set, sequence and
                // similar kinds. With only "sealed" written, the list is static, partial, unsafe,
                // interface, class, record, and nothing more.
                if (!((hasPartial || hasSealed || hasStatic || hasUnsafe))) {
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "flags", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "enum", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sequence of", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "parallel sequence of", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "queryable sequence of", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "queryable", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "parallel", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "sequence", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "nullable", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "future", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "array of", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "set of", ""), false);
                }
                // Unsafe alone still allows delegate and method-style types; partial, sealed or
                // static removes them.
                if (!((hasPartial || hasSealed || hasStatic))) {
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "delegate", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "method", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "procedure", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "function", ""), false);
                }
                return true;
            }
            // Any other node gives false with no items.
            return result;
        }

        internal bool CompleteExpression(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // A "var" keyword refuses completion. For every other node the list is marked
            // non-exclusive and false is returned with no items added.
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && context.CurrentNode.Token.Kind == Tokens.TokenKind.Var)
                throw new Parsing.CompletionUnavailableException("c445d60");
            items.NonExclusive = true;
            return false;
        }

        /// <summary>
        /// After "for" only "in" is offered. After "in" all completions are collected with an empty
        /// prefix, and on a dotted name they are collected for its qualified name. On a bare name
        /// completion is refused; anything else returns false.
        /// </summary>
        internal bool CompleteForLoop(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && (context.CurrentNode as ParseTree.KeywordNode).Token.Kind == Tokens.TokenKind.For) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "in", ""), false);
                return true;
            }
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && (context.CurrentNode as ParseTree.KeywordNode).Token.Kind == Tokens.TokenKind.In) {
                CollectCompletions(context, "", items);
                return true;
            }
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.DottedName) {
                CollectCompletions(context, GetQualifiedName(context, context.CurrentNode, true), items);
                return true;
            }
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Value137 || context.CurrentNode.NodeType == ParseTree.MessageCode.Identifier)
                throw new Parsing.CompletionUnavailableException("c445d60");
            bool result = default (bool);
            return result;
        }

        /// <summary>
        /// Completes a uses clause. An empty node returns false, and a token of kind Value28
        /// refuses completion.
        /// </summary>
        internal bool CompleteUses(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            bool result = default (bool);
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Empty)
                return result;
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Token && context.CurrentToken.Token.Kind == Tokens.TokenKind.Value28)
                throw new Parsing.CompletionUnavailableException("c445d60");
            string prefix = CoreModel.StringHelper.Clean(GetNodeName(context, context.CurrentNode));
            // With nothing typed yet, namespaces under the document's own namespace are added
            // first, when it has one. The unfiltered namespaces from the empty prefix are then
            // added by the next call as well.
            if (string.IsNullOrEmpty(prefix)) {
                string namespaceName = context.Document.NamespaceName;
                if (!(string.IsNullOrEmpty(namespaceName)))
                    AddNamespaces(context.Document.NamespaceName, items);
            }
            AddNamespaces(prefix, items);
            // The "*" item is offered only after a non-empty prefix, with its description read
            // from the resources.
            if (!(string.IsNullOrEmpty(prefix)))
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Namespace, "*", BranoMex.Prirara.Compiler.Properties.Resources.__na21d2473193f49519b18278b), false);
            return true;
        }

        /// <summary>
        /// Completes within a variable declaration by looking at the kind of the parent node.
        /// Without a parent, completion is refused.
        /// </summary>
        internal bool CompleteVariableDeclaration(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            bool result = default (bool);
            if (context.Link.Parent != null) {switch (context.Link.Parent.Node.NodeType) { 
                case ParseTree.MessageCode.Value4: 
                case ParseTree.MessageCode.Value173:
                    // For parents of kind Value4 or Value173, completions are collected for the
                    // parent's qualified name.
                    return CollectCompletions(context, GetQualifiedName(context, context.Link.Parent.Node, true), items);
                case ParseTree.MessageCode.Value8:
                    // This rewrites the caller's context so that Link points to the parent, then
                    // dispatches again from there; the caller sees the moved Link afterwards.
                    context.Link = context.Link.Parent;
                    return CompleteInContext(context, items);
                case ParseTree.MessageCode.Value5:
                case ParseTree.MessageCode.Value6:
                case ParseTree.MessageCode.Value137:
                    throw new Parsing.CompletionUnavailableException("c445d60");
                case ParseTree.MessageCode.Value129:
                    // Parents of kind Value129 return true with no items, so the list stays empty.
                    return true;
                case ParseTree.MessageCode.Value10: 
                    // The else belongs to the inner if. A Value118 node adds nothing, a Value113
                    // node gets "readonly" and "volatile", and any other node gets "pinned". Each
                    // of these cases returns false.
                    if (context.Link.Node.NodeType != ParseTree.MessageCode.Value118) 
                        if (context.Link.Node.NodeType == ParseTree.MessageCode.Value113) {
                            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "readonly", ""), false);
                            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "volatile", ""), false);
                        }
                        else {
                            items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "pinned", ""), false);
                        }
                    return false;
                default:
                    return result;
                }
            }
            throw new Parsing.CompletionUnavailableException("c445d60");
        }

        internal bool CompleteCall(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // When the cursor is on the closing parenthesis of a call, false is returned with no
            // items.
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Call && context.CurrentNode.Token.Kind == Tokens.TokenKind.CloseParen) {
                return false;
            }
            bool result = default (bool);
            string name = GetQualifiedName(context, context.CurrentNode, true);
            // Qualified is added to the context's options before collecting, and the flag stays
            // set on the caller's context after the call.
            context.Options = context.Options | CompletionOptions.Qualified;
            result = CollectCompletions(context, name, items);
            return result;
        }

        /// <summary>
        /// Completes in a class or record body. The checks run in order: after an operator token it
        /// defers to CompleteAfterOperator; in a forward declaration or under an Empty parent it
        /// returns false; under a name of kind Value137 it lists namespaces. Otherwise it offers
        /// member keywords.
        /// </summary>
        internal bool CompleteClassBody(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            if (context.Link.Parent != null && context.Link.ParentNodeType == ParseTree.MessageCode.Token)
                return CompleteAfterOperator(context, items);
            else if (context.Link.Node.NodeType == ParseTree.MessageCode.Value112 && (context.Link.Node as ParseTree.Scope).IsForward) {
                return false;
            }
            else if (context.Link.Parent != null && context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Empty) {
                return false;
            }
            else if (context.Link.Parent != null && context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Value137) {
                items.NonExclusive = true;
                AddNamespaces(CoreModel.StringHelper.Clean(GetNodeName(context, context.Link.Parent.Node)), items);
                return true;
            }
            else {
                // Link.Node must be a NamedSymbol here, because NodeType is read from it without a
                // null check.
                ParseTree.NamedSymbol symbol = context.Link.Node as ParseTree.NamedSymbol;
                switch (symbol.NodeType) { case ParseTree.MessageCode.Value112: case ParseTree.MessageCode.Record: 
                    if (context.Link.Parent != null && context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Modifiers) {
                        // A Modifiers parent must itself have a parent; that grandparent's token
                        // kind selects the visibility words.
                        ParseTree.SyntaxNode modifier = context.Link.Parent.Parent.Node;
                        switch (modifier.Token.Kind) {
                            case Tokens.TokenKind.Strict: 
                            case Tokens.TokenKind.Unit:
                                // After "strict" or "unit" only "protected" fits, so the handler
                                // returns at once.
                                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "protected", ""), false);
                                return true;
                            case Tokens.TokenKind.Assembly: {
                                // After "assembly", "and protected" and "or protected" are added,
                                // and then the method continues on to the full member list below.
                                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "and protected", ""), false);
                                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "or protected", ""), false);
                                break;
                            }
                            default: break;
                        }
                    }
                    break;
                }
                // "where" is offered under a type body or under the symbol's type-parameter node,
                // and only when the symbol's Members is not null.
                if (context.Link.Parent != null && ((context.Link.Parent.Node.NodeType == ParseTree.MessageCode.TypeBody || (symbol is ParseTree.NodeLocator && context.Link.Parent.Node == (symbol as ParseTree.NodeLocator).TypeParameters))) && (symbol.Members != null))
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "where", ""), false);
                items.NonExclusive = true;
                // When the parent starts before the type parameters, the cursor is in the type
                // header, so completion defers to CompleteAfterOperator after the items above.
                // TypeParameters must be non-null when this comparison runs.
                if (context.Link.Parent != null && (context.Link.Node is ParseTree.NodeLocator) && context.Link.Parent.Node.GetStartPoint() < (context.Link.Node as ParseTree.NodeLocator).TypeParameters.GetStartPoint()) {
                    return CompleteAfterOperator(context, items);
                }
                // Interfaces skip fields, constructors, operators, visibility and the other
                // class-only keywords. Every kind still gets method, property, event and "end".
                if (symbol.NodeType != ParseTree.MessageCode.Interface) {
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "const", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "var", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "operator", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "class", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "constructor", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "assembly", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "public", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "private", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "protected", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "invariants", ""), false);
                    items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "finalizer", ""), false);
                }
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "method", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "procedure", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "function", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "event", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "property", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "end", ""), false);
                return true;
            }
        }

        internal bool CompleteTypeReference(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // After an operator token the handler defers to CompleteAfterOperator. An empty node
            // returns false, and after "array" only "of" is offered.
            if (context.Link.Parent != null && context.Link.ParentNodeType == ParseTree.MessageCode.Token)
                return CompleteAfterOperator(context, items);
            bool result = default(bool);
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Empty)
                return false;
            if (context.CurrentNode.NodeType == ParseTree.MessageCode.Keyword && context.CurrentNode.Token.Kind == Tokens.TokenKind.Array) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "of", ""), false);
                return true;
            }
            // Link.Parent must be non-null here. Inside a literal, a call or an array index,
            // completion is refused.
            switch (context.Link.Parent.Node.NodeType) {
                case ParseTree.MessageCode.Literal: 
                case ParseTree.MessageCode.Call: 
                case ParseTree.MessageCode.ArrayIndex:
                    throw new Parsing.CompletionUnavailableException("c445d60");
            }
            // Otherwise completions are collected for the plain name under the cursor, and their
            // result is returned.
            result = CollectCompletions(context, GetNodeName(context, context.CurrentNode), items);
            return result;
        }

        internal bool CompleteAfterToken(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // Only an operator-token parent produces completions here; any other position returns
            // false with no items.
            if (context.Link.Parent != null && context.Link.ParentNodeType == ParseTree.MessageCode.Token)
                return CompleteAfterOperator(context, items);
            bool result = default(bool);
            return result;
        }

        internal bool CheckStatement(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // Returns false only when the parent is a statement whose token is of kind Value21;
            // everywhere else completion is refused.
            if (context.Link.Parent != null && context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Statement && context.Link.Parent.Node.Token.Kind == Tokens.TokenKind.Value21) {
                return false;
            }
            throw new Parsing.CompletionUnavailableException("c445d60");
        }

        internal bool CompleteStatementExpression(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // The same Value21 statement check as CheckStatement gives false; any other position
            // collects completions for the qualified name at the cursor.
            if (context.Link.Parent != null && context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Statement && context.Link.Parent.Node.Token.Kind == Tokens.TokenKind.Value21) {
                return false;
            }
            return CollectCompletions(context, GetQualifiedName(context, context.CurrentNode, true), items);
        }

        internal bool CompleteMemberEnd(SymbolContext context, BranoMex.Prirara.CodeModel.IDEListItemCollection items) {
            // Link.Parent must be non-null. After a keyword, a Value129 node or an empty node,
            // visibility keywords, "class", "invariants" and "end" are added.
            if (context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Keyword || context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Value129 || context.Link.Parent.Node.NodeType == ParseTree.MessageCode.Empty) {
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "private", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "protected", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "class", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "invariants", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "assembly", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "public", ""), false);
                items.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Keyword, "end", ""), false);
            }
            // Link is moved to the parent and dispatch runs again, so the keywords above are
            // combined with whatever the enclosing context adds. The caller's context keeps the
            // moved Link.
            context.Link = context.Link.Parent;
            return CompleteInContext(context, items);
        }
    }
}
