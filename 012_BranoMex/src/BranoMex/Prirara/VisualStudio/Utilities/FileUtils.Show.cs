namespace BranoMex.Prirara.VisualStudio.Utilities
{
	// Written here: the name ContainedLanguage.GetBufferForItem opens a project file by before it
	// builds a buffer over it (FileUtils.cs's ShowThisFileFromProject).
	public partial class FileUtils
	{
		public static void ݕ(string fileName)
		{
			ShowThisFileFromProject(fileName);
		}
	}
}
