using System;
using System.Globalization;

// Text helpers of the code model, in the namespaces their callers name (SyntaxNode, TokenList,
// DirectiveToken). The language ignores case, so names compare in lower case.

namespace Utilities
{
  public static class TextHelper
  {
    /// <summary>
    /// The form names are compared in: trimmed and in lower case.
    /// </summary>
    public static string Normalize(string aText)
    {
      return aText == null ? null : aText.Trim().ToLowerInvariant();
    }
  }
}

namespace TextUtil
{
  public static class Strings
  {
    public static string Lower(string aText)
    {
      return aText.ToLowerInvariant();
    }
  }
}

namespace Strings
{
  /// <summary>
  /// Pascal-style literals: 'text' with doubled quotes inside, #nn and #$hh character codes.
  /// </summary>
  public static class PascalLiterals
  {
    /// <summary>
    /// A conditional symbol as it is stored and looked up: without case.
    /// </summary>
    public static string NormalizeName(string aName)
    {
      return aName.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// The value of a quoted literal: 'it''s' gives it's. Text without a leading quote is
    /// returned as it is.
    /// </summary>
    public static string Unquote(string aText)
    {
      if (aText.Length < 2 || aText[0] != '\'')
        return aText;
      int lEnd = aText[aText.Length - 1] == '\'' ? aText.Length - 1 : aText.Length;
      return aText.Substring(1, lEnd - 1).Replace("''", "'");
    }

    /// <summary>
    /// The character of a code literal: #65 and #$41 both give 'A'.
    /// </summary>
    public static char CharFromCode(string aText)
    {
      string lCode = aText.TrimStart('#');
      if (lCode.StartsWith("$", StringComparison.Ordinal))
        return (char)int.Parse(lCode.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      return (char)int.Parse(lCode, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
  }
}

namespace Support
{
  public static class LexUtilities
  {
    /// <summary>
    /// The lower-case form of a name or keyword as written, which the parse tree compares
    /// names in.
    /// </summary>
    public static string Utf8ToLower(string aText)
    {
      return aText == null ? null : aText.ToLowerInvariant();
    }
  }
}
