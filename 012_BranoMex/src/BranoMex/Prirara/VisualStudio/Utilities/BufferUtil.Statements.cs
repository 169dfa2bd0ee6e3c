// The buffer's names for the statements "select block" takes whole (BufferUtil.GetBlockRange): a
// guarded statement (GuardedStatementNode: Guard) is 009's try statement, ParseTree.KeywordTry, whose guard
// is its first except or finally section (ParseTree.KeywordTryExcept, ParseTree.KeywordTryFinally: Body, what
// follows the section's keyword); a clause (ClauseNode: Body) is the const section NodeKind.Clause
// names, ParseTree.Clause, whose body is what follows its keyword.
global using GuardedStatementNode = ParseTree.KeywordTry;
global using ClauseNode = ParseTree.Clause;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>A try statement's except or finally section.</summary>
	public sealed class GuardSection
	{
		public readonly ParseTree.SyntaxNode Node;

		public GuardSection(ParseTree.SyntaxNode node)
		{
			Node = node;
		}

		/// <summary>The first node after the section's keyword other than the try's closing "end"; null when the section is empty.</summary>
		public ParseTree.SyntaxNode Body
		{
			get { return BufferStatements.AfterKeyword(Node); }
		}
	}

	public static class BufferStatements
	{
		extension(ParseTree.KeywordTry statement)
		{
			/// <summary>The first except or finally section; null when the try has none.</summary>
			public GuardSection Guard
			{
				get
				{
					foreach (ParseTree.SyntaxNode child in statement.Children)
						if (child is ParseTree.KeywordTryExcept || child is ParseTree.KeywordTryFinally)
							return new GuardSection(child);
					return null;
				}
			}
		}

		extension(ParseTree.Clause clause)
		{
			/// <summary>The section's first declaration (what follows its keyword); null when it holds none.</summary>
			public ParseTree.SyntaxNode Body
			{
				get { return AfterKeyword(clause); }
			}
		}

		internal static ParseTree.SyntaxNode AfterKeyword(ParseTree.SyntaxNode node)
		{
			for (int i = 1; i < node.ChildCount; i++)
			{
				ParseTree.SyntaxNode child = node.GetChild(i);
				if (child != null && child.IsCodeNode && !(child is ParseTree.KeywordNode && child.Token != null && child.Token.Kind == Tokens.TokenKind.End))
					return child;
			}
			return null;
		}
	}
}
