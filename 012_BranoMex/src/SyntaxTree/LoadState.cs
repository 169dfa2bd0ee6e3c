namespace SyntaxTree
{
	/// <summary>
	/// The editor's indent style as the "TextEditor"/"Prirara" options page stores it
	/// (EditorOptions.IndentStyle); the values are the shell's vsIndentStyle numbers.
	/// </summary>
	public enum LoadState
	{
		None = 0,
		Default = 1,
		Smart = 2,
	}
}
