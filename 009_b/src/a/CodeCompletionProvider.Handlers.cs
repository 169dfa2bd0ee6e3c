namespace a
{
  using BranoMex.Prirara.CodeModel;

  // names the completion dispatch (a/Languages.Code.Pascal.cs CompleteAt) calls for
  // handlers the provider holds under other names.
  public partial class CodeCompletionProvider
  {
    /// <summary>A method declaration's node (b.MethodNode's kind is Value154): its modifiers (CompleteMethodModifiers).</summary>
    internal bool CompleteValue154(SymbolContext context, IDEListItemCollection items)
    {
      return CompleteMethodModifiers(context, items);
    }
  }
}
