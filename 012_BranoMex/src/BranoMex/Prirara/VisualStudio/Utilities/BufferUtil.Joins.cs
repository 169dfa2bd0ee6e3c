// The buffer editor's reading of the code model's (009) member code: the section a generated
// member goes into, from the visibility the completion entry carries.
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
}
