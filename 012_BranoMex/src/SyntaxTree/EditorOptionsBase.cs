namespace SyntaxTree
{
	using BranoMex.Prirara.VisualStudio.Language;

	/// <summary>
	/// The base of the editor's options (Language.EditorOptions, which reads each setting from the
	/// "TextEditor" / "Prirara" options page): it is the format options the code model writes code
	/// with (009's ParseTree.FormatOptions; the language service installs it as SettingsHolder.FormatOptions), so the
	/// code model indents as the editor is set (tabs when InsertTabs, else IndentSize blanks a
	/// level). The editing code reads the indent through the class as EditorOptions.IndentSize (a
	/// handler's column past the indent) and EditorOptions.LineBreakLength (a body's first
	/// statement column).
	/// </summary>
	public class EditorOptionsBase : ParseTree.FormatOptions
	{
		public override bool UseTabs
		{
			get { return EditorOptions.InsertTabs; }
		}

		public override int IndentSize
		{
			get { return EditorOptions.IndentSize; }
		}

		public static int LineBreakLength
		{
			get { return EditorOptions.IndentSize; }
		}
	}
}
