namespace SyntaxTree
{
	/// <summary>
	/// Where a view is sent (BufferUtil's go-to commands fill it, the view's SelectRange shows it;
	/// the go-to code names it NavigationTarget): the caret's line and column (-1 while nothing was
	/// found), and, when HasSelection is set, the range to select around it (a whole method
	/// implementation, say). The view reads the same values as StartLine/StartPos, Extend and
	/// Extent.
	/// </summary>
	public class TextSelection
	{
		public int Line = -1;
		public int Column = -1;
		public bool HasSelection;
		public TextRange Selection;

		public int StartLine
		{
			get { return Line; }
		}

		public int StartPos
		{
			get { return Column; }
		}

		public bool Extend
		{
			get { return HasSelection; }
		}

		public TextRange Extent
		{
			get { return Selection; }
		}
	}
}
