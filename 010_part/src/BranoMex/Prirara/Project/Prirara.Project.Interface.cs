namespace BranoMex.Prirara.Project
{
  using System;
  using global::Project.References;

  /// <summary>
  /// A project as the build (Build/ProjectCompiler.cs) and the IDE see it; PriraraProject implements it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public interface IPriraraProject
  {
    bool IsMsBuildStyleProjectFile { get; }
    string ProjectFileName { get; }
    IPriraraProjectOptions Options { get; }
    int ReferenceCount { get; }
    int FileCount { get; }
    int ConfigurationCount { get; }
    System.Collections.Specialized.StringCollection MsBuildImports { get; }
    bool ForceToolsVersion35 { get; set; }
    void LoadFromFile(string fileName);
    void SaveToFile(string fileName);
    string SaveToXML();
    void SaveMsBuildFile(string fileName);
    void SaveClassicFile(string fileName);
    void Clear();
    IPriraraProjectReference Reference(int index);
    IPriraraProjectFile File(int index);
    IPriraraProjectConfiguration Configuration(int index);
    void AddImport(string import);
    IProjectReference AddReference();
    IAssemblyReference AddComReference();
    IPriraraProjectFile AddFile(string name);
    IPriraraProjectFile AddFile();
    IPriraraProjectConfiguration AddConfiguration();
    void SetActiveConfiguration(string name);
    IPriraraProjectConfiguration GetActiveConfiguration();
    string ProjectPath();
    string GetProjectTypeGuidsFromFile(string fileName);
    void SetProperty(string name, PriraraPersistStorageType storage, string configurationName, string value);
    string GetProperty(string name, PriraraPersistStorageType storage, string configurationName);
    void SetFlavorProperty(string guid, PriraraPersistStorageType storage, string config, string value);
    string GetFlavorProperty(string guid, PriraraPersistStorageType storage, string config);
  }

  /// <summary>
  /// One file of a project; PriraraProjectFile implements it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public interface IPriraraProjectFile
  {
    string Filename { get; set; }
    string Link { get; set; }
    bool ExcludeFromBuild { get; set; }
    BuildAction BuildAction { get; set; }
    string BuildActionText { get; set; }
    string CustomTool { get; set; }
    string CustomToolNamespace { get; set; }
    FileSubType Subtype { get; set; }
    FileCopyAction CopyAction { get; set; }
    string DesignableClassName { get; set; }
    bool DisableDesigner { get; set; }
    bool Loaded { get; set; }
    bool FullyQualifiedResourceName { get; set; }
    bool Visible { get; set; }
  }

  /// <summary>
  /// One build configuration of a project; PriraraProjectConfiguration implements it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public interface IPriraraProjectConfiguration
  {
    string Name { get; set; }
    string Platform { get; set; }
    string ConditionalDefines { get; set; }
    string OutputPath { get; set; }
    string FrameworkFolder { get; set; }
    string FutureHelperClassName { get; set; }
    bool GeneratePDB { get; set; }
    bool GenerateMDB { get; set; }
    bool Optimize { get; set; }
    bool EnableAssert { get; set; }
    bool TreatWarningsAsErrors { get; set; }
    bool CaptureConsoleOutput { get; set; }
    DebugStartMode StartMode { get; set; }
    string StartApplication { get; set; }
    string StartAppParams { get; set; }
    string WorkingDir { get; set; }
    bool RegisterComInterop { get; set; }
    DotNetMode CpuType { get; set; }
    DotNetVersion RuntimeVersion { get; set; }
    string DebugClass { get; set; }
    string DebugMethodName { get; set; }
    bool UseXmlDoc { get; set; }
    XmlDocWarningLevel XmlDocWarning { get; set; }
    bool EnableUnmanagedDebugging { get; set; }
    string SuppressWarnings { get; set; }
    WebDebugTargets WebDebugTarget { get; set; }
    bool WebLaunchBrowser { get; set; }
    bool XmlAllMembers { get; set; }
    bool RequireExplicitLocalInitialization { get; set; }
    bool CodeFlowAnalysis { get; set; }
    bool WarnOnCaseMismatch { get; set; }
    bool RunCodeAnalysis { get; set; }
    string RemoteDebugMachine { get; set; }
    bool RemoteDebugEnabled { get; set; }
    /// <summary>Whether the output carries line information (ModuleEmitter.EmitLineInfo).</summary>
    bool EmitLineInfo { get; set; }
  }
}
