namespace Eco.VsWizards
{
  /// <summary>Where the generated object space stores its objects.</summary>
  public enum Storage { None, Xml, SqlServer, Oracle }

  /// <summary>Where persistence runs: in the object space's process, or in a server project of the given kind.</summary>
  public enum Persistence { Local, Winform, Console, IisRemoting, WinService }

  /// <summary>Whether the solution gets a model project, and of which kind.</summary>
  public enum ModelProjectKind { Modlr, None }
}
