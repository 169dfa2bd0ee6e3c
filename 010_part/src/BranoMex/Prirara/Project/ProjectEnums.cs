namespace BranoMex.Prirara.Project
{
  // The enums of the project model. Members are stored in project files by name (ToString) and
  // read back with XmlValueParser.ParseEnum, so the names are those the files carry.

  /// <summary>
  /// The item type of a project file; Unknown keeps an item whose element name is not one of these.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public enum BuildAction
  {
    Compile,
    EmbeddedResource,
    Content,
    None,
    Unknown
  }

  [System.Runtime.InteropServices.ComVisible(true)]
  public enum FileSubType
  {
    None,
    Code,
    Form,
    UserControl,
    Component,
    AspNet,
    GlobalAsax
  }

  /// <summary>
  /// The CopyToOutputDirectory values of a project item.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public enum FileCopyAction
  {
    Never,
    Always,
    PreserveNewest
  }

  /// <summary>
  /// The CPU a configuration builds for (CpuType).
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public enum DotNetMode
  {
    anycpu,
    x86,
    x64,
    ia64
  }

  /// <summary>
  /// The runtime a configuration builds for (RuntimeVersion; older files write dotnet2_0, dotnet2_5).
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public enum DotNetVersion
  {
    v20,
    v25
  }

  /// <summary>
  /// What the debugger starts: the project's output, another program, or a URL.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public enum DebugStartMode
  {
    Project,
    Program,
    URL
  }
}
