namespace TwineCompile.Ref.Common
{
	/// <summary>
	/// The values are numbered out of display order, 0 through 5, and other code compares against
	/// these integers, so none may be renumbered.
	/// </summary>
	public class ProgressKind
	{
		public const int progChecking = 5;  // Doing dependency check compile.
		public const int progDone = 3;      // Done.
		public const int progCompiling = 1;	// Doing compile.
		public const int progLinking = 2;	// Doing link.
		public const int progLoading = 0;	// Loading project.
		public const int progNone = 4;	    // Nothing
	}
}
