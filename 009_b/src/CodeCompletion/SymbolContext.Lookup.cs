namespace CodeCompletion
{
  using ParseTree;

  public partial class SymbolContext
  {
    private NamespaceList uses;

    /// <summary>
    /// The namespaces names are looked up in (a constant's initializer is evaluated with its
    /// unit's uses); when none were set, the document's.
    /// </summary>
    public NamespaceList Uses
    {
      get
      {
        if (uses == null && Document != null)
          uses = new NamespaceList(Document.Usings);
        return uses;
      }
      set { uses = value; }
    }

    /// <summary>The namespaces in use where completion runs (Uses), empty without a document.</summary>
    public NamespaceList UsedNamespaces
    {
      get { return Uses ?? new NamespaceList(); }
    }

    /// <summary>Whether names are compared with regard to case; the language ignores it unless a caller says so.</summary>
    public bool CaseSensitive { get; set; }
  }
}
