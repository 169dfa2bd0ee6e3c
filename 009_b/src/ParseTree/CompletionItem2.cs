namespace ParseTree
{
  /// <summary>
  /// A completion entry with a fixed text: a keyword, a snippet or a member the provider lists by
  /// name, with the info text shown as its description.
  /// </summary>
  public class CompletionItem2 : CompletionItem
  {
    public CompletionItem2(Operator kind, string name, string info) : base(kind, name)
    {
      Info = info;
    }

    protected override string IntGetDescription()
    {
      return Info;
    }
  }
}
