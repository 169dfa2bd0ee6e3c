namespace BuildNotifier {
	using Design;

	/// <summary>
	/// The names IDesignModel gives DocumentHolder's members (the editing code reads them so):
	/// Title is the file name, LineCount the line count, GetLineText a line's text. A document
	/// holder tokenizes with no parser's settings (ParserManager null).
	/// </summary>
	public partial class DocumentHolder {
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
	}
}
