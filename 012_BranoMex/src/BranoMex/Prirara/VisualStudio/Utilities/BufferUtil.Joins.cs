// The buffer editor's readings of the code model (009): the section a generated member goes into,
// from the visibility the completion entry carries; the resolver's context at a node.
public static class BufferStepNames
{
	extension(Configuration.ParseOptions step)
	{
		/// <summary>The visibility section the member goes into (DefaultVisibility, as a section); None for a scope that is no access level.</summary>
		public SyntaxTree.AccessLevel Visibility
		{
			get
			{
				switch (step.DefaultVisibility)
				{
					case b.ScopeKind.Private: return SyntaxTree.AccessLevel.Private;
					case b.ScopeKind.Protected: return SyntaxTree.AccessLevel.Protected;
					case b.ScopeKind.Assembly: return SyntaxTree.AccessLevel.Assembly;
					case b.ScopeKind.AssemblyAndProtected: return SyntaxTree.AccessLevel.AssemblyAndProtected;
					case b.ScopeKind.AssemblyOrProtected: return SyntaxTree.AccessLevel.AssemblyOrProtected;
					case b.ScopeKind.Public: return SyntaxTree.AccessLevel.Public;
					default: return SyntaxTree.AccessLevel.None;
				}
			}
		}
	}

	extension(a.CodeCompletionProvider provider)
	{
		/// <summary>The resolver's context at a node of the document (the provider's GetContext).</summary>
		public a.SymbolContext CreateContext(b.CodeDocument document, b.SyntaxNode node, bool ignoreInvalid, bool skipToParent)
		{
			return provider.GetContext(document, node, ignoreInvalid, skipToParent);
		}
	}
}
