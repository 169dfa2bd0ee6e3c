namespace BranoMex.Prirara.VisualStudio
{
  /// <summary>What CodeModelVS reads of a type's node: the declaration it stands for (a declaration node is its own; null for any other node).</summary>
  internal static class CodeModelVSNames
  {
    extension(global::b.SyntaxNode node)
    {
      public global::b.NamedSymbol Declaration { get { return node as global::b.NamedSymbol; } }
    }
  }
}
