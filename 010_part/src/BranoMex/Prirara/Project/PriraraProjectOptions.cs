namespace BranoMex.Prirara.Project
{
  using System;
  using System.Xml;
  using global::Project.References;

  /// <summary>
  /// The project-wide options (the PropertyGroup without a Condition, or the classic ProjectOptions
  /// element), kept like PriraraProjectConfiguration keeps a configuration's settings: as strings in
  /// a shared and a per-user store, parsed back by the typed properties.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public class PriraraProjectOptions : IPriraraProjectOptions
  {
    /// <summary>
    /// Written in a second group after the imports, where MSBuild sees the build events.
    /// </summary>
    private static readonly string[] trailingPropertyNames = new string[] { "PreBuildEvent", "PostBuildEvent", "RunPostBuildEvent" };
    private MsBuildPropertyStore properties = new MsBuildPropertyStore();
    private MsBuildPropertyStore userProperties = new MsBuildPropertyStore();

    public PriraraProjectOptions()
    {
      properties.AddNameMapping("DefaultNamespace", "RootNamespace");
      properties.AddNameMapping("ProjectType", "OutputType");
      properties.AddNameMapping("ProjectID", "ProjectGuid");
      properties.AddNameMapping("TargetFramework", "TargetFrameworkVersion");
      properties.SetDefaultValue("OutputType", ProjectType.WinExe.ToString());
      properties.SetDefaultValue("RunPostBuildEvent", RunPostBuild.OnBuildSuccess.ToString());
    }

    public void Clear()
    {
      properties.Clear();
      userProperties.Clear();
    }

    /// <summary>
    /// The classic element keeps the options as attributes or as child elements; both are read.
    /// The Adrenochrome dialect differs only in its root name.
    /// </summary>
    public void LoadClassic(XmlNode node, bool isAdrenochrome)
    {
      foreach (XmlAttribute attribute in node.Attributes)
      {
        properties[attribute.Name] = attribute.Value;
      }
      properties.ReadChildren(node);
    }

    public void LoadMsBuild(XmlNode node, bool userFile)
    {
      if (userFile)
      {
        userProperties.ReadChildren(node);
      }
      else
      {
        properties.ReadChildren(node);
      }
    }

    public void SaveClassic(XmlNode node)
    {
      foreach (string key in properties.Keys)
      {
        AddElement(node, key, properties[key]);
      }
    }

    /// <summary>
    /// userSettings writes the per-user store; otherwise trailing chooses between the build events
    /// (written after the imports) and all other shared options.
    /// </summary>
    public void SaveMsBuild(XmlNode node, bool userSettings, bool trailing)
    {
      MsBuildPropertyStore store = userSettings ? userProperties : properties;
      foreach (string key in store.Keys)
      {
        if (!userSettings && (Array.IndexOf<string>(trailingPropertyNames, key) != -1) != trailing)
        {
          continue;
        }
        AddElement(node, key, store[key]);
      }
    }

    private void AddElement(XmlNode node, string name, string value)
    {
      if (value != null && value != "")
      {
        XmlNode child = node.OwnerDocument.CreateElement(name);
        child.InnerText = value;
        node.AppendChild(child);
      }
    }

    public void SetProperty(string name, string value, bool userSettings)
    {
      if (userSettings)
      {
        userProperties[name] = value;
        return;
      }
      properties[name] = value;
    }

    /// <summary>
    /// Returns null when the chosen store has no value for the name.
    /// </summary>
    public string GetProperty(string name, bool userSettings)
    {
      MsBuildPropertyStore store = userSettings ? userProperties : properties;
      if (store.HasValue(name))
      {
        return store[name];
      }
      return null;
    }

    public string DefaultNamespace
    {
      get { return properties["DefaultNamespace"]; }
      set { properties["DefaultNamespace"] = value; }
    }

    public string DefaultClassName
    {
      get { return properties["DefaultClassName"]; }
      set { properties["DefaultClassName"] = value; }
    }

    public string Name
    {
      get { return properties["Name"]; }
      set { properties["Name"] = value; }
    }

    public ProjectType ProjectType
    {
      get { return (ProjectType)XmlValueParser.ParseEnum(typeof(ProjectType), properties["ProjectType"], ProjectType.WinExe); }
      set { properties["ProjectType"] = value.ToString(); }
    }

    public string AssemblyName
    {
      get { return properties["AssemblyName"]; }
      set { properties["AssemblyName"] = value; }
    }

    public string ProjectID
    {
      get { return properties["ProjectID"]; }
      set { properties["ProjectID"] = value; }
    }

    public string OwnerKey
    {
      get { return properties["OwnerKey"]; }
      set { properties["OwnerKey"] = value; }
    }

    public bool AllowGlobals
    {
      get { return XmlValueParser.ParseBool(properties["AllowGlobals"], false); }
      set { properties["AllowGlobals"] = value.ToString(); }
    }

    public bool AllowLegacyWith
    {
      get { return XmlValueParser.ParseBool(properties["AllowLegacyWith"], false); }
      set { properties["AllowLegacyWith"] = value.ToString(); }
    }

    public bool NoRequireOutParam
    {
      get { return XmlValueParser.ParseBool(properties["NoRequireOutParam"], false); }
      set { properties["NoRequireOutParam"] = value.ToString(); }
    }

    public bool UnsafeCode
    {
      get { return XmlValueParser.ParseBool(properties["UnsafeCode"], false); }
      set { properties["UnsafeCode"] = value.ToString(); }
    }

    public bool AllowInlineVars
    {
      get { return XmlValueParser.ParseBool(properties["AllowInlineVars"], false); }
      set { properties["AllowInlineVars"] = value.ToString(); }
    }

    public string InternalAssemblyName
    {
      get { return properties["InternalAssemblyName"]; }
      set { properties["InternalAssemblyName"] = value; }
    }

    public string DefaultUses
    {
      get { return properties["DefaultUses"]; }
      set { properties["DefaultUses"] = value; }
    }

    public string ApplicationIcon
    {
      get { return properties["ApplicationIcon"]; }
      set { properties["ApplicationIcon"] = value; }
    }

    public string AssemblyFileVersion
    {
      get { return properties["AssemblyFileVersion"]; }
      set { properties["AssemblyFileVersion"] = value; }
    }

    public bool AllowLegacyCreate
    {
      get { return XmlValueParser.ParseBool(properties["AllowLegacyCreate"], false); }
      set { properties["AllowLegacyCreate"] = value.ToString(); }
    }

    public string SCCProjectName
    {
      get { return properties["SCCProjectName"]; }
      set { properties["SCCProjectName"] = value; }
    }

    public string SCCAuxPath
    {
      get { return properties["SCCAuxPath"]; }
      set { properties["SCCAuxPath"] = value; }
    }

    public string SCCLocalPath
    {
      get { return properties["SCCLocalPath"]; }
      set { properties["SCCLocalPath"] = value; }
    }

    public string SCCProvider
    {
      get { return properties["SCCProvider"]; }
      set { properties["SCCProvider"] = value; }
    }

    public string ServerPath
    {
      get { return properties["ServerPath"]; }
      set { properties["ServerPath"] = value; }
    }

    public string StartPage
    {
      get { return properties["StartPage"]; }
      set { properties["StartPage"] = value; }
    }

    public bool EnableDefaultClasses
    {
      get { return XmlValueParser.ParseBool(properties["EnableDefaultClasses"], false); }
      set { properties["EnableDefaultClasses"] = value.ToString(); }
    }

    public string ProjectTypeGuids
    {
      get { return properties["ProjectTypeGuids"]; }
      set { properties["ProjectTypeGuids"] = value; }
    }

    public string AssemblyKeyName
    {
      get { return properties["AssemblyKeyName"]; }
      set { properties["AssemblyKeyName"] = value; }
    }

    public string AssemblyKeyFile
    {
      get { return properties["AssemblyKeyFile"]; }
      set { properties["AssemblyKeyFile"] = value; }
    }

    public bool AssemblyDelaySign
    {
      get { return XmlValueParser.ParseBool(properties["AssemblyDelaySign"], false); }
      set { properties["AssemblyDelaySign"] = value.ToString(); }
    }

    public string PreBuildEvent
    {
      get { return properties["PreBuildEvent"]; }
      set { properties["PreBuildEvent"] = value; }
    }

    public string PostBuildEvent
    {
      get { return properties["PostBuildEvent"]; }
      set { properties["PostBuildEvent"] = value; }
    }

    public uint BaseAddress
    {
      get { return ParseUInt(properties["BaseAddress"]); }
      set { properties["BaseAddress"] = value.ToString(); }
    }

    public string StartupObject
    {
      get { return properties["StartupObject"]; }
      set { properties["StartupObject"] = value; }
    }

    public string TargetFramework
    {
      get { return properties["TargetFramework"]; }
      set { properties["TargetFramework"] = value; }
    }

    public RunPostBuild RunPostBuildEvent
    {
      get { return (RunPostBuild)XmlValueParser.ParseEnum(typeof(RunPostBuild), properties["RunPostBuildEvent"], RunPostBuild.OnBuildSuccess); }
      set { properties["RunPostBuildEvent"] = value.ToString(); }
    }

    public bool RegisterForComInterop
    {
      get { return XmlValueParser.ParseBool(properties["RegisterForComInterop"], false); }
      set { properties["RegisterForComInterop"] = value.ToString(); }
    }

    public bool DelphiCompatibility
    {
      get { return XmlValueParser.ParseBool(properties["DelphiCompatibility"], false); }
      set { properties["DelphiCompatibility"] = value.ToString(); }
    }

    public bool DelphiDivide
    {
      get { return XmlValueParser.ParseBool(properties["DelphiDivide"], false); }
      set { properties["DelphiDivide"] = value.ToString(); }
    }

    public bool GenerateXmlDocumentation
    {
      get { return XmlValueParser.ParseBool(properties["GenerateXmlDocumentation"], false); }
      set { properties["GenerateXmlDocumentation"] = value.ToString(); }
    }

    /// <summary>
    /// Accepts decimal or "0x" hexadecimal text; anything else reads as 0.
    /// </summary>
    private static uint ParseUInt(string value)
    {
      uint result;
      value = value.Trim();
      if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
      {
        if (uint.TryParse(value.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out result))
        {
          return result;
        }
        return 0;
      }
      return uint.TryParse(value, out result) ? result : 0;
    }
  }
}
