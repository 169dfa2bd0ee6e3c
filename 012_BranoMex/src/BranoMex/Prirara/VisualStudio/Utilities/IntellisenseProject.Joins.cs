namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>
  /// What IntellisenseProject reads under other names: the file list's add (ݯ = Add) and remove by
  /// item id (ࡳ = Remove(id)); the provider's documents by path (ᆜ = Files) and their rename
  /// (ሊ, as the provider's RenameDocument); a document's path setter (ሂ = Filename) and its
  /// scheduled reparse (ሮ(delay) = ScheduleLoad).
  /// </summary>
  internal static class IntellisenseProjectNames
  {
    extension(global::ItemCollection items)
    {
      public int ݯ(global::Item item) { return items.Add(item); }

      public void ࡳ(uint id) { items.Remove(id); }
    }

    extension(global::CodeCompletion.CodeCompletionProvider provider)
    {
      public global::CodeCompletion.ScopeDictionary ᆜ { get { return provider.Files; } }
    }

    extension(global::CodeCompletion.ScopeDictionary documents)
    {
      /// <summary>Moves the document under oldPath to newPath (nothing when none is there).</summary>
      public void ሊ(string oldPath, string newPath)
      {
        global::ParseTree.CodeDocument document;
        if (documents.TryGetValue(oldPath, out document))
        {
          documents.Remove(oldPath);
          documents.Add(newPath, document);
        }
      }
    }

    extension(global::ParseTree.CodeDocument document)
    {
      public string ሂ { get { return document.Filename; } set { document.Filename = value; } }

      public void ሮ(int delay) { document.ScheduleLoad(delay); }
    }
  }
}
