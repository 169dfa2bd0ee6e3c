namespace ParseTree
{
  /// <summary>Names as written in the source.</summary>
  public static class Identifiers
  {
    /// <summary>
    /// A written name without the '&amp;' that escapes a keyword used as an identifier
    /// ("&amp;type" gives "type"); other names come back unchanged.
    /// </summary>
    public static string Unescape(string name)
    {
      if (name != null && name.Length > 1 && name[0] == '&') return name.Substring(1);
      return name;
    }
  }
}
