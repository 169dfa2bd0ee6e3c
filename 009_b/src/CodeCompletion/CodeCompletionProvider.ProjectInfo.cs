namespace CodeCompletion
{
  using System.Reflection;

  // The provider's files and assembly references under the names Visual Studio's project model
  // (012's ProjectInfo) reads them: each forwards to the provider's own member.
  public partial class CodeCompletionProvider
  {
    /// <summary>The referenced assemblies by path (the provider's reference table).</summary>
    public BranoMex.Prirara.CodeModel.AssemblyReferenceDictionary References
    {
      get { return assemblyReferences; }
    }

    /// <summary>Whether the assembly at path is referenced (IsAssemblyLoaded).</summary>
    public bool HasReference(string path)
    {
      return IsAssemblyLoaded(path);
    }

    /// <summary>The key of the reference to the same assembly as the file at path (FindAssemblyKey); null for none.</summary>
    public string FindReference(string path)
    {
      return FindAssemblyKey(path);
    }

    /// <summary>Drops the reference to the assembly at path (UnloadAssembly).</summary>
    public void AssemblyHasBeenDeleted(string path)
    {
      UnloadAssembly(path);
    }

    /// <summary>A reference's full path, its variables expanded (ExpandPathVariables), as the table keys it.</summary>
    public string AssemblyFullPath(string path)
    {
      return ExpandPathVariables(path);
    }

    /// <summary>The name of the referenced assembly at path (GetAssemblyName); null when it is not referenced.</summary>
    public AssemblyName AssemblyNameOf(string path)
    {
      return GetAssemblyName(path);
    }

    /// <summary>Whether a reference's XML documentation beside it is loaded with it.</summary>
    public bool CheckXmlDocOnLoad
    {
      get { return checkXmlDocOnLoad; }
      set { checkXmlDocOnLoad = value; }
    }

    /// <summary>
    /// While the project loads, references are collected without rebuilding the type table after
    /// each one; clearing it rebuilds once when a reference came in meanwhile.
    /// </summary>
    public bool Loading
    {
      get { return isLoading; }
      set
      {
        isLoading = value;
        if (!value && rebuildDue)
          RebuildAssemblies();
      }
    }

    /// <summary>The conditional defines, ';'-separated (SetConditionalDefines): every file is parsed again.</summary>
    public void SetConditionals(string defines)
    {
      SetConditionalDefines(defines);
    }

    /// <summary>Reads every file's source again (ReloadAllUnits), once the project has loaded.</summary>
    public void LoadFileModels()
    {
      ReloadAllUnits();
    }

    /// <summary>Something outside the files changed (a build, the references): every file is parsed again soon.</summary>
    public void OccurrencesChanged()
    {
      foreach (ParseTree.CodeDocument document in ChildScopes.Values)
        document.ScheduleLoad(1000);
    }

    /// <summary>Drops every file of the project with the types it declared (RemoveDocument).</summary>
    public void ClearFileList()
    {
      foreach (ParseTree.CodeDocument document in new System.Collections.Generic.List<ParseTree.CodeDocument>(ChildScopes.Values))
        RemoveDocument(document);
    }

    /// <summary>Makes the next lookups read assemblies' documentation afresh (ClearDocCache), as after a framework change.</summary>
    public static void InitAssemblies()
    {
      ClearDocCache();
    }

    private string defaultUses = "";

    /// <summary>
    /// The project's default uses: namespaces, separated by ';' or ',', that every document uses
    /// before its own uses list (a document's own uses win). Setting it reparses the documents.
    /// </summary>
    public string DefaultUses
    {
      get { return defaultUses; }
      set
      {
        defaultUses = value ?? "";
        OccurrencesChanged();
      }
    }

    /// <summary>The default uses (DefaultUses) one namespace an entry, empty ones dropped.</summary>
    public string[] DefaultUsesList
    {
      get { return defaultUses.Split(new char[] { ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries); }
    }

    /// <summary>The project option that allows the legacy 'Create' constructor call syntax.</summary>
    public bool AllowLegacyCreate { get; set; }

    /// <summary>The project option that allows the legacy 'with' statement.</summary>
    public bool AllowLegacyWith { get; set; }
  }
}
