namespace ParseTree
{
  // What the completion provider records on an entry beside its kind and name: the dotted name
  // of an entry shown as "Name (Qualifier)", the symbol it stands for (the text inserted when it is
  // chosen, InsertText, stands in CompletionItem.Editor.cs).
  public abstract partial class CompletionItem
  {
    public string FullName { get; set; }
    public object Symbol { get; set; }
  }
}
