namespace SyntaxTree
{
	/// <summary>
	/// A part of the editor that follows the parse of its document (the code window manager, the
	/// view filter, the smart-tag marker client, the task list providers, the single-file
	/// generator): CommandRouter hands it each new compile result (009's ParseTree.CompilationUnit, which
	/// the callers name CompilationResult, ParseResult and FileNode). Each part answers whether it
	/// changed anything. The parts name their handler in their own words (ProcessActiveView,
	/// RefreshMethodTipAfterParse, RefreshMarkers, RefreshRequested) and implement this member
	/// through it.
	/// </summary>
	public interface EditorBase
	{
		bool ProcessDocument(CompilationResult result);
	}

	/// <summary>
	/// Routes a document's compile result to the editor parts that follow it. The callers pass
	/// true for the task list providers and false for the views; every part gets the result at
	/// once, and a null result (a document closed) is handed on as well.
	/// </summary>
	public static class CommandRouter
	{
		public static bool Refresh(EditorBase editor, CompilationResult result, bool taskList)
		{
			if (editor == null)
				return false;
			return editor.ProcessDocument(result);
		}

		public static bool ju(EditorBase editor, CompilationResult result, bool taskList)
		{
			return Refresh(editor, result, taskList);
		}

		public static bool SetParentsForCodeModel(EditorBase editor, CompilationResult result, bool taskList)
		{
			return Refresh(editor, result, taskList);
		}
	}
}
