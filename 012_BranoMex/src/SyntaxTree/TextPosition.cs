namespace SyntaxTree
{
	/// <summary>
	/// A line and column in a text buffer, zero-based as the editor counts them. The files name
	/// the two numbers several ways: x and y are the fields (the caret position is read into them
	/// by reference); Line/Column (LinePos, lnCharIndex) and line/column are the same two numbers.
	/// Positions compare by line, then column.
	/// </summary>
	public partial struct TextPosition
	{
		public int x;
		public int y;

		public TextPosition(int line, int column)
		{
			x = line;
			y = column;
		}

		public int Line { get { return x; } set { x = value; } }
		public int Column { get { return y; } set { y = value; } }
		public int line { get { return x; } set { x = value; } }
		public int column { get { return y; } set { y = value; } }
		public int LinePos { get { return y; } set { y = value; } }
		public int lnCharIndex { get { return y; } set { y = value; } }

		public static bool operator ==(TextPosition left, TextPosition right)
		{
			return left.x == right.x && left.y == right.y;
		}

		public static bool operator !=(TextPosition left, TextPosition right)
		{
			return !(left == right);
		}

		public static bool operator <(TextPosition left, TextPosition right)
		{
			return left.x < right.x || (left.x == right.x && left.y < right.y);
		}

		public static bool operator >(TextPosition left, TextPosition right)
		{
			return right < left;
		}

		public static bool operator <=(TextPosition left, TextPosition right)
		{
			return !(right < left);
		}

		public static bool operator >=(TextPosition left, TextPosition right)
		{
			return !(left < right);
		}

		public override bool Equals(object obj)
		{
			return obj is TextPosition && this == (TextPosition)obj;
		}

		public override int GetHashCode()
		{
			return (x << 16) ^ y;
		}
	}
}
