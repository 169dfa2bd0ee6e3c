namespace SyntaxTree
{
	/// <summary>
	/// The editor-wide settings the language service installs when it is created and the editing
	/// code reads: VisibilityOptions holds the code-generation options (LanguageService sets a
	/// DesignerSettings, the options pages read and write it). Its other members (the format
	/// options, the default and misc-files project models) are 009's types and join this class when
	/// they compile.
	/// </summary>
	public static partial class SettingsHolder
	{
		public static PropertyAccessSettings VisibilityOptions;
	}
}
