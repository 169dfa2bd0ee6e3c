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

		/// <summary>Null when the buffer is tokenized on its own (without a parser's settings).</summary>
		ParserManager ParserManager { get; }
	}
}
