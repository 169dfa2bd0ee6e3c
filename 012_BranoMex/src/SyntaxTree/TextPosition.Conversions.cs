namespace SyntaxTree
{
	/// <summary>
	/// The code model's position of a node (ParseTree.SourcePosition: Line, Column, as its GetStartPoint and
	/// GetEndPoint give them and its Find takes them) is the same line and column as the editor's;
	/// the buffer code passes one where the other is declared.
	/// </summary>
	public partial struct TextPosition
	{
		public static implicit operator TextPosition(ParseTree.SourcePosition position)
		{
			return new TextPosition(position.Line, position.Column);
		}

		public static implicit operator ParseTree.SourcePosition(TextPosition position)
		{
			return new ParseTree.SourcePosition(position.x, position.y);
		}
	}
}
