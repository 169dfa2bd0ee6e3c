namespace App.Interop
{
  /// <summary>
  /// What a completion item stands for when it offers a type of an assembly the project does not
  /// reference yet (the item's Data): committing it adds the reference by this name
  /// (CompletionSet, through the project's VSProject.References).
  /// </summary>
  public sealed class AssemblyReference
  {
    public AssemblyReference(string assemblyName)
    {
      AssemblyName = assemblyName;
    }

    /// <summary>The assembly's name, as the project's reference list takes it.</summary>
    public string AssemblyName { get; private set; }
  }
}
