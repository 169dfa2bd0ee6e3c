using System.Collections.ObjectModel;
using BranoMex.Prirara.TokenWrapper;

namespace SyntaxTree
{
	/// <summary>
	/// The part of one token that lies on one line of a buffer, as Editing.LineTokenizer files it
	/// (a token over several lines has one part on each line): its text and colour type, the columns
	/// it covers on the line (Start to End, both included) and the token itself. State is what the
	/// colorizer reports at the end of a line whose last part this is: the part's colour type.
	/// </summary>
	public class ParseContext
	{
		private readonly string text;
		private readonly TokenType type;
		private readonly int start;
		private readonly int end;
		private readonly TokenItem token;
		internal LineState Owner;

		public ParseContext(string text, TokenType type, int start, int end, TokenItem token)
		{
			this.text = text;
			this.type = type;
			this.start = start;
			this.end = end;
			this.token = token;
		}

		public string Text { get { return text; } }
		public TokenType Type { get { return type; } }
		public int Start { get { return start; } }
		public int End { get { return end; } }
		public TokenItem Token { get { return token; } }
		public TokenType State { get { return type; } }

		/// <summary>
		/// The part before this one: the previous part on the same line, else the last part of the
		/// nearest line above that has any; null at the start of the buffer or for a part not filed
		/// in a line.
		/// </summary>
		public ParseContext Prev()
		{
			if (Owner == null)
				return null;
			int index = Owner.IndexOf(this);
			if (index > 0)
				return Owner[index - 1];
			LineList lines = Owner.Lines;
			if (lines == null)
				return null;
			for (int line = lines.IndexOf(Owner) - 1; line >= 0; line--)
				if (lines[line].HasTokens)
					return lines[line].Last;
			return null;
		}
	}

	/// <summary>
	/// The token parts of one line, in column order. Multiline and IsComment mark a line that a
	/// token over several lines (a comment, for IsComment) crosses. Attributes gives the colour type
	/// of each column the parts cover; its last entry is the line's end state.
	/// </summary>
	public class LineState : Collection<ParseContext>
	{
		internal LineList Lines;

		public bool Multiline { get; set; }
		public bool IsComment { get; set; }
		public bool HasTokens { get { return Count > 0; } }
		public ParseContext First { get { return Count > 0 ? this[0] : null; } }
		public ParseContext Last { get { return Count > 0 ? this[Count - 1] : null; } }

		/// <summary>The line's last part (Last), as the indentation scan steps back to the line above.</summary>
		public ParseContext LastToken { get { return Last; } }

		public ParseContext GetToken(int index)
		{
			return this[index];
		}

		/// <summary>
		/// One entry per column up to the last column a part covers; columns no part covers stay 0.
		/// </summary>
		public uint[] Attributes
		{
			get
			{
				int length = 0;
				foreach (ParseContext item in this)
					if (item.End + 1 > length)
						length = item.End + 1;
				uint[] result = new uint[length];
				foreach (ParseContext item in this)
					for (int column = item.Start < 0 ? 0 : item.Start; column <= item.End; column++)
						result[column] = (uint)item.Type;
				return result;
			}
		}

		/// <summary>The view filter's name for Attributes (it tests a column's colour type).</summary>
		public uint[] Tokens
		{
			get { return Attributes; }
		}

		protected override void InsertItem(int index, ParseContext item)
		{
			base.InsertItem(index, item);
			item.Owner = this;
		}

		protected override void SetItem(int index, ParseContext item)
		{
			base.SetItem(index, item);
			item.Owner = this;
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Multiline = false;
			IsComment = false;
		}
	}

	/// <summary>
	/// The lines of a buffer with their token parts, indexed by line number.
	/// </summary>
	public class LineList : Collection<LineState>
	{
		/// <summary>The parts of the line at the index (this[line]).</summary>
		public LineState GetLine(int line)
		{
			return this[line];
		}

		/// <summary>The index-th part on line, or null when the line or the part is not there.</summary>
		public ParseContext GetToken(int line, int index)
		{
			if (line < 0 || line >= Count || index < 0 || index >= this[line].Count)
				return null;
			return this[line][index];
		}

		/// <summary>The part of line that covers column, or null when none does.</summary>
		public ParseContext TokenAt(int line, int column)
		{
			if (line < 0 || line >= Count)
				return null;
			foreach (ParseContext item in this[line])
				if (item.Start <= column && column <= item.End)
					return item;
			return null;
		}

		protected override void InsertItem(int index, LineState item)
		{
			base.InsertItem(index, item);
			item.Lines = this;
		}

		protected override void SetItem(int index, LineState item)
		{
			base.SetItem(index, item);
			item.Lines = this;
		}
	}
}
