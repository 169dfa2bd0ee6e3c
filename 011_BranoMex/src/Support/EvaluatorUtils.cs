using System.Globalization;
using System.Text;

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

    /// <summary>
    /// Decodes a string token of the language's scanner, a run of quoted parts and character codes:
    /// 'It''s' gives It's, 'a'#13'b' gives a, CR, b. Text that is not such a run gives null.
    /// </summary>
    public static string UnquoteString(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;
        StringBuilder result = new StringBuilder();
        int i = 0;
        while (i < text.Length) {
            char ch = text[i];
            if (ch == '#') {
                int start = ++i;
                bool hex = i < text.Length && text[i] == '$';
                if (hex)
                    start = ++i;
                while (i < text.Length && (hex ? System.Uri.IsHexDigit(text[i]) : char.IsDigit(text[i])))
                    i++;
                ushort code;
                if (!ushort.TryParse(text.Substring(start, i - start), hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out code))
                    return null;
                result.Append((char)code);
            } else if (ch == '\'' || ch == '"') {
                // A doubled quote inside the part stands for one quote.
                i++;
                while (true) {
                    if (i >= text.Length)
                        return null;
                    if (text[i] == ch) {
                        if (i + 1 < text.Length && text[i + 1] == ch) {
                            result.Append(ch);
                            i += 2;
                            continue;
                        }
                        i++;
                        break;
                    }
                    result.Append(text[i++]);
                }
            } else
                return null;
        }
        return result.ToString();
    }

    /// <summary>#65 and #$41 both give A; a run such as #13#10 gives its characters.</summary>
    public static string ParseCharCode(string text)
    {
        string result = text.StartsWith("#") ? UnquoteString(text) : null;
        if (result == null)
            throw new System.FormatException();
        return result;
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
