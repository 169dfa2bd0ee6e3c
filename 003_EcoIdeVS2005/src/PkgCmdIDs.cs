/*
 * Holds command IDs; cmdidShowContextAgent is 0x0100 + 4, that is, 0x0104.
 */
namespace Eco.Ide.VS2005
{
	internal static class PkgCmdIDs
	{
		public const uint cmdidAboutEco           = 0x0100;
		public const uint cmdidShowContextAgent = 0x0100 + 4; 
	}
}
