/*
 * Declares COM-visible contracts for a project's settings and its references, plus the enums they
 * use for storage location, post-build policy, output kind, web debug host and XML documentation
 * warnings. Each type carries a fixed Guid that COM clients bind to, so changing a Guid or an
 * enum's numeric values breaks clients already bound to them. The interfaces hold no logic, and
 * implementers supply every stored value.
 */
namespace BranoMex.Prirara.Project
{
  using System;


  using System.Xml;

  using global::Project.References;

  using BranoMex.Prirara.TokenWrapper;


  /// <summary>
  /// Every member is a read-write property, so an implementer must accept assignment to each one;
  /// the interface imposes no format on the SCC, build event, framework or key strings.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("41fbe832-0f59-447b-84df-859d53a9821f")]
  public interface IPriraraProjectOptions
  {
    string DefaultNamespace { get; set; }
    string DefaultClassName { get; set; }
    string Name { get; set; }
    ProjectType ProjectType { get; set; }
    string AssemblyName { get; set; }
    string ProjectID { get; set; }
    string OwnerKey { get; set; }
    bool AllowGlobals { get; set; }
    bool AllowLegacyWith { get; set; }
    bool NoRequireOutParam { get; set; }
    bool UnsafeCode { get; set; }
    bool AllowInlineVars { get; set; }
    string InternalAssemblyName { get; set; }
    string DefaultUses { get; set; }
    string ApplicationIcon { get; set; }
    string AssemblyFileVersion { get; set; }
    bool AllowLegacyCreate { get; set; }
    string SCCProjectName { get; set; }
    string SCCAuxPath { get; set; }
    string SCCLocalPath { get; set; }
    string SCCProvider { get; set; }
    string ServerPath { get; set; }
    string StartPage { get; set; }
    bool EnableDefaultClasses { get; set; }
    string ProjectTypeGuids { get; set; }
    string AssemblyKeyName { get; set; }
    string AssemblyKeyFile { get; set; }
    bool AssemblyDelaySign { get; set; }
    string PreBuildEvent { get; set; }
    string PostBuildEvent { get; set; }
    uint BaseAddress { get; set; }
    string StartupObject { get; set; }
    string TargetFramework { get; set; }
    RunPostBuild RunPostBuildEvent { get; set; }
    bool RegisterForComInterop { get; set; }
    bool GenerateXmlDocumentation { get; set; }
    /// <summary>The compatibility page's Delphi options: Delphi syntax (CompilerProject.CompatibilityMode) and Delphi division rules (CompilerProject.CheckOverflow).</summary>
    bool DelphiCompatibility { get; set; }
    bool DelphiDivide { get; set; }
  }

  /// <summary>
  /// Provides extended properties for project references specific to Prirara projects
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("1BDD8C1C-EA94-4b55-ADDD-B4D54E8D477A")]
  public interface IPriraraProjectReference
  {
    /// <summary>
    /// Kind can only be read, while AssemblyName and CopyLocal can be set; SkipLoad and Save each
    /// receive an XmlNode, and only Save also takes a base path.
    /// </summary>
    ReferenceKind Kind { get; }
    string AssemblyName { get; set; }
    bool CopyLocal { get; set; }
    void SkipLoad(XmlNode node);
    void Save(XmlNode node, string basePath);
  }

  /// <summary>
  /// No member is 0, so a default-initialized PriraraPersistStorageType matches neither name.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("09901920-5A7E-413c-AAD0-7E2AC8EC32B6")]
  public enum PriraraPersistStorageType
  {
    PST_PROJECT_FILE = 1,
    PST_USER_FILE = 2
  }

  /// <summary>
  /// The values 0 to 2 are explicit, so reordering the names leaves stored or COM-passed numbers
  /// unchanged; Always, at 0, is the default.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("26FAE67C-59D9-49fc-9CCF-60BB396BC225")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum RunPostBuild
  {
    Always = 0,
    OnBuildSuccess = 1,
    OnOutputUpdated = 2
  }

  /// <summary>
  /// WinExe is 0, so a ProjectType that was never set reads as WinExe rather than Exe or Library.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("78ff7d6b-6939-4ecd-8605-5397721cca1d")]
  public enum ProjectType
  {
    WinExe = 0,
    Exe = 1,
    Library = 2
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("66da9577-c2c7-492e-a8f6-c577f9272ef0")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum WebDebugTargets
  {
    IIS = 0,
    Cassini = 1
  }

  /// <summary>
  /// The numbers rise from 0 to 3, so an ordered comparison such as level &gt;=
  /// WarningOnProtectedMembers selects both the protected and the private levels.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("2d346f91-91fa-44db-8cc5-81509168583f")]
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum XmlDocWarningLevel
  {
    DontWarn = 0,
    WarningOnPublicMembers = 1,
    WarningOnProtectedMembers = 2,
    WarningOnPrivateMembers = 3
  }
}
