namespace CodeCompletion
{
  using System;

  /// <summary>
  /// What ICodeElement's refactoring queries answer for every element: only an element parsed
  /// from a document of the project, whose node is still current, can be renamed, deleted, moved
  /// or extracted; members read from metadata or made up by the code model cannot.
  /// </summary>
  internal static class CodeElementRules
  {
    public static bool IsEditable(ICodeElement element)
    {
      return element.Node != null && element.Document != null && element.IsValid();
    }

    /// <summary>A new name must be an identifier: a letter or '_' first, then letters, digits or '_'.</summary>
    public static bool CanRenameTo(ICodeElement element, string name)
    {
      if (!IsEditable(element) || string.IsNullOrEmpty(name)) return false;
      if (!(char.IsLetter(name[0]) || name[0] == '_')) return false;
      foreach (char c in name)
        if (!(char.IsLetterOrDigit(c) || c == '_')) return false;
      return true;
    }

    /// <summary>The type declaration the element's node stands in.</summary>
    public static ParseTree.NamedSymbol GetOwner(ICodeElement element)
    {
      return element.Node?.FindName();
    }

    public static string GetSourceText(ParseTree.SyntaxNode node)
    {
      return node?.GetSourceText();
    }
  }
}
