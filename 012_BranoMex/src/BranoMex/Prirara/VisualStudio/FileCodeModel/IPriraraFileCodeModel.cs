using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.FileCodeModel
{
	/// <summary>
	/// Marks the language's automation file code model (Language.FileCodeModel) for the project
	/// system; callers reach its members through the class.
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraFileCodeModel
	{
	}

	/// <summary>
	/// Marks the language's automation method element (CodeMethodElement).
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraMethodCodeElement
	{
	}
}
