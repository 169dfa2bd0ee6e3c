using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// Host contract: the project system asks for the project information of a project file
	/// (ProjectInfoFactory).
	/// </summary>
	[ComVisible(true)]
	public interface IProjectInfoFactory
	{
		IProjectInfo GetProject(string aFilename, IVsHierarchy aHierarchy);
	}

	/// <summary>
	/// What the project system holds of a project (ProjectInfo); callers cast it back to
	/// ProjectInfo.
	/// </summary>
	[ComVisible(true)]
	public interface IProjectInfo
	{
	}

	/// <summary>
	/// Host contract: the project and item wizards fill templates through it (ProjectGenerator).
	/// </summary>
	[ComVisible(true)]
	public interface IProjectGenerator
	{
		bool ProcessTemplateFile(string source, string dest, string targetNamespace, string includeNamespace, string className, bool overwrite);
		void GenerateProject(string source, string dest, string serverPath, out string[] filesForTraditionalRefs);
		bool GenerateFile(string source, string dest, string targetNamespace, string includeNamespace, bool overwrite, VSLangProj.References refs, string projectName, string assemblyName, out string[] postGenerationActions, out string importUnit, out string buildFlavor, out string buildAction);
		bool CheckOldProjectName(string path, out string folderName);
		bool CheckNewProjectName(ref string path, out string folderName);
	}
}
