namespace CodeCompletion
{
  using System;
  using ParseTree;

  // The IDE manager's state behind its Enabled, CurrentFolder and HasErrors properties
  // (a/IDEManager.cs).
  public partial class CodeCompletionProvider
  {
    private bool enabled = true;
    private string currentFolder;

    /// <summary>
    /// Refills the type table after the definition files path (the framework folder) changed:
    /// the table is dropped and the referenced assemblies, mscorlib from the new folder among
    /// them, are loaded again.
    /// </summary>
    private void DoFillTableOfTypes()
    {
      typeTable.Clear();
      RebuildAssemblies();
    }

    /// <summary>Switches the code model on or off (Enabled).</summary>
    private void SetEnabled(bool value)
    {
      enabled = value;
    }

    /// <summary>Whether a document's last parse stopped at a fatal error.</summary>
    private bool CheckHasErrors()
    {
      if (childScopes == null)
        return false;
      foreach (CodeDocument document in childScopes.Values)
        if (document.Unit != null && document.Unit.HasFatalErrors)
          return true;
      return false;
    }
  }
}
