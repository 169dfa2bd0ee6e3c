using System.Globalization;

/// <summary>
/// Helpers for reading literals and names of the expression language and for grouping the
/// evaluator's Type* codes (Boolean 1, Char 2, SByte 3 ... UInt64 10, Single 11, Double 12).
/// </summary>
internal static class EvaluatorUtils
{
    /// <summary>Identifiers compare without case; a leading &amp; only escapes a keyword.</summary>
    public static string NormalizeIdentifier(string name)
    {
        if (name == null)
            return "";
        if (name.StartsWith("&"))
            name = name.Substring(1);
        return name.ToUpperInvariant();
    }

    /// <summary>'It''s' gives It's; text that is not enclosed in quotes gives null.</summary>
    public static string UnquoteString(string text)
    {
        if (text == null || text.Length < 2 || text[0] != '\'' || text[text.Length - 1] != '\'')
            return null;
        return text.Substring(1, text.Length - 2).Replace("''", "'");
    }

    /// <summary>#65 and #$41 both give A.</summary>
    public static char ParseCharCode(string text)
    {
        if (text.StartsWith("#$"))
            return (char)ushort.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        return (char)ushort.Parse(text.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads decimal, $hex and %binary literals. Hex and binary are read as 64-bit patterns, so
    /// $FFFFFFFFFFFFFFFF gives -1 with isHex set.
    /// </summary>
    public static long ParseInteger(string text, out bool isHex)
    {
        isHex = text.StartsWith("$") || text.StartsWith("%");
        try {
            if (text.StartsWith("$"))
                return unchecked((long)ulong.Parse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
            if (text.StartsWith("%"))
                return unchecked((long)System.Convert.ToUInt64(text.Substring(1), 2));
            return long.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
        } catch (System.Exception) {
            throw new EvaluatorException(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEEInvalidIntegerValue);
        }
    }

    public static bool IsIntegerType(int typeCode)
    {
        return typeCode >= 3 && typeCode <= 10;
    }

    public static bool IsRealType(int typeCode)
    {
        return typeCode == 11 || typeCode == 12;
    }

    public static bool IsNumericType(int typeCode)
    {
        return IsIntegerType(typeCode) || IsRealType(typeCode);
    }
}
