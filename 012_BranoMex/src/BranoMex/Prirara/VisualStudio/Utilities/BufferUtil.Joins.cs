// The buffer editor's readings of the code model (009): the section a generated member goes into,
// from the visibility the completion entry carries; the resolver's context at a node.
public static class BufferStepNames
{
	extension(Configuration.ParseOptions step)
	{
		/// <summary>The visibility section the member goes into (DefaultVisibility, as a section; ProtectedStatic, where generated accessor members go, is the protected one); None for a scope that is no access level.</summary>
		public SyntaxTree.AccessLevel Visibility
		{
			get
			{
				switch (step.DefaultVisibility)
				{
					case ParseTree.ScopeKind.Private: return SyntaxTree.AccessLevel.Private;
					case ParseTree.ScopeKind.Protected:
					case ParseTree.ScopeKind.ProtectedStatic: return SyntaxTree.AccessLevel.Protected;
					case ParseTree.ScopeKind.Assembly: return SyntaxTree.AccessLevel.Assembly;
					case ParseTree.ScopeKind.AssemblyAndProtected: return SyntaxTree.AccessLevel.AssemblyAndProtected;
					case ParseTree.ScopeKind.AssemblyOrProtected: return SyntaxTree.AccessLevel.AssemblyOrProtected;
					case ParseTree.ScopeKind.Public: return SyntaxTree.AccessLevel.Public;
					default: return SyntaxTree.AccessLevel.None;
				}
			}
		}
	}

	extension(CoreModel.IProperty property)
	{
		/// <summary>The property's write accessor (ImplementedAccessor).</summary>
		public CoreModel.MethodSymbol WriteMethod
		{
			get { return property.ImplementedAccessor; }
		}
	}

	extension(ParseTree.DeclarationSectionNode section)
	{
		/// <summary>The section's closing "end" (ClosingKeyword), before which a member goes that the section holds none of.</summary>
		public ParseTree.SyntaxNode EndMarker
		{
			get { return section.ClosingKeyword; }
		}
	}

	extension(ParseTree.TokenNode node)
	{
		/// <summary>A directive node's kind (its DirectiveToken's Kind: region, ifdef, ...); None for any other token.</summary>
		public ParseTree.ElementKind Kind
		{
			get { return node.Token is ParseTree.DirectiveToken directive ? directive.Kind : ParseTree.ElementKind.None; }
		}
	}

	extension(CodeCompletion.CodeCompletionProvider provider)
	{
		/// <summary>The resolver's context at a node of the document (the provider's GetContext).</summary>
		public CodeCompletion.SymbolContext CreateContext(ParseTree.CodeDocument document, ParseTree.SyntaxNode node, bool ignoreInvalid, bool skipToParent)
		{
			return provider.GetContext(document, node, ignoreInvalid, skipToParent);
		}

		/// <summary>What the name at a node of the document stands for: a member, a type or a parameter (the provider's GetSymbolAt).</summary>
		public CoreModel.Symbol ResolveMember(ParseTree.CodeDocument document, ParseTree.SyntaxNode node)
		{
			return provider.GetSymbolAt(document, node);
		}

		/// <summary>The F1 help keyword of the name at a node: a type's full name, a member's as its declaring type's full name and its own; else the node's text.</summary>
		public string GetHelpKeyword(ParseTree.CodeDocument document, ParseTree.SyntaxNode node)
		{
			CoreModel.Symbol symbol = provider.GetSymbolAt(document, node);
			if (symbol is CoreModel.TypeReference type)
				return type.FullName;
			if (symbol is CoreModel.MemberDefinition member && member.DeclaringType != null)
				return member.DeclaringType.FullName + "." + member.Name;
			return node.Token.Text;
		}

		/// <summary>The type an expression evaluates to at the context (ResolveExpressionType), given the type it is expected to have, if any.</summary>
		public CoreModel.TypeReference ResolveType(CodeCompletion.SymbolContext context, ParseTree.ParseNode expression, CoreModel.TypeReference expectedType)
		{
			return provider.ResolveExpressionType(context, expression, expectedType);
		}

		/// <summary>The members a type still has to implement (GetAllMembers with its interfaces): the abstract ones no descendant overrides and its interfaces' unimplemented ones, filtered as GetAllMembers filters.</summary>
		public void CollectAbstractMembers(CoreModel.TypeReference type, CoreModel.MethodList members, CodeCompletion.LookupFlags filter, bool includeInterfaces, bool inheritedOnly)
		{
			provider.GetAllMembers(type, members, filter, includeInterfaces, inheritedOnly);
		}

		/// <summary>A type's name as written at the context, shortened by the uses in force there (FormatContextTypeName).</summary>
		public string TypeToString(CodeCompletion.SymbolContext context, CoreModel.TypeReference type)
		{
			return provider.FormatContextTypeName(context, type);
		}
	}

	extension(CodeCompletion.CodeCompletionProvider)
	{
		/// <summary>The documentation summary of a method (GetDocSummary: a source member's own text, else the XML documentation's).</summary>
		public static string GetDocumentation(CoreModel.MethodSymbol method)
		{
			return CodeCompletion.CodeCompletionProvider.GetDocSummary(method);
		}

		/// <summary>The documentation summary of a type (GetDocSummary).</summary>
		public static string GetDocumentation(CoreModel.TypeReference type)
		{
			return CodeCompletion.CodeCompletionProvider.GetDocSummary(type);
		}
	}
}
