namespace Editing;

using Design;
using SyntaxTree;

/// <summary>
/// The fields LineTokenizer.cs reads and writes: the token parts of each line, and the parser
/// manager shared by every tokenizer (taken from the first writer that has one; Release clears it).
/// </summary>
public partial class LineTokenizer
{
    private LineList m_Lines;
    private static ParserManager s_ParserManager;
}

/// <summary>The colorizer's name for ItemCount: the number of lines held.</summary>
public partial class LineTokenizer
{
    public int Count
    {
        get { return ItemCount; }
    }
}
