namespace BuildNotifier {
	using Design;

	/// <summary>
	/// The names IDesignModel gives DocumentHolder's members (the editing code reads them so):
	/// Title is the file name, LineCount the line count, GetLineText a line's text; Insert,
	/// InsertText, ReplaceText and Replace replace a range's text (findText), DeleteText deletes it (Add),
	/// IndentTo pads (PadToColumn), IsReady is IsInCodeWindow, BufferObject the text buffer (Buffer),
	/// TextBuffer the file name, and Item, ali, ParsedDocument and Editor the code document
	/// (ProjectDocuments). A document holder tokenizes with no
	/// parser's settings (ParserManager null).
	/// </summary>
	public partial class DocumentHolder {
		/// <summary>The file's code document in the project that lists it (or the no-project model).</summary>
		private ItemKind projectDocuments;

		public string Title {
			get { return FileName; }
		}

		public int LineCount {
			get { return lineCount; }
		}

		public string GetLineText( int lineNumber ) {
			return GetNameAt( lineNumber );
		}

		public ParserManager ParserManager {
			get { return null; }
		}

		public TextRange Insert( string text, TextRange range ) {
			return findText( text, range );
		}

		public TextRange Insert( string text, TextPosition position ) {
			return findText( text, position );
		}

		public void InsertText( string text, TextRange range ) {
			findText( text, range );
		}

		public void ReplaceText( string text, TextRange range ) {
			findText( text, range );
		}

		public void ReplaceText( string text, TextPosition position ) {
			findText( text, position );
		}

		public void Replace( string text, TextRange range ) {
			findText( text, range );
		}

		public void DeleteText( TextRange range ) {
			Add( range );
		}

		public void IndentTo( TextPosition position, int column ) {
			PadToColumn( position, column );
		}

		public object BufferObject {
			get { return Buffer; }
		}

		public string TextBuffer {
			get { return Title; }
		}

		public ItemKind Item {
			get { return ProjectDocuments; }
		}

		public ItemKind ali {
			get { return ProjectDocuments; }
		}

		public ItemKind ParsedDocument {
			get { return ProjectDocuments; }
		}

		public ItemKind Editor {
			get { return ProjectDocuments; }
		}

		public bool IsReady {
			get { return IsInCodeWindow; }
		}
	}
}
