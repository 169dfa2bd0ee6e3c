namespace SyntaxTree
{
	public static partial class SettingsHolder
	{
		/// <summary>
		/// The project model of files that belong to no project (a document holder files such a
		/// file's code document in it; BufferUtil tells by it that a document has no project).
		/// </summary>
		public static MonoPathProvider Default;

		/// <summary>
		/// Whether the solution's miscellaneous-files project has a project model of its own
		/// (mMiscFilesProject), which closing it clears and drops.
		/// </summary>
		public static bool mMiscSolution;

		public static MonoPathProvider mMiscFilesProject;
	}
}
