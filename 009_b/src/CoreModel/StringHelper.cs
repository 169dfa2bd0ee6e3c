namespace CoreModel
{
  using System;
  using System.Text;

  /// <summary>
  /// The code model's text helpers for names: the key a written name is looked up by (Clean)
  /// and a case-insensitive replace for path variables.
  /// </summary>
  public static class StringHelper
  {
    /// <summary>
    /// The lookup key of a written name: white space and the '&amp;' that escapes a keyword
    /// used as an identifier are dropped, and the rest is upper-cased as the provider keys names
    /// ("&amp;Type . Name" gives "TYPE.NAME").
    /// </summary>
    public static string Clean(string name)
    {
      if (name == null) return null;
      StringBuilder builder = new StringBuilder(name.Length);
      foreach (char c in name)
        if (c != '&' && !char.IsWhiteSpace(c)) builder.Append(c);
      return Helpers.ToUpperFast(builder.ToString());
    }

    /// <summary>Replaces every occurrence of oldValue, compared without regard to case, with newValue.</summary>
    public static string ReplaceIgnoreCase(string text, string oldValue, string newValue)
    {
      if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
      StringBuilder builder = new StringBuilder();
      int start = 0;
      int found;
      while ((found = text.IndexOf(oldValue, start, StringComparison.OrdinalIgnoreCase)) >= 0)
      {
        builder.Append(text, start, found - start).Append(newValue);
        start = found + oldValue.Length;
      }
      return builder.Append(text, start, text.Length - start).ToString();
    }
  }
}
