namespace a
{
  using BranoMex.Prirara.CodeModel;

  // The provider's completion steps under the names its handlers call them by.
  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// The symbols in scope with nothing typed yet: what a statement or expression position offers
    /// after its keywords (CollectCompletions with an empty prefix).
    /// </summary>
    internal bool AddDefaultCompletions(SymbolContext context, IDEListItemCollection items)
    {
      return CollectCompletions(context, "", items);
    }

    /// <summary>The name typed so far at a node, which completion narrows the list by (GetQualifiedName).</summary>
    internal string GetExpressionText(SymbolContext context, b.SyntaxNode node, bool searchUp)
    {
      return GetQualifiedName(context, node, searchUp);
    }

    /// <summary>The same as GetExpressionText.</summary>
    internal string GetNodeText(SymbolContext context, b.SyntaxNode node, bool searchUp)
    {
      return GetQualifiedName(context, node, searchUp);
    }
  }
}
