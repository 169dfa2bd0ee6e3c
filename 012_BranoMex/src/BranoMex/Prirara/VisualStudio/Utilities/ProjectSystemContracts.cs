using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	// Contracts of the language's project system, which is a host that is not rebuilt: it
	// implements these and hands them to ProjectInfo, SingleFileGenerator and the property pages.
	// The members are the ones those callers use.

	/// <summary>
	/// The project node (ProjectInfo.Open).
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraProjectNode
	{
		IVsSingleFileGenerator GetGenerator(Guid aCLSID);
		void ReInitRefs();
		void RescanRefs(bool aForce);
		EnvDTE.Project GetDTEProject();
		void OpenFiles(string[] aFiles);
		void DoAfterFileSave(uint aItemId);
	}

	/// <summary>
	/// A file node (SingleFileGenerator.SetNodeInterface). Refresh brings the node up to date with
	/// the edited buffer (the code window manager calls it when the buffer has changes).
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraFileNode
	{
		IVsHierarchy FileHierarchy { get; }
		BranoMex.Prirara.Project.FileSubType DesignerSubType { get; set; }
		string DesignableClassName { get; set; }
		void RunGenerator();
		void Refresh();
	}

	/// <summary>
	/// The project automation object; DocumentHolder asks it for the project information when it
	/// navigates into a referenced project.
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraAutomationProject
	{
		IProjectInfo GetProjectInfo();
	}

	/// <summary>
	/// Project-wide settings the project options pages edit (ProjectOptionsPage.SetObject).
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraProjectNodeProperties
	{
		string FullName { get; }
		string AssemblyName { get; set; }
		string InternalAssemblyName { get; set; }
		string DefaultNamespace { get; set; }
		string DefaultUses { get; set; }
		string StartupObject { get; set; }
		string ApplicationIcon { get; set; }
		int OutputType { get; set; }
		bool AllowGlobals { get; set; }
		bool AllowLegacyCreate { get; set; }
		bool AllowLegacyWith { get; set; }
		bool DelphiCompatibility { get; set; }
		bool DelphiDivide { get; set; }
		bool NoRequireOutParam { get; set; }
		bool UnsafeCode { get; set; }
	}

	/// <summary>
	/// Settings of one build configuration the configuration pages edit
	/// (ProjectConfigPropertyPage.SetObject).
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraProjectConfigProperties
	{
		string ProjectFullName { get; }
		string OutputPath { get; set; }
		string FrameworkFolder { get; set; }
		string DefineConstants { get; set; }
		string SuppressWarnings { get; set; }
		string FutureHelperClassName { get; set; }
		int CpuType { get; set; }
		int XmlDocWarning { get; set; }
		bool Optimize { get; set; }
		bool EnableAssert { get; set; }
		bool CodeFlowAnalysis { get; set; }
		bool GeneratePDB { get; set; }
		bool GenerateMDB { get; set; }
		bool RegisterForComInterop { get; set; }
		bool RequireExplicitLocalInitialization { get; set; }
		bool RunCodeAnalysis { get; set; }
		bool TreatWarningsAsErrors { get; set; }
		bool WarnOnCaseMismatch { get; set; }
		bool UseXmlDoc { get; set; }
		bool XmlAllMembers { get; set; }
		bool CaptureConsoleOutput { get; set; }
		int StartAction { get; set; }
		string StartProgram { get; set; }
		string StartArguments { get; set; }
		string StartWorkingDirectory { get; set; }
		string DebugClass { get; set; }
		string DebugMethodName { get; set; }
		bool EnableUnmanagedDebugging { get; set; }
		bool RemoteDebugEnabled { get; set; }
		string RemoteDebugMachine { get; set; }
	}

	/// <summary>
	/// What the project system holds of one source file (ProjectInfo.AddFile/GetFileInfo hand
	/// out a SingleFileGenerator); the members are those SingleFileGenerator lists under it.
	/// </summary>
	[ComVisible(true)]
	public interface IPriraraFileInfo
	{
		void SetNodeInterface(IPriraraFileNode node);
		void RunCustomTool2(string strProgID, string bstrInputFileContents, Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider, object projectItemObj, uint itemId, out string outputFileName);
		void Rename(string strFileName);
		bool ModelOK();
		void LoadBuildActions(string cp_str_includefile);
		EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.ProjectItem pi);
		EnvDTE.Document GetDocument(string filename);
		object GetCodeDomProvider(IPriraraFileInfo info);
		object GetCodeDomProvider();
		int GetBuildActionCount();
		string GetBuildAction(int index);
		void AddBuildAction(string strNewItem, out int itemIndex);
	}
}
