/*
 * Holds one build configuration of a project in two MsBuildPropertyStore maps: properties for
 * shared build settings, and userProperties for per-user launch and debugging settings. Load reads
 * either the classic attribute layout or child elements. LoadMsBuild fills one store and moves
 * user-level keys out of the project store. SaveClassic and AppendPropertyGroup write the values
 * back out. Typed properties keep their values as strings in these stores and parse them with
 * XmlValueParser, passing the matching static default as the fallback. The constructor registers
 * the name mappings and default values that AppendPropertyGroup later compares against.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using Project.References;

namespace BranoMex.Prirara.Project {

  [ComVisible(true)]
  [Guid("9e930900-f0f8-4f70-8a1c-5cee851672a4")]
  public class PriraraProjectConfiguration : IPriraraProjectConfiguration {
    #region Constants
    /// <summary>
    /// Each key is used both as an element or attribute name in the saved XML and as a key into the
    /// property stores.
    /// </summary>
    public const string NameKey = "Name";
    public const string DefineConstantsKey = "DefineConstants";
    public const string OutputPathKey = "OutputPath";
    public const string FrameworkKey = "Framework";
    public const string GeneratePdbKey = "GeneratePDB";
    public const string GenerateMdbKey = "GenerateMDB";
    public const string EnableAssertsKey = "EnableAsserts";
    public const string TreatWarningsAsErrorsKey = "TreatWarningsAsErrors";
    public const string StartAppKey = "StartApp";
    public const string StartAppParamsKey = "StartAppParams";
    public const string StartModeKey = "StartMode";
    public const string WorkingDirKey = "WorkingDir";
    public const string CaptureConsoleOutputKey = "CaptureConsoleOutput";
    public const string RegisterForComInteropKey = "RegisterForComInterop";
    public const string CpuTypeKey = "CpuType";
    public const string RuntimeVersionKey = "RuntimeVersion";
    public const string DebugClassKey = "DebugClass";
    public const string AssertMethodNameKey = "AssertMethodName";
    public const string XmlDocKey = "XmlDoc";
    public const string XmlDocWarningLevelKey = "XmlDocWarningLevel";
    public const string EnableUnmanagedDebuggingKey = "EnableUnmanagedDebugging";
    public const string WebDebugTargetKey = "WebDebugTarget";
    public const string WebLaunchBrowserKey = "WebLaunchBrowser";
    public const string XmlDocAllMembersKey = "XmlDocAllMembers";
    public const string CodeFlowAnalysisKey = "CodeFlowAnalysis";
    public const string SuppressWarningsKey = "SuppressWarnings";
    public const string WarnOnCaseMismatchKey = "WarnOnCaseMismatch";
    public const string RunCodeAnalysisKey = "RunCodeAnalysis";
    public const string RequireExplicitLocalInitializationKey = "RequireExplicitLocalInitialization";
    public const string FutureHelperClassNameKey = "FutureHelperClassName";
    public const string RemoteDebugMachineKey = "RemoteDebugMachine";
    public const string RemoteDebugEnabledKey = "RemoteDebugEnabled";
    public const string OptimizeKey = "Optimize";
    public const string EmitLineInfoKey = "EmitLineInfo";

    /// <summary>
    /// The classic loader writes under the older private names, and the constructor maps four of
    /// them onto public keys. UseXmlDoc and XmlDocWarning are not mapped: they stay as store keys
    /// of their own and are saved as XmlDoc and XmlDocWarningLevel.
    /// </summary>
    private const string ConditionalsKey = "Conditionals";
    private const string FrameworkFolderKey = "FrameworkFolder";
    private const string RegisterComInteropKey = "RegisterComInterop";
    private const string DebugMethodNameKey = "DebugMethodName";
    private const string UseXmlDocKey = "UseXmlDoc";
    private const string XmlDocWarningKey = "XmlDocWarning";
    #endregion

    #region Private fields
    /// <summary>
    /// Null means no platform, which makes AppendPropertyGroup write a condition that tests only
    /// the configuration name.
    /// </summary>
    private string platform;
    private string name = "";
    /// <summary>
    /// Shared build settings; the constructor gives this store its name mappings and default
    /// values.
    /// </summary>
    private MsBuildPropertyStore properties = new MsBuildPropertyStore();
    /// <summary>
    /// Per-user settings such as start mode and debugging options; the constructor registers
    /// nothing here, so the typed getters depend on the default they pass to XmlValueParser.
    /// </summary>
    private MsBuildPropertyStore userProperties = new MsBuildPropertyStore();
    /// <summary>
    /// Keys that LoadMsBuild moves from the project store into userProperties when both kinds of
    /// setting arrive in one node.
    /// </summary>
    private string[] userPropertyNames = new string[] { StartModeKey, StartAppKey, StartAppParamsKey, WorkingDirKey, EnableUnmanagedDebuggingKey, WebDebugTargetKey, WebLaunchBrowserKey, CaptureConsoleOutputKey, RemoteDebugMachineKey, RemoteDebugEnabledKey };
    #endregion

    #region Constructor
    public PriraraProjectConfiguration() {
      // The classic loader writes Conditionals and FrameworkFolder, while ConditionalDefines and
      // FrameworkFolder read DefineConstants and Framework, so these mappings are what connect the
      // old names to the new ones.
      properties.AddNameMapping(ConditionalsKey, DefineConstantsKey);
      properties.AddNameMapping(DebugMethodNameKey, AssertMethodNameKey);
      properties.AddNameMapping(RegisterComInteropKey, RegisterForComInteropKey);
      properties.AddNameMapping(FrameworkFolderKey, FrameworkKey);
      // Defaults are stored as the ToString text of the static fields at the moment of
      // construction; AppendPropertyGroup uses them to decide which values to omit.
      properties.SetDefaultValue(CpuTypeKey, CpuTypeDefault.ToString());
      properties.SetDefaultValue(RuntimeVersionKey, RuntimeVersionDefault.ToString());
      properties.SetDefaultValue(GenerateMdbKey, GenerateMDBDefault.ToString());
      properties.SetDefaultValue(GeneratePdbKey, GeneratePDBDefault.ToString());
      properties.SetDefaultValue(EnableAssertsKey, EnableAssertDefault.ToString());
      properties.SetDefaultValue(TreatWarningsAsErrorsKey, TreatWarningsAsErrorsDefault.ToString());
      properties.SetDefaultValue(CaptureConsoleOutputKey, CaptureConsoleOutputDefault.ToString());
      properties.SetDefaultValue(StartModeKey, StartModeDefault.ToString());
      properties.SetDefaultValue(RegisterForComInteropKey, RegisterComInteropDefault.ToString());
      properties.SetDefaultValue(UseXmlDocKey, UseXmlDocDefault.ToString());
      properties.SetDefaultValue(XmlDocWarningKey, XmlDocWarningDefault.ToString());
      properties.SetDefaultValue(EnableUnmanagedDebuggingKey, EnableUnmanagedDebuggingDefault.ToString());
      properties.SetDefaultValue(WebDebugTargetKey, WebDebugTargetDefault.ToString());
      properties.SetDefaultValue(WebLaunchBrowserKey, WebLaunchBrowserDefault.ToString());
      properties.SetDefaultValue(XmlDocAllMembersKey, XmlAllMembersDefault.ToString());
      properties.SetDefaultValue(CodeFlowAnalysisKey, CodeFlowAnalysisDefault.ToString());
      properties.SetDefaultValue(WarnOnCaseMismatchKey, WarnOnCaseMismatchDefault.ToString());
      properties.SetDefaultValue(RunCodeAnalysisKey, RunCodeAnalysisDefault.ToString());
      properties.SetDefaultValue(RequireExplicitLocalInitializationKey, RequireExplicitLocalInitializationDefault.ToString());
      properties.SetDefaultValue(FutureHelperClassNameKey, FutureHelperClassNameDefault.ToString());
      // RemoteDebugEnabled has no static default field, so the literal false is used here and in
      // its getter.
      properties.SetDefaultValue(RemoteDebugEnabledKey, false.ToString());
      properties.SetDefaultValue(OptimizeKey, OptimizeDefault.ToString());
    }
    #endregion

    #region Loading
    /// <summary>
    /// Empty input stores the default start mode text rather than an empty string, and a failing
    /// assignment also falls back to that default text.
    /// </summary>
    private void SetStartMode(string value) {
      if (value == "") {
        userProperties[StartModeKey] = StartModeDefault.ToString();
        return;
      }
      try {
        userProperties[StartModeKey] = value;
      }
      catch {
        userProperties[StartModeKey] = StartModeDefault.ToString();
      }
    }

    /// <summary>
    /// The cast requires node to be an XmlElement. In classic format, settings come from
    /// attributes: strings are copied as they are, booleans go through ParseBool, and launch
    /// settings go into userProperties. Otherwise ReadChildren reads the children of node into the
    /// project store, and only Name is taken from an attribute.
    /// </summary>
    public void Load(XmlNode node, bool classicFormat) {
      XmlElement element = (XmlElement)node;
      if (classicFormat) {
        name = element.GetAttribute(NameKey);
        properties[ConditionalsKey] = element.GetAttribute(ConditionalsKey);
        properties[OutputPathKey] = element.GetAttribute(OutputPathKey);
        properties[FrameworkFolderKey] = element.GetAttribute(FrameworkFolderKey);
        // The parsed bool is stored as its ToString text, so GeneratePDB ends up as True or False
        // whatever spelling the attribute used.
        properties[GeneratePdbKey] = XmlValueParser.ParseBool(element.GetAttribute(GeneratePdbKey), GeneratePDBDefault).ToString();
        properties[EnableAssertsKey] = XmlValueParser.ParseBool(element.GetAttribute(EnableAssertsKey), EnableAssertDefault).ToString();
        properties[TreatWarningsAsErrorsKey] = XmlValueParser.ParseBool(element.GetAttribute(TreatWarningsAsErrorsKey), TreatWarningsAsErrorsDefault).ToString();
        userProperties[CaptureConsoleOutputKey] = XmlValueParser.ParseBool(element.GetAttribute(CaptureConsoleOutputKey), CaptureConsoleOutputDefault).ToString();
        userProperties[StartAppKey] = element.GetAttribute(StartAppKey);
        userProperties[StartAppParamsKey] = element.GetAttribute(StartAppParamsKey);
        // Start mode goes through SetStartMode, so a missing attribute (an empty string) stores
        // the default mode text.
        SetStartMode(element.GetAttribute(StartModeKey));
        return;
      }
      properties.ReadChildren(node);
      name = element.GetAttribute(NameKey);
    }

    /// <summary>
    /// With userSettings, the whole node goes into userProperties and nothing is moved. Otherwise
    /// the node is read into the project store, and every key listed in userPropertyNames is moved
    /// across; for example, a StartApp child ends up only in userProperties.
    /// </summary>
    public void LoadMsBuild(XmlNode node, bool userSettings) {
      if (userSettings) {
        userProperties.ReadChildren(node);
        return;
      }
      properties.ReadChildren(node);
      // Keys returns a string array, so removing entries inside this loop does not disturb the
      // iteration.
      foreach (string key in properties.Keys) {
        if (Array.IndexOf<string>(userPropertyNames, key) != -1) {
          userProperties[key] = properties[key];
          properties.Remove(key);
        }
      }
    }
    #endregion

    #region Saving
    /// <summary>
    /// Shorthand that skips empty values.
    /// </summary>
    private void AddElement(XmlNode node, string elementName, string value) {
      AddElement(node, elementName, value, false);
    }

    /// <summary>
    /// Writes a child element only when value is non-empty or writeEmpty is set; the element is
    /// created through node.OwnerDocument, so node must belong to a document.
    /// </summary>
    private void AddElement(XmlNode node, string elementName, string value, bool writeEmpty) {
      if (value != "" || writeEmpty) {
        XmlNode child = node.OwnerDocument.CreateElement(elementName);
        child.InnerText = value;
        node.AppendChild(child);
      }
    }

    /// <summary>
    /// The cast assumes node is an XmlElement; Name becomes an attribute and each setting becomes a
    /// child element.
    /// </summary>
    public void SaveClassic(XmlNode node) {
      (node as XmlElement).SetAttribute(NameKey, name);
      SaveClassicProperties(node);
    }

    /// <summary>
    /// Writes elements under their classic names from the current keys; for example, Conditionals
    /// comes from DefineConstants and XmlDoc comes from UseXmlDoc. AddElement skips empty values.
    /// </summary>
    private void SaveClassicProperties(XmlNode node) {
      AddElement(node, ConditionalsKey, properties[DefineConstantsKey]);
      AddElement(node, OutputPathKey, properties[OutputPathKey]);
      AddElement(node, FrameworkKey, properties[FrameworkKey]);
      AddElement(node, GeneratePdbKey, properties[GeneratePdbKey]);
      AddElement(node, GenerateMdbKey, properties[GenerateMdbKey]);
      AddElement(node, EnableAssertsKey, properties[EnableAssertsKey]);
      AddElement(node, TreatWarningsAsErrorsKey, properties[TreatWarningsAsErrorsKey]);
      AddElement(node, CaptureConsoleOutputKey, userProperties[CaptureConsoleOutputKey]);
      // StartMode, StartApp, StartAppParams and WorkingDir come from userProperties, not the
      // project store.
      AddElement(node, StartModeKey, userProperties[StartModeKey]);
      AddElement(node, StartAppKey, userProperties[StartAppKey]);
      AddElement(node, StartAppParamsKey, userProperties[StartAppParamsKey]);
      AddElement(node, WorkingDirKey, userProperties[WorkingDirKey]);
      AddElement(node, RegisterForComInteropKey, properties[RegisterForComInteropKey]);
      AddElement(node, CpuTypeKey, properties[CpuTypeKey]);
      AddElement(node, RuntimeVersionKey, properties[RuntimeVersionKey]);
      AddElement(node, DebugClassKey, properties[DebugClassKey]);
      AddElement(node, AssertMethodNameKey, properties[AssertMethodNameKey]);
      AddElement(node, XmlDocKey, properties[UseXmlDocKey]);
      AddElement(node, XmlDocWarningLevelKey, properties[XmlDocWarningKey]);
      // XmlDocAllMembers is written only when it is on, and CodeFlowAnalysis only when it is off,
      // which is when each differs from its initial default of false and true respectively.
      if (XmlAllMembers) {
        AddElement(node, XmlDocAllMembersKey, properties[XmlDocAllMembersKey]);
      }
      if (!CodeFlowAnalysis) {
        AddElement(node, CodeFlowAnalysisKey, properties[CodeFlowAnalysisKey]);
      }
      // SuppressWarnings has no registered default, so it appears only when non-empty.
      AddElement(node, SuppressWarningsKey, properties[SuppressWarningsKey]);
      AddElement(node, EnableUnmanagedDebuggingKey, userProperties[EnableUnmanagedDebuggingKey]);
      // Both web settings are written only when their parsed value differs from the current static
      // default.
      if (WebDebugTarget != WebDebugTargetDefault) {
        AddElement(node, WebDebugTargetKey, userProperties[WebDebugTargetKey]);
      }
      if (WebLaunchBrowser != WebLaunchBrowserDefault) {
        AddElement(node, WebLaunchBrowserKey, userProperties[WebLaunchBrowserKey]);
      }
    }

    /// <summary>
    /// Builds one MSBuild PropertyGroup for this configuration from either store and appends it to
    /// node; an empty user store produces no group at all.
    /// </summary>
    public void AppendPropertyGroup(XmlNode node, bool userSettings) {
      if (userSettings && userProperties.Count == 0) {
        return;
      }
      XmlElement group = node.OwnerDocument.CreateElement("PropertyGroup");
      // With Name Debug and Platform AnyCPU, the condition reads '$(Configuration)|$(Platform)' ==
      // 'Debug|AnyCPU' padded with spaces; without a platform, only '$(Configuration)' is tested.
      if (platform != null) {
        group.SetAttribute("Condition", string.Format(" '$(Configuration)|$(Platform)' == '{0}|{1}' ", name, platform));
      }
      else {
        group.SetAttribute("Condition", string.Format(" '$(Configuration)' == '{0}' ", name));
      }
      MsBuildPropertyStore store;
      if (userSettings) {
        store = userProperties;
      }
      else {
        store = properties;
      }
      // A value is written only if it differs from that store's registered default once trimmed
      // and passed through StringUtils.Normalize.
      string[] keys = store.Keys;
      for (int i = 0; i < keys.Length; i++) {
        string value = store[keys[i]];
        string defaultValue = store.GetDefaultValue(keys[i]);
        // An empty OutputPath is written as .\ instead of being dropped, unless its default
        // compares equal; a null OutputPath fails both branches and is skipped.
        if (keys[i] == OutputPathKey && value == "" && StringUtils.Normalize(value.Trim()) != defaultValue) {
          AddElement(group, keys[i], ".\\");
        }
        else if (value != null && value.Trim() != "" && StringUtils.Normalize(value.Trim()) != defaultValue) {
          AddElement(group, keys[i], value);
        }
      }
      node.AppendChild(group);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Assigning the same name does nothing; the stored name feeds SaveClassic and the
    /// PropertyGroup condition.
    /// </summary>
    public string Name {
      get { return name; }
      set {
        if (name == value) {
          return;
        }
        name = value;
      }
    }

    public string Platform {
      get { return platform; }
      set {
        if (platform != value) {
          platform = value;
        }
      }
    }

    /// <summary>
    /// Backed by DefineConstants; classic files supply it as Conditionals through the constructor
    /// mapping.
    /// </summary>
    public string ConditionalDefines {
      get { return properties[DefineConstantsKey]; }
      set { properties[DefineConstantsKey] = value; }
    }

    public string OutputPath {
      get { return properties[OutputPathKey]; }
      set { properties[OutputPathKey] = value; }
    }

    /// <summary>
    /// Uses the Framework key; classic loading writes FrameworkFolder, which the constructor maps
    /// onto it.
    /// </summary>
    public string FrameworkFolder {
      get { return properties[FrameworkKey]; }
      set { properties[FrameworkKey] = value; }
    }

    public string FutureHelperClassName {
      get { return properties[FutureHelperClassNameKey]; }
      set { properties[FutureHelperClassNameKey] = value; }
    }

    /// <summary>
    /// Boolean properties store bool.ToString text and parse it back with ParseBool, giving the
    /// matching static default as the fallback argument.
    /// </summary>
    public bool GeneratePDB {
      get { return XmlValueParser.ParseBool(properties[GeneratePdbKey], GeneratePDBDefault); }
      set { properties[GeneratePdbKey] = value.ToString(); }
    }

    public bool GenerateMDB {
      get { return XmlValueParser.ParseBool(properties[GenerateMdbKey], GenerateMDBDefault); }
      set { properties[GenerateMdbKey] = value.ToString(); }
    }

    /// <summary>
    /// EmitLineInfo has no registered default; its getter passes false as the fallback.
    /// </summary>
    public bool EmitLineInfo {
      get { return XmlValueParser.ParseBool(properties[EmitLineInfoKey], false); }
      set { properties[EmitLineInfoKey] = value.ToString(); }
    }

    public bool Optimize {
      get { return XmlValueParser.ParseBool(properties[OptimizeKey], OptimizeDefault); }
      set { properties[OptimizeKey] = value.ToString(); }
    }

    public bool EnableAssert {
      get { return XmlValueParser.ParseBool(properties[EnableAssertsKey], EnableAssertDefault); }
      set { properties[EnableAssertsKey] = value.ToString(); }
    }

    public bool TreatWarningsAsErrors {
      get { return XmlValueParser.ParseBool(properties[TreatWarningsAsErrorsKey], TreatWarningsAsErrorsDefault); }
      set { properties[TreatWarningsAsErrorsKey] = value.ToString(); }
    }

    /// <summary>
    /// Kept in userProperties, like the other launch and debugging settings that read from that
    /// store.
    /// </summary>
    public bool CaptureConsoleOutput {
      get { return XmlValueParser.ParseBool(userProperties[CaptureConsoleOutputKey], CaptureConsoleOutputDefault); }
      set { userProperties[CaptureConsoleOutputKey] = value.ToString(); }
    }

    /// <summary>
    /// Stored as the enum name, such as Project, and parsed back with ParseEnum against
    /// DebugStartMode.
    /// </summary>
    public DebugStartMode StartMode {
      get { return (DebugStartMode)XmlValueParser.ParseEnum(typeof(DebugStartMode), userProperties[StartModeKey], StartModeDefault); }
      set { userProperties[StartModeKey] = value.ToString(); }
    }

    public string StartApplication {
      get { return userProperties[StartAppKey]; }
      set { userProperties[StartAppKey] = value; }
    }

    public string StartAppParams {
      get { return userProperties[StartAppParamsKey]; }
      set { userProperties[StartAppParamsKey] = value; }
    }

    public string WorkingDir {
      get { return userProperties[WorkingDirKey]; }
      set { userProperties[WorkingDirKey] = value; }
    }

    public bool RegisterComInterop {
      get { return XmlValueParser.ParseBool(properties[RegisterForComInteropKey], RegisterComInteropDefault); }
      set { properties[RegisterForComInteropKey] = value.ToString(); }
    }

    public DotNetMode CpuType {
      get { return (DotNetMode)XmlValueParser.ParseEnum(typeof(DotNetMode), properties[CpuTypeKey], CpuTypeDefault); }
      set { properties[CpuTypeKey] = value.ToString(); }
    }

    /// <summary>
    /// The strings dotnet2_5 and dotnet2_0 are matched case-insensitively first and map to v25 and
    /// v20; anything else goes to ParseEnum. The setter stores the enum name, such as v25.
    /// </summary>
    public DotNetVersion RuntimeVersion {
      get {
        if (string.Compare(properties[RuntimeVersionKey], "dotnet2_5", true) == 0) {
          return DotNetVersion.v25;
        }
        if (string.Compare(properties[RuntimeVersionKey], "dotnet2_0", true) == 0) {
          return DotNetVersion.v20;
        }
        return (DotNetVersion)XmlValueParser.ParseEnum(typeof(DotNetVersion), properties[RuntimeVersionKey], RuntimeVersionDefault);
      }
      set { properties[RuntimeVersionKey] = value.ToString(); }
    }

    public string DebugClass {
      get { return properties[DebugClassKey]; }
      set { properties[DebugClassKey] = value; }
    }

    /// <summary>
    /// Reads AssertMethodName; the private DebugMethodName key is mapped onto it in the
    /// constructor.
    /// </summary>
    public string DebugMethodName {
      get { return properties[AssertMethodNameKey]; }
      set { properties[AssertMethodNameKey] = value; }
    }

    /// <summary>
    /// Stored under the private UseXmlDoc key and saved in classic format as XmlDoc.
    /// </summary>
    public bool UseXmlDoc {
      get { return XmlValueParser.ParseBool(properties[UseXmlDocKey], UseXmlDocDefault); }
      set { properties[UseXmlDocKey] = value.ToString(); }
    }

    /// <summary>
    /// Stored under the private XmlDocWarning key and saved in classic format as
    /// XmlDocWarningLevel.
    /// </summary>
    public XmlDocWarningLevel XmlDocWarning {
      get { return (XmlDocWarningLevel)XmlValueParser.ParseEnum(typeof(XmlDocWarningLevel), properties[XmlDocWarningKey], XmlDocWarningDefault); }
      set { properties[XmlDocWarningKey] = value.ToString(); }
    }

    public bool EnableUnmanagedDebugging {
      get { return XmlValueParser.ParseBool(userProperties[EnableUnmanagedDebuggingKey], EnableUnmanagedDebuggingDefault); }
      set { userProperties[EnableUnmanagedDebuggingKey] = value.ToString(); }
    }

    public string SuppressWarnings {
      get { return properties[SuppressWarningsKey]; }
      set { properties[SuppressWarningsKey] = value; }
    }

    public WebDebugTargets WebDebugTarget {
      get { return (WebDebugTargets)XmlValueParser.ParseEnum(typeof(WebDebugTargets), userProperties[WebDebugTargetKey], WebDebugTargetDefault); }
      set { userProperties[WebDebugTargetKey] = value.ToString(); }
    }

    public bool WebLaunchBrowser {
      get { return XmlValueParser.ParseBool(userProperties[WebLaunchBrowserKey], WebLaunchBrowserDefault); }
      set { userProperties[WebLaunchBrowserKey] = value.ToString(); }
    }

    public bool XmlAllMembers {
      get { return XmlValueParser.ParseBool(properties[XmlDocAllMembersKey], XmlAllMembersDefault); }
      set { properties[XmlDocAllMembersKey] = value.ToString(); }
    }

    public bool RequireExplicitLocalInitialization {
      get { return XmlValueParser.ParseBool(properties[RequireExplicitLocalInitializationKey], RequireExplicitLocalInitializationDefault); }
      set { properties[RequireExplicitLocalInitializationKey] = value.ToString(); }
    }

    public bool CodeFlowAnalysis {
      get { return XmlValueParser.ParseBool(properties[CodeFlowAnalysisKey], CodeFlowAnalysisDefault); }
      set { properties[CodeFlowAnalysisKey] = value.ToString(); }
    }

    public bool WarnOnCaseMismatch {
      get { return XmlValueParser.ParseBool(properties[WarnOnCaseMismatchKey], WarnOnCaseMismatchDefault); }
      set { properties[WarnOnCaseMismatchKey] = value.ToString(); }
    }

    public bool RunCodeAnalysis {
      get { return XmlValueParser.ParseBool(properties[RunCodeAnalysisKey], RunCodeAnalysisDefault); }
      set { properties[RunCodeAnalysisKey] = value.ToString(); }
    }

    public string RemoteDebugMachine {
      get { return userProperties[RemoteDebugMachineKey]; }
      set { userProperties[RemoteDebugMachineKey] = value; }
    }

    public bool RemoteDebugEnabled {
      get { return XmlValueParser.ParseBool(userProperties[RemoteDebugEnabledKey], false); }
      set { userProperties[RemoteDebugEnabledKey] = value.ToString(); }
    }
    #endregion

    #region Generic property access
    /// <summary>
    /// Writes the raw string into the store chosen by userSettings without parsing; the typed
    /// getters parse it when read.
    /// </summary>
    public void SetProperty(string propertyName, string value, bool userSettings) {
      if (userSettings) {
        userProperties[propertyName] = value;
        return;
      }
      properties[propertyName] = value;
    }

    /// <summary>
    /// Looks only in the chosen store, with no fallback to the other one, and returns null when
    /// HasValue is false; for example, GetProperty("StartApp", false) gives null after LoadMsBuild
    /// has moved that key.
    /// </summary>
    public string GetProperty(string propertyName, bool userSettings) {
      if (userSettings && userProperties.HasValue(propertyName)) {
        return userProperties[propertyName];
      }
      if (!userSettings && properties.HasValue(propertyName)) {
        return properties[propertyName];
      }
      return null;
    }
    #endregion

    #region Defaults
    /// <summary>
    /// These statics are copied into the project store's defaults at construction and are read
    /// again by the typed getters and classic save checks, so changing one later affects parsing
    /// and new instances but not defaults already registered.
    /// </summary>
    public static bool GeneratePDBDefault = false;
    public static bool OptimizeDefault = true;
    public static bool GenerateMDBDefault = false;
    public static bool EnableAssertDefault = true;
    public static bool TreatWarningsAsErrorsDefault = false;
    public static bool CaptureConsoleOutputDefault = false;
    public static bool RegisterComInteropDefault = false;
    public static DebugStartMode StartModeDefault = DebugStartMode.Project;
    public static DotNetMode CpuTypeDefault = DotNetMode.anycpu;
    public static DotNetVersion RuntimeVersionDefault = DotNetVersion.v25;
    public static bool UseXmlDocDefault = false;
    public static XmlDocWarningLevel XmlDocWarningDefault = XmlDocWarningLevel.WarningOnPublicMembers;
    public static bool EnableUnmanagedDebuggingDefault = false;
    public static WebDebugTargets WebDebugTargetDefault = WebDebugTargets.Cassini;
    public static bool WebLaunchBrowserDefault = false;
    public static bool XmlAllMembersDefault = false;
    public static bool CodeFlowAnalysisDefault = true;
    public static bool WarnOnCaseMismatchDefault = false;
    public static bool RunCodeAnalysisDefault = false;
    public static bool RequireExplicitLocalInitializationDefault = false;
    public static string FutureHelperClassNameDefault = "";
    #endregion
  }
}
