namespace BranoMex.Prirara.VisualStudio.Language {
	/// <summary>The field CodeWindowManager.cs reads and writes: the code document of the active view (its parse tree and navigation bar state).</summary>
	public partial class CodeWindowManager {
		private ItemKind ActiveData;
	}
}
