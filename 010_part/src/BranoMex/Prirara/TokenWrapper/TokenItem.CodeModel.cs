namespace BranoMex.Prirara.TokenWrapper
{
  using Tokens;

  // What the code model's parser (009) asks of a token beyond its kind.
  public partial class TokenItem
  {
    /// <summary>
    /// Whether the token is a keyword; the code model takes a keyword where a name is expected
    /// (a name part, an argument after var or out).
    /// </summary>
    public bool IsKeyword
    {
      get { return Type == TokenType.Keyword; }
    }

    /// <summary>
    /// Whether the word at the caret can stand for a name being typed although it is no identifier
    /// (a keyword): the code model's parser then still makes the name node completion attaches to.
    /// </summary>
    public bool IsCompletionToken
    {
      get { return IsKeyword; }
    }

    /// <summary>
    /// Whether the token is a word that is a keyword only where the grammar expects one (the
    /// scanner's soft keywords, Abstract to String: add, read, index, ...): elsewhere it is a name.
    /// </summary>
    public bool IsSoftKeyword
    {
      get { return Kind >= TokenKind.Abstract && Kind <= TokenKind.String; }
    }

    /// <summary>Whether the token is a name (an identifier, escaped or not).</summary>
    public bool IsIdentifier
    {
      get { return Kind == TokenKind.Identifier || Kind == TokenKind.EscapedIdentifier; }
    }

    // Where the token lies against a place in the source (line and column as the token counts
    // them; its end is the place just after it). The code model finds the node at the caret with
    // these.

    /// <summary>Whether the place is inside the token: at or after its start and before its end.</summary>
    public bool Contains(int line, int column)
    {
      return StartsBefore(line, column) && Compare(EndLine, EndColumn, line, column) > 0;
    }

    /// <summary>Whether the token ends at or before the place.</summary>
    public bool IsBefore(int line, int column)
    {
      return Compare(EndLine, EndColumn, line, column) <= 0;
    }

    /// <summary>Whether the token starts after the place.</summary>
    public bool IsAfter(int line, int column)
    {
      return Compare(StartLine, StartColumn, line, column) > 0;
    }

    /// <summary>Whether the token starts at or before the place.</summary>
    public bool StartsBefore(int line, int column)
    {
      return Compare(StartLine, StartColumn, line, column) <= 0;
    }

    /// <summary>Whether the token ends at or after the place.</summary>
    public bool EndsAfter(int line, int column)
    {
      return Compare(EndLine, EndColumn, line, column) >= 0;
    }

    private static int Compare(int line, int column, int otherLine, int otherColumn)
    {
      return line != otherLine ? line.CompareTo(otherLine) : column.CompareTo(otherColumn);
    }
  }
}
