using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio
{
	/// <summary>
	/// Host contract: the project system hands its edit site to the language (EditSiteSetter).
	/// </summary>
	[ComVisible(true)]
	public interface IEditSiteSetter
	{
		void SetEditSite([MarshalAs(UnmanagedType.Interface)] Microsoft.VisualStudio.OLE.Interop.IServiceProvider _Site);
	}
}
