/*
 * Exposes one internal constant readable anywhere within this assembly.
 */
namespace TwineCompile.Ref.Common
{
	/// <summary>
	/// VersionInfo contains information about version of current DLL.
	/// </summary>
	internal class VersionInfo
	{
		public const string version = "140";     // !don't remove
	}
}
