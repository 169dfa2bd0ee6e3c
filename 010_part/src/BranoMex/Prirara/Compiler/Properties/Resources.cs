/*
 * Lazily creates one ResourceManager for the compiler's embedded resources in this assembly and
 * caches it in a static field, so every later read of the property returns that same instance.
 */
using System.CodeDom.Compiler;
using System.Resources;

namespace BranoMex.Prirara.Compiler.Properties
{
	public partial class Resources
	{
		private static ResourceManager resourceMan;
		internal static System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// The cached ResourceManager of the compiler's messages (Properties/Resources.resx).
		/// </summary>
		public static ResourceManager ResourceManagerInstance
		{
			get
			{
				// The manager is built only on the first read; its base name must match the
				// embedded resource's name, or string lookups through it fail later, not here.
				if (resourceMan == null)
					resourceMan = new ResourceManager("BranoMex.Prirara.Compiler.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		public partial class CompilerMessageKeys
		{
			public CompilerMessageKeys() { }
		}
	}
}
