namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// ProjectInfo's names for a registered generator's kind: a single-file generator writes
	/// design-time source for the file it runs on (GeneratesDesignTimeSource), an ambient code
	/// generator source the whole project sees (GeneratesSharedDesignTimeSource).
	/// </summary>
	public partial class FileUtils
	{
		public static bool IsSingleFileGenerator(string key)
		{
			return GeneratorHasDTDS(key);
		}

		public static bool IsAmbientCodeGenerator(string key)
		{
			return GeneratorHasSharedDTDS(key);
		}
	}
}
