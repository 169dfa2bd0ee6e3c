namespace SyntaxTree
{
	public static partial class SettingsHolder
	{
		/// <summary>
		/// The format options the code model writes code with (the language service sets an
		/// EditorOptions): 009's b.FormatOptions.Instance, which b.SyntaxNode reads.
		/// </summary>
		public static b.FormatOptions ᆪ
		{
			get { return b.FormatOptions.Instance; }
			set { b.FormatOptions.Instance = value; }
		}
	}
}
