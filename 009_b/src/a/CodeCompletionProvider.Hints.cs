namespace a
{
  using System.Collections.Generic;
  using b;
  using ڄ;

  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// Whether the request collects signature hints for the call whose arguments are node (or
    /// whose generic arguments are typeArgs): only a parameter-hint request (ParameterHints set)
    /// made inside that argument list does.
    /// </summary>
    internal bool ShouldCollectSignatures(SymbolContext context, GenericArgumentsNode typeArgs, IList<TypeReference> genericArgs, SyntaxNode node)
    {
      if (context == null || context.ParameterHints == null || context.OriginalNode == null)
        return false;
      return Contains(node, context.OriginalNode) || Contains(typeArgs, context.OriginalNode);
    }

    /// <summary>The same check under the name the obfuscated half of the provider uses.</summary>
    internal bool 䀤(SymbolContext context, GenericArgumentsNode typeArgs, IList<TypeReference> genericArgs, SyntaxNode node)
    {
      return ShouldCollectSignatures(context, typeArgs, genericArgs, node);
    }

    private static bool Contains(SyntaxNode outer, SyntaxNode node)
    {
      if (outer == null) return false;
      for (SyntaxNode current = node; current != null; current = current.Parent)
        if (current == outer) return true;
      return false;
    }

    /// <summary>
    /// Registers the language's own name of a system type (WideChar for System.Char, ShortInt
    /// for System.SByte...) as an alias of it, as the compiler does (RegisterTypeAlias).
    /// </summary>
    private void RegEquivalences(string displayName, string upperName, TypeReference target)
    {
      RegisterTypeAlias(upperName, displayName, target.UniqueName);
    }
  }
}
