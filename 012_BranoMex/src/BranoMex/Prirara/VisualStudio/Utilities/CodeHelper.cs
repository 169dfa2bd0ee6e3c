namespace BranoMex.Prirara.VisualStudio.Utilities
{
  using System.Text;
  using BranoMex.Prirara.TokenWrapper;

  /// <summary>
  /// Text helpers of the editing commands: StripComment gives a line's text without its comments
  /// (what an Enter-key rule tests for blank or code lines), read with the scanner so that comment
  /// marks inside strings stay.
  /// </summary>
  public static partial class CodeHelper
  {
    public static string StripComment(string line)
    {
      StringBuilder result = new StringBuilder();
      foreach (TokenItem token in new Tokenizer().Tokenize("", line, false, false, true))
      {
        if (token.Type != TokenType.Comment && token.Type != TokenType.DocComment && token.Text != null)
          result.Append(token.Text);
      }
      return result.ToString();
    }
  }
}
