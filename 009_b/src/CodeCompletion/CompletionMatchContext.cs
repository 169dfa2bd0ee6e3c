namespace CodeCompletion
{
  using CoreModel;

  /// <summary>
  /// The resolution context the provider hands the overload resolver (FindBestMatch,
  /// FindValidDelegateMethod): before each match the request's SymbolContext is put in it, and
  /// the provider's overrides read it back as aFile.
  /// </summary>
  public class CompletionMatchContext : ResolutionContext
  {
    public CompletionMatchContext(OverloadResolver resolver) : base(null, resolver, null, null)
    {
    }

    /// <summary>The request being answered.</summary>
    public SymbolContext State { get; set; }

    /// <summary>The same as State.</summary>
    public SymbolContext Tag
    {
      get { return State; }
      set { State = value; }
    }

    /// <summary>The same as State.</summary>
    public SymbolContext Owner
    {
      get { return State; }
      set { State = value; }
    }

    public override object aFile
    {
      get { return State; }
    }
  }

  /// <summary>The names recently chosen in one scope of a completion list, the most recent first, and when the scope was last used.</summary>
  public class RecentItems : System.Collections.Generic.List<string>
  {
    public System.DateTime LastUsed { get; set; }
  }
}
