using BranoMex.Prirara.CodeModel;

namespace SyntaxTree
{
	/// <summary>
	/// Code-generation options the editor reads through SettingsHolder.VisibilityOptions: how new
	/// properties are accessed and which visibility sections a new type gets. DesignerSettings keeps
	/// them in the registry.
	/// </summary>
	public abstract class PropertyAccessSettings
	{
		public abstract bool EliminateReadWrite { get; set; }
		public abstract PropertyAccess ReadAccess { get; set; }
		public abstract PropertyAccess WriteAccess { get; set; }
		public abstract bool ShowPrivate { get; set; }
		public abstract bool ShowProtected { get; set; }
		public abstract bool ShowAssembly { get; set; }
		public abstract bool ShowAssemblyOrProtected { get; set; }
		public abstract bool ShowAssemblyAndProtected { get; set; }
		public abstract bool ShowPublic { get; set; }
	}
}
