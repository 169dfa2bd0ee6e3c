namespace BranoMex.Prirara.VisualStudio.Utilities
{
  using System.Collections.Generic;
  using EnvDTE;

  /// <summary>
  /// The generated source files of a project's single-file generators, by file name
  /// (ProjectInfo's design-time outputs). Reading a name that is not listed gives null. A rescan
  /// of the project (ProjectInfo.RefreshDesignTimeOutputMonikers) runs between BlockToggle and
  /// UnblockToggle: BlockToggle marks every output unused, the rescan marks each one it finds
  /// used again (or adds it), and an output the rescan no longer finds stays listed but unused,
  /// so the design-time build leaves it out.
  /// </summary>
  public class DesignTimeDelegateList : Dictionary<string, DesignTimeDelegate>
  {
    public DesignTimeDelegateList() : base(System.StringComparer.OrdinalIgnoreCase)
    {
    }

    public new DesignTimeDelegate this[string fileName]
    {
      get
      {
        DesignTimeDelegate result;
        return TryGetValue(fileName, out result) ? result : null;
      }
      set { base[fileName] = value; }
    }

    public void BlockToggle()
    {
      foreach (DesignTimeDelegate item in Values)
        item.used = false;
    }

    /// <summary>Ends the rescan; what it did not find keeps used = false.</summary>
    public void UnblockToggle()
    {
    }
  }

  /// <summary>
  /// One generated source file: the file (mFilePath), the project it belongs to (mPath, the
  /// project file; mUniqueName, the project's name, which prefixes the design-time assembly's
  /// name), the namespace its generator writes into, whether an ambient code generator made it,
  /// whether the last rescan found it (used, mUsed), and how often its design-time assembly was
  /// built (snapshot, which makes the designer reload it).
  /// </summary>
  public class DesignTimeDelegate
  {
    public string mFilePath;
    public string mPath;
    public string mUniqueName;
    public string mNamespace;
    public bool mGenerator;
    public bool used = true;
    public int snapshot;

    public DesignTimeDelegate(ProjectItem output, string nameSpace, bool generator)
    {
      mFilePath = output.get_FileNames(1);
      EnvDTE.Project project = output.ContainingProject;
      if (project != null)
      {
        mPath = project.FullName;
        mUniqueName = project.Name;
      }
      mNamespace = nameSpace;
      mGenerator = generator;
    }

    public bool mUsed
    {
      get { return used; }
    }
  }
}
