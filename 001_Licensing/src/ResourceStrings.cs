/// <summary>
/// Reads the library's hidden literals. The decoder of the first release is not part of this
/// source, and none is written: each literal is handed back exactly as it is stored, so hidden
/// texts stay hidden and equal literals still compare equal.
/// </summary>
internal static class ResourceStrings
{
    public static string a(string text)
    {
        return text;
    }

    public static string Get(string text)
    {
        return a(text);
    }
}
