namespace Design
{
	using Microsoft.VisualStudio.TextManager.Interop;
	using SyntaxTree;

	/// <summary>
	/// One text buffer as the editing code works on it (BuildNotifier.DocumentHolder implements it;
	/// BufferUtil holds it as its Host, Editing.LineTokenizer as its writer): its name, its lines
	/// and their text, edits grouped into one undo unit (Load opens the group, Save closes it,
	/// Validate drops it), and the parser manager that tokenizes it. The members that hand out 009's
	/// parsed document join this interface when that document compiles.
	/// </summary>
	public partial interface IDesignModel
	{
		/// <summary>The buffer's file name (the key of LineTokenizer.Instances).</summary>
		string Title { get; }

		int LineCount { get; }

		/// <summary>The length of a line, without its line break.</summary>
		int GetIndex(int line);

		string GetLineText(int line);

		string GetNameOf(TextRange range);

		void Load();

		void Save();

		void Validate();

		IVsTextLines TextLines { get; }

		/// <summary>The text buffer object (the smart tags read it as the buffer's IVsTextLines).</summary>
		object BufferObject { get; }

		/// <summary>The key the buffer's line tokenizer is filed under (Title).</summary>
		string TextBuffer { get; }

		/// <summary>The whole text.</summary>
		string GetName();

		string GetNameAt(int line);

		/// <summary>Replaces the range's text (Insert, InsertText and ReplaceText are the same edit) and gives the range.</summary>
		TextRange Insert(string text, TextRange range);

		TextRange Insert(string text, TextPosition position);

		void InsertText(string text, TextRange range);

		void ReplaceText(string text, TextRange range);

		/// <summary>Inserts the text at the position.</summary>
		void ReplaceText(string text, TextPosition position);

		/// <summary>Deletes the range's text (Add is the same edit).</summary>
		void DeleteText(TextRange range);

		void Add(TextRange range);

		/// <summary>Pads the line with blanks from the position up to the column.</summary>
		void IndentTo(TextPosition position, int column);

		/// <summary>True while the editor keeps the buffer's parsed document in step (the file is open in a code window).</summary>
		bool IsReady { get; }

		/// <summary>Shows a status message.</summary>
		void Rename(string text);

		/// <summary>Shows a code element (a type or member of a reference) in its source or in the object browser.</summary>
		void Attach(object element);

		/// <summary>The value of a string constant of the project's resources.</summary>
		string Resolve(string constantName);

		/// <summary>Null when the buffer is tokenized on its own (without a parser's settings).</summary>
		ParserManager ParserManager { get; }
	}
}
