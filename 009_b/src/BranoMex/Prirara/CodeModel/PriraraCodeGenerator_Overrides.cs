/*
 * The constructor creates an empty keyword list, and the three overridden properties return the
 * compiler name, file extension and null token defined in the other part.
 */
namespace BranoMex.Prirara.CodeModel 
{
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Collections;

	public partial class PriraraCodeGenerator
	{
		public PriraraCodeGenerator()
		{
			keywords = new ArrayList();
		}
		protected override string CompilerName { get => NameCompiler; }
		protected override string FileExtension { get => NameFileExtension; }
		protected override string NullToken { get => NameTokenNull; }
	}
}
