/*
 * Exposes a COM-creatable factory whose one operation wraps a file name and its Visual Studio
 * hierarchy node in a new ProjectInfo on every call.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	[
		Guid("65E70DE4-E621-497d-81b9-22ec9e37caab"),
		ClassInterface(ClassInterfaceType.None),
		ComVisible(true)
	]
	public class ProjectInfoFactory : IProjectInfoFactory
	{
		public ProjectInfoFactory()
		{
		}

		public IProjectInfo GetProject(string aFilename, IVsHierarchy aHierarchy)
		{
			return new ProjectInfo(aFilename, aHierarchy);
		}
	}
}
