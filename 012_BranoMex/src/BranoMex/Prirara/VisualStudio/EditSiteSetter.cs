/*
 * A COM-visible object that keeps no state. Its only action hands the service provider it receives
 * to the static LanguageService.SetServiceProvider, so the site is stored there rather than on
 * this instance.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using BranoMex.Prirara.VisualStudio.Language;

namespace BranoMex.Prirara.VisualStudio
{
   [StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
   [ComVisible(true)]
   [Guid("3B27FCC7-FD79-4bb5-AA2A-9BDAC11FFAF7")]
   public class EditSiteSetter : IEditSiteSetter
   {
	  public EditSiteSetter()
	  {
	  }

	  public void SetEditSite([MarshalAs(UnmanagedType.Interface)]Microsoft.VisualStudio.OLE.Interop.IServiceProvider _Site)
	  {
		 BranoMex.Prirara.VisualStudio.Language.LanguageService.SetServiceProvider(_Site);
	  }
   }
}
