namespace Editing
{
	using SyntaxTree;

	/// <summary>
	/// The text view a BufferUtil edits in (BuildNotifier.TextViewNavigator over an IVsTextView;
	/// BufferUtil's callers name it EditorView): the caret and the selection, bringing the caret
	/// into view, recording the place left before a jump, and showing a navigation target. The
	/// editing code's names (Caret, Selection, View, ScrollToCaret, Refresh, PushNavigation,
	/// NavigateTo) stand beside the view's own (Position, Range, CodeView, CenterOnCaret,
	/// Navigate, SelectRange). Going to a parse node joins this interface when 009's nodes compile.
	/// </summary>
	public partial interface ITextNavigator
	{
		TextPosition Position { get; set; }

		TextRange Range { get; set; }

		object CodeView { get; }

		void CenterOnCaret();

		void Navigate();

		void Navigate(TextPosition point);

		void SelectRange(TextSelection range);

		TextPosition Caret { get; set; }

		TextRange Selection { get; set; }

		object View { get; }

		void ScrollToCaret();

		void Refresh();

		void PushNavigation();

		void NavigateTo(TextSelection target);
	}
}
