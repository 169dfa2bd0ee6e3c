using System.CodeDom.Compiler;
using System.Resources;

namespace BranoMex.Prirara.Compiler.Properties
{
	public partial class Resources
	{
		public partial class CompilerMessageKeys
		{
			/// <summary>
			/// Empty constructor so the message-key holder can be instantiated directly.
			/// </summary>
			public CompilerMessageKeys() { }
		}
	}
}
