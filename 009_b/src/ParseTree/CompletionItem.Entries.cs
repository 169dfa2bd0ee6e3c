namespace ParseTree
{
  // What the completion provider records on an entry beside its kind and name: the dotted name
  // of an entry shown as "Name (Qualifier)", the symbol it stands for and the text inserted when
  // it is chosen (the one the obfuscated half and 012's completion window name ᆮ).
  public abstract partial class CompletionItem
  {
    public string FullName { get; set; }
    public object Symbol { get; set; }
    public string InsertText { get { return ᆮ; } set { ᆮ = value; } }
  }
}
