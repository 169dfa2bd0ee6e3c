using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Language
{
	/// <summary>
	/// Host contract: the project system starts the language with its service provider, asks for
	/// the options pages by GUID and for service window handles (LanguageService).
	/// </summary>
	[ComVisible(true)]
	public interface ILanguageService
	{
		void Init(Microsoft.VisualStudio.OLE.Interop.IServiceProvider loServiceProvider);
		void GetPropertyPage(Guid GuidPage, out int Handle);
		int GetServiceHandle(Guid id, out int loValue);
		void Unload(Guid id);
	}
}
