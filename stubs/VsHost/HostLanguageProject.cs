// Part of the Visual Studio host stand-in (stubs/VsHost): the language's project system, which is
// not in this code. It opens a project file (010's PriraraProject) for the language's project
// information (012's ProjectInfoFactory/ProjectInfo), keeps a node for the project and each source
// file, and hands its property pages the project's settings and those of its active configuration,
// writing a changed value back to the project file. Its hierarchy answers with the project's name
// and the two settings ProjectInfo reads (framework folder, conditional defines); it creates a
// file's custom tool by class id and offers the tool the language's code provider. See StandIn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BranoMex.Prirara.Project;
using BranoMex.Prirara.VisualStudio.Utilities;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostLanguageProject : IPriraraProjectNode, IPriraraProjectNodeProperties, IPriraraProjectConfigProperties, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
        public readonly PriraraProject File = new PriraraProject();
        public readonly string FileName;
        public readonly IVsHierarchy Hierarchy;
        /// <summary>The project in the automation model (Solution Explorer's view of it).</summary>
        public readonly HostProject Automation;
        public readonly ProjectInfo Info;
        /// <summary>The source files' information (ProjectInfo.AddFile) and nodes, by path.</summary>
        public readonly Dictionary<string, IPriraraFileInfo> Files = new Dictionary<string, IPriraraFileInfo>();
        public readonly Dictionary<string, HostLanguageFile> Nodes = new Dictionary<string, HostLanguageFile>();
        /// <summary>What the project information asked of the node (ReInitRefs, RescanRefs, ...).</summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Writes a project file beside the sources (if none there lists them all) and opens it as the project
        /// system does: the project information for the file, Open, each file, then the end of
        /// loading, which reads the settings and parses the files.
        /// </summary>
        public HostLanguageProject(HostDte dte, string fileName, params string[] sources)
        {
            FileName = Path.GetFullPath(fileName);
            Automation = new HostProject(dte, Path.GetFileNameWithoutExtension(FileName), FileName);
            dte.Solution.Projects.Add(Automation);
            dte.Services[typeof(SVsSolutionBuildManager).GUID] = dte.Services[typeof(IVsSolutionBuildManager).GUID] = StandIn.Of<IVsSolutionBuildManager>(this);
            if (System.IO.File.Exists(FileName))
                File.LoadFromFile(FileName);
            // Written when missing, or when it lacks a source given (an earlier run's, on other files).
            if (sources.Any(s => !Enumerable.Range(0, File.FileCount).Any(i => string.Equals(File.File(i).Filename, Path.GetFileName(s), StringComparison.OrdinalIgnoreCase))))
            {
                File.Clear();
                File.Options.Name = File.Options.AssemblyName = File.Options.DefaultNamespace = Path.GetFileNameWithoutExtension(FileName);
                File.AddConfiguration().Name = "Debug";
                foreach (string source in sources)
                    File.AddFile().Filename = Path.GetFileName(source);
                File.SaveMsBuildFile(FileName);
            }
            // Loaded (again) as the project system opens it (the load adds to what is held).
            File.Clear();
            File.LoadFromFile(FileName);
            Hierarchy = StandIn.Of<IVsHierarchy>(this);
            Info = (ProjectInfo)new ProjectInfoFactory().GetProject(FileName, Hierarchy);
            Info.Open(this, File);
            for (int i = 0; i < File.FileCount; i++)
            {
                string path = Path.Combine(Path.GetDirectoryName(FileName), File.File(i).Filename);
                Automation.Items.AddFromFile(path);
                Files[path] = Info.AddFile(path, true);
                Nodes[path] = new HostLanguageFile(this, path);
                Files[path].SetNodeInterface(Nodes[path]);
            }
            Info.Loading = false;
            Info.LoadFileModels();
        }

        public void Save() { File.SaveMsBuildFile(FileName); }

        // The solution build manager (IVsSolutionBuildManager): the project's active configuration.
        public int FindActiveProjectCfg(IntPtr pvReserved1, IntPtr pvReserved2, IVsHierarchy pIVsHierarchy_RequestedProject, IVsProjectCfg[] ppIVsProjectCfg_Active)
        {
            ppIVsProjectCfg_Active[0] = StandIn.Of<IVsProjectCfg>(this);
            return 0;
        }

        public int get_DisplayName(out string pbstrDisplayName)
        {
            pbstrDisplayName = C.Name + "|" + (C.Platform ?? "AnyCPU");
            return 0;
        }

        // The hierarchy (IVsHierarchy): the root's canonical name, and the framework folder and
        // conditional defines ProjectInfo asks for under the designer's property ids.
        public int GetCanonicalName(uint itemid, out string pbstrName) { pbstrName = FileName; return 0; }
        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            pvar = propid == -3003 ? (object)FrameworkFolder : propid == -3002 ? DefineConstants : null;
            return pvar == null ? unchecked((int)0x80004005) : 0;
        }

        // The project node (IPriraraProjectNode).
        public IVsSingleFileGenerator GetGenerator(Guid aCLSID) { return aCLSID == HostResXGenerator.Clsid ? new HostResXGenerator() : null; }

        /// <summary>What the project offers a custom tool's site: the code provider of the project's language.</summary>
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service = guidService == typeof(Microsoft.VisualStudio.Designer.Interfaces.IVSMDCodeDomProvider).GUID ? Files.Values.First().GetCodeDomProvider() : null;
            ppvObject = service == null ? IntPtr.Zero : System.Runtime.InteropServices.Marshal.GetIUnknownForObject(service);
            return service == null ? unchecked((int)0x80004002) : 0;
        }
        public void ReInitRefs() { Calls.Add("ReInitRefs"); }
        public void RescanRefs(bool aForce) { Calls.Add("RescanRefs"); }
        public EnvDTE.Project GetDTEProject() { return Automation.Proxy; }
        public void OpenFiles(string[] aFiles) { Calls.Add("OpenFiles " + string.Join(", ", aFiles)); }
        public void DoAfterFileSave(uint aItemId) { }

        // The project's settings (IPriraraProjectNodeProperties), each written back to the file.
        IPriraraProjectOptions O { get { return File.Options; } }
        public string FullName { get { return FileName; } }
        public string AssemblyName { get { return O.AssemblyName; } set { O.AssemblyName = value; Save(); } }
        public string InternalAssemblyName { get { return O.InternalAssemblyName; } set { O.InternalAssemblyName = value; Save(); } }
        public string DefaultNamespace { get { return O.DefaultNamespace; } set { O.DefaultNamespace = value; Save(); } }
        public string DefaultUses { get { return O.DefaultUses; } set { O.DefaultUses = value; Save(); } }
        public string StartupObject { get { return O.StartupObject; } set { O.StartupObject = value; Save(); } }
        public string ApplicationIcon { get { return O.ApplicationIcon; } set { O.ApplicationIcon = value; Save(); } }
        public int OutputType { get { return (int)O.ProjectType; } set { O.ProjectType = (ProjectType)value; Save(); } }
        public bool AllowGlobals { get { return O.AllowGlobals; } set { O.AllowGlobals = value; Save(); } }
        public bool AllowLegacyCreate { get { return O.AllowLegacyCreate; } set { O.AllowLegacyCreate = value; Save(); } }
        public bool AllowLegacyWith { get { return O.AllowLegacyWith; } set { O.AllowLegacyWith = value; Save(); } }
        public bool DelphiCompatibility { get { return O.DelphiCompatibility; } set { O.DelphiCompatibility = value; Save(); } }
        public bool DelphiDivide { get { return O.DelphiDivide; } set { O.DelphiDivide = value; Save(); } }
        public bool NoRequireOutParam { get { return O.NoRequireOutParam; } set { O.NoRequireOutParam = value; Save(); } }
        public bool UnsafeCode { get { return O.UnsafeCode; } set { O.UnsafeCode = value; Save(); } }

        // The active configuration's settings (IPriraraProjectConfigProperties), each written back.
        IPriraraProjectConfiguration C { get { return File.GetActiveConfiguration() ?? File.Configuration(0); } }
        public string ProjectFullName { get { return FileName; } }
        public string OutputPath { get { return C.OutputPath; } set { C.OutputPath = value; Save(); } }
        public string FrameworkFolder { get { return C.FrameworkFolder; } set { C.FrameworkFolder = value; Save(); } }
        public string DefineConstants { get { return C.ConditionalDefines; } set { C.ConditionalDefines = value; Save(); } }
        public string SuppressWarnings { get { return C.SuppressWarnings; } set { C.SuppressWarnings = value; Save(); } }
        public string FutureHelperClassName { get { return C.FutureHelperClassName; } set { C.FutureHelperClassName = value; Save(); } }
        public int CpuType { get { return (int)C.CpuType; } set { C.CpuType = (DotNetMode)value; Save(); } }
        public int XmlDocWarning { get { return (int)C.XmlDocWarning; } set { C.XmlDocWarning = (XmlDocWarningLevel)value; Save(); } }
        public bool Optimize { get { return C.Optimize; } set { C.Optimize = value; Save(); } }
        public bool EnableAssert { get { return C.EnableAssert; } set { C.EnableAssert = value; Save(); } }
        public bool CodeFlowAnalysis { get { return C.CodeFlowAnalysis; } set { C.CodeFlowAnalysis = value; Save(); } }
        public bool GeneratePDB { get { return C.GeneratePDB; } set { C.GeneratePDB = value; Save(); } }
        public bool GenerateMDB { get { return C.GenerateMDB; } set { C.GenerateMDB = value; Save(); } }
        public bool RegisterForComInterop { get { return C.RegisterComInterop; } set { C.RegisterComInterop = value; Save(); } }
        public bool RequireExplicitLocalInitialization { get { return C.RequireExplicitLocalInitialization; } set { C.RequireExplicitLocalInitialization = value; Save(); } }
        public bool RunCodeAnalysis { get { return C.RunCodeAnalysis; } set { C.RunCodeAnalysis = value; Save(); } }
        public bool TreatWarningsAsErrors { get { return C.TreatWarningsAsErrors; } set { C.TreatWarningsAsErrors = value; Save(); } }
        public bool WarnOnCaseMismatch { get { return C.WarnOnCaseMismatch; } set { C.WarnOnCaseMismatch = value; Save(); } }
        public bool UseXmlDoc { get { return C.UseXmlDoc; } set { C.UseXmlDoc = value; Save(); } }
        public bool XmlAllMembers { get { return C.XmlAllMembers; } set { C.XmlAllMembers = value; Save(); } }
        public bool CaptureConsoleOutput { get { return C.CaptureConsoleOutput; } set { C.CaptureConsoleOutput = value; Save(); } }
        public int StartAction { get { return (int)C.StartMode; } set { C.StartMode = (DebugStartMode)value; Save(); } }
        public string StartProgram { get { return C.StartApplication; } set { C.StartApplication = value; Save(); } }
        public string StartArguments { get { return C.StartAppParams; } set { C.StartAppParams = value; Save(); } }
        public string StartWorkingDirectory { get { return C.WorkingDir; } set { C.WorkingDir = value; Save(); } }
        public string DebugClass { get { return C.DebugClass; } set { C.DebugClass = value; Save(); } }
        public string DebugMethodName { get { return C.DebugMethodName; } set { C.DebugMethodName = value; Save(); } }
        public bool EnableUnmanagedDebugging { get { return C.EnableUnmanagedDebugging; } set { C.EnableUnmanagedDebugging = value; Save(); } }
        public bool RemoteDebugEnabled { get { return C.RemoteDebugEnabled; } set { C.RemoteDebugEnabled = value; Save(); } }
        public string RemoteDebugMachine { get { return C.RemoteDebugMachine; } set { C.RemoteDebugMachine = value; Save(); } }
    }

    /// <summary>
    /// A source file's node (IPriraraFileNode): its hierarchy is the project's; running its
    /// generator is the project system's "Run Custom Tool", recorded in Runs.
    /// </summary>
    public class HostLanguageFile : IPriraraFileNode
    {
        readonly HostLanguageProject project;
        public readonly string Path;
        public int Runs;

        public HostLanguageFile(HostLanguageProject project, string path)
        {
            this.project = project;
            Path = path;
        }

        public IVsHierarchy FileHierarchy { get { return project.Hierarchy; } }
        public FileSubType DesignerSubType { get; set; }
        public string DesignableClassName { get; set; }
        public void RunGenerator() { Runs++; }
        public void Refresh() { }
    }
}

namespace VsHost
{
    public partial class HostProject
    {
        public string get_FileName() { return FullName; }
    }
}
