namespace BranoMex.Prirara.VisualStudio
{
  /// <summary>What CodeModelVS reads of a type's node: the declaration it stands for (a declaration node is its own; null for any other node).</summary>
  internal static class CodeModelVSNames
  {
    extension(global::ParseTree.SyntaxNode node)
    {
      public global::ParseTree.NamedSymbol Declaration { get { return node as global::ParseTree.NamedSymbol; } }
    }
  }
}
