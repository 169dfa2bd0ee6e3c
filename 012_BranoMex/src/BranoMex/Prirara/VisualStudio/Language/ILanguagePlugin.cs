namespace BranoMex.Prirara.VisualStudio.Language
{
	/// <summary>
	/// An extension of the language: LanguageService.LoadPlugIn creates every class of a listed
	/// assembly that implements an interface of this name, and hands it the language service.
	/// </summary>
	public interface ILanguagePlugin
	{
		void Initialize(LanguageService service);
	}
}
