namespace BranoMex.Prirara.CodeModel
{
  /// <summary>Text helpers of the code model's descriptions.</summary>
  public static class Helper
  {
    /// <summary>
    /// A name as it is written in source: a name that is a keyword gets the '&amp;' that makes it
    /// an identifier ("type" gives "&amp;type"); ParseTree.Identifiers.Unescape takes it off again.
    /// </summary>
    public static string escapeIdentifier(string name)
    {
      if (string.IsNullOrEmpty(name) || name[0] == '&')
        return name;
      return ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(name)) ? "&" + name : name;
    }
  }
}
