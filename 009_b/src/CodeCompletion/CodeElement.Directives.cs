namespace CodeCompletion
{
  using System;
  using CoreModel;

  // What the code model asks of any member for conditional compilation: an instantiated member
  // (CodeCompletion.InstantiatedMember) answers for the member it wraps.
  internal static class CodeElementDirectives
  {
    extension(ICodeElement element)
    {
      /// <summary>
      /// Whether a conditional symbol is defined where the member is declared: among the
      /// conditional defines of its document's provider; a member of no document has none.
      /// </summary>
      public bool IsSymbolDefined(string name)
      {
        if (element is InstantiatedMember)
          return ((InstantiatedMember)element).IsSymbolDefined(name);
        ParseTree.CodeDocument document = element.Document;
        if (document == null || document.Host == null || name == null)
          return false;
        foreach (string define in document.Host.ConditionalDefines)
          if (string.Equals(define, name, StringComparison.OrdinalIgnoreCase))
            return true;
        return false;
      }
    }

    extension(MethodSymbol member)
    {
      /// <summary>
      /// The member's directive at the index: a method of the compiler's model has none
      /// (DirectiveCount is 0); an instantiated member answers for the member it wraps.
      /// </summary>
      public CompilerDirective GetDirective(int index)
      {
        if (member is InstantiatedMember)
          return ((InstantiatedMember)member).GetDirective(index);
        return null;
      }
    }
  }
}
