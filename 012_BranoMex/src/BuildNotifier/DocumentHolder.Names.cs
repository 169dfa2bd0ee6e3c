namespace BuildNotifier {
	using Microsoft.VisualStudio.TextManager.Interop;

	/// <summary>
	/// The callers' names for the document holder's text-lines lookups: the text lines of a file
	/// open in the editor (GetActiveTextLines: GetRunningTextLines, null when it is not open), and
	/// of a file open or not (GetTextLinesFor: GetTextLinesHack, which loads a closed one).
	/// </summary>
	public partial class DocumentHolder {
		public static IVsTextLines GetActiveTextLines( string canonicalFilename ) {
			return GetRunningTextLines( canonicalFilename );
		}

		public static IVsTextLines GetTextLinesFor( string canonicalFilename ) {
			return GetTextLinesHack( canonicalFilename );
		}
	}
}
