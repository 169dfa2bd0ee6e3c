// The buffer's names for the statements "select block" takes whole (BufferUtil.GetBlockRange): a
// guarded statement (GuardedStatementNode: Guard) is 009's try statement, b.KeywordTry, whose guard
// is its first except or finally section (b.KeywordTryExcept, b.KeywordTryFinally: Body, what
// follows the section's keyword); a clause (ClauseNode: Body) is the const section NodeKind.Clause
// names, b.Clause, whose body is what follows its keyword.
global using GuardedStatementNode = b.KeywordTry;
global using ClauseNode = b.Clause;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>A try statement's except or finally section.</summary>
	public sealed class GuardSection
	{
		public readonly b.SyntaxNode Node;

		public GuardSection(b.SyntaxNode node)
		{
			Node = node;
		}

		/// <summary>The first node after the section's keyword other than the try's closing "end"; null when the section is empty.</summary>
		public b.SyntaxNode Body
		{
			get { return BufferStatements.AfterKeyword(Node); }
		}
	}

	public static class BufferStatements
	{
		extension(b.KeywordTry statement)
		{
			/// <summary>The first except or finally section; null when the try has none.</summary>
			public GuardSection Guard
			{
				get
				{
					foreach (b.SyntaxNode child in statement.Children)
						if (child is b.KeywordTryExcept || child is b.KeywordTryFinally)
							return new GuardSection(child);
					return null;
				}
			}
		}

		extension(b.Clause clause)
		{
			/// <summary>The section's first declaration (what follows its keyword); null when it holds none.</summary>
			public b.SyntaxNode Body
			{
				get { return AfterKeyword(clause); }
			}
		}

		internal static b.SyntaxNode AfterKeyword(b.SyntaxNode node)
		{
			for (int i = 1; i < node.ChildCount; i++)
			{
				b.SyntaxNode child = node.GetChild(i);
				if (child != null && child.IsCodeNode && !(child is b.KeywordNode && child.Token != null && child.Token.Kind == Tokens.TokenKind.End))
					return child;
			}
			return null;
		}
	}
}
