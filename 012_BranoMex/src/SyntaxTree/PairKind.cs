namespace SyntaxTree
{
	/// <summary>
	/// What the caret stands on when the editor highlights matching pairs (CodeWindowFilter's
	/// CollectPairSpans; the code window manager names it BraceMatchKind): nothing that pairs, a
	/// bracket, or a keyword of a block (begin/end and the like).
	/// </summary>
	public enum PairKind
	{
		None,
		Brace,
		Keyword
	}
}
