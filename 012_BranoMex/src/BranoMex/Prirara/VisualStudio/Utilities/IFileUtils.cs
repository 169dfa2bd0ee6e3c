using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// Host contract: file services for the project system (FileUtils).
	/// </summary>
	[ComVisible(true)]
	public interface IFileUtils
	{
		void GetInteropAssembly(Guid type_GUID, short type_Version_Major, short type_Version_Minor, int type_LCID, string refKind, ProjectInfo pinfo, string refFile, string frameworkDirectory, out string type_name, out string defaultAssembly, out string assemblyName, out bool strongNamed);
	}
}
