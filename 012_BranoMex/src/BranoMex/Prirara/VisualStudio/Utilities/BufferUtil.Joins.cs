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
					case b.ScopeKind.Private: return SyntaxTree.AccessLevel.Private;
					case b.ScopeKind.Protected:
					case b.ScopeKind.ProtectedStatic: return SyntaxTree.AccessLevel.Protected;
					case b.ScopeKind.Assembly: return SyntaxTree.AccessLevel.Assembly;
					case b.ScopeKind.AssemblyAndProtected: return SyntaxTree.AccessLevel.AssemblyAndProtected;
					case b.ScopeKind.AssemblyOrProtected: return SyntaxTree.AccessLevel.AssemblyOrProtected;
					case b.ScopeKind.Public: return SyntaxTree.AccessLevel.Public;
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

	extension(b.DeclarationSectionNode section)
	{
		/// <summary>The section's closing "end" (ClosingKeyword), before which a member goes that the section holds none of.</summary>
		public b.SyntaxNode EndMarker
		{
			get { return section.ClosingKeyword; }
		}
	}

	extension(b.TokenNode node)
	{
		/// <summary>A directive node's kind (its DirectiveToken's Kind: region, ifdef, ...); None for any other token.</summary>
		public b.ElementKind Kind
		{
			get { return node.Token is b.DirectiveToken directive ? directive.Kind : b.ElementKind.None; }
		}
	}

	extension(a.CodeCompletionProvider provider)
	{
		/// <summary>The resolver's context at a node of the document (the provider's GetContext).</summary>
		public a.SymbolContext CreateContext(b.CodeDocument document, b.SyntaxNode node, bool ignoreInvalid, bool skipToParent)
		{
			return provider.GetContext(document, node, ignoreInvalid, skipToParent);
		}

		/// <summary>What the name at a node of the document stands for: a member, a type or a parameter (the provider's GetSymbolAt).</summary>
		public CoreModel.Symbol ResolveMember(b.CodeDocument document, b.SyntaxNode node)
		{
			return provider.GetSymbolAt(document, node);
		}

		/// <summary>The F1 help keyword of the name at a node: a type's full name, a member's as its declaring type's full name and its own; else the node's text.</summary>
		public string GetHelpKeyword(b.CodeDocument document, b.SyntaxNode node)
		{
			CoreModel.Symbol symbol = provider.GetSymbolAt(document, node);
			if (symbol is CoreModel.TypeReference type)
				return type.FullName;
			if (symbol is CoreModel.MemberDefinition member && member.DeclaringType != null)
				return member.DeclaringType.FullName + "." + member.Name;
			return node.Token.Text;
		}

		/// <summary>The type an expression evaluates to at the context (ResolveExpressionType), given the type it is expected to have, if any.</summary>
		public CoreModel.TypeReference ResolveType(a.SymbolContext context, b.ParseNode expression, CoreModel.TypeReference expectedType)
		{
			return provider.ResolveExpressionType(context, expression, expectedType);
		}

		/// <summary>The members a type still has to implement (GetAllMembers with its interfaces): the abstract ones no descendant overrides and its interfaces' unimplemented ones, filtered as GetAllMembers filters.</summary>
		public void CollectAbstractMembers(CoreModel.TypeReference type, CoreModel.MethodList members, a.LookupFlags filter, bool includeInterfaces, bool inheritedOnly)
		{
			provider.GetAllMembers(type, members, filter, includeInterfaces, inheritedOnly);
		}

		/// <summary>A type's name as written at the context, shortened by the uses in force there (FormatContextTypeName).</summary>
		public string TypeToString(a.SymbolContext context, CoreModel.TypeReference type)
		{
			return provider.FormatContextTypeName(context, type);
		}
	}

	extension(a.CodeCompletionProvider)
	{
		/// <summary>The documentation summary of a method (GetDocSummary: a source member's own text, else the XML documentation's).</summary>
		public static string GetDocumentation(CoreModel.MethodSymbol method)
		{
			return a.CodeCompletionProvider.GetDocSummary(method);
		}

		/// <summary>The documentation summary of a type (GetDocSummary).</summary>
		public static string GetDocumentation(CoreModel.TypeReference type)
		{
			return a.CodeCompletionProvider.GetDocSummary(type);
		}
	}
}
