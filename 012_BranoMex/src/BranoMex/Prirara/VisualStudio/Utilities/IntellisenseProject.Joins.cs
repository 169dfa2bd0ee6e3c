namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>
  /// What IntellisenseProject does on the provider's documents by path: their rename (as the
  /// provider's RenameDocument).
  /// </summary>
  internal static class IntellisenseProjectNames
  {
    extension(global::CodeCompletion.ScopeDictionary documents)
    {
      /// <summary>Moves the document under oldPath to newPath (nothing when none is there).</summary>
      public void RenameDocument(string oldPath, string newPath)
      {
        global::ParseTree.CodeDocument document;
        if (documents.TryGetValue(oldPath, out document))
        {
          documents.Remove(oldPath);
          documents.Add(newPath, document);
        }
      }
    }
  }
}
