namespace SyntaxTree
{
	public static partial class SettingsHolder
	{
		/// <summary>
		/// The format options the code model writes code with (the language service sets an
		/// EditorOptions): 009's ParseTree.FormatOptions.Instance, which ParseTree.SyntaxNode reads.
		/// </summary>
		public static ParseTree.FormatOptions FormatOptions
		{
			get { return ParseTree.FormatOptions.Instance; }
			set { ParseTree.FormatOptions.Instance = value; }
		}
	}
}
