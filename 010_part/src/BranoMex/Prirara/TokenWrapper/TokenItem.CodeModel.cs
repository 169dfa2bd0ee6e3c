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
  }
}
