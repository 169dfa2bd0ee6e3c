using System.Collections.Generic;

namespace BranoMex.Prirara.TokenWrapper
{
  public partial class Tokenizer
  {
    /// <summary>
    /// The editor's name for Tokenize (012's Editing.LineTokenizer and Design.ParserManager): a
    /// fresh token list for the source, ending with the EndOfFile token.
    /// </summary>
    public List<TokenItem> ProcessText(string fileName, string source, bool allowExtensions, bool reserved, bool includeDirectives)
    {
      return Tokenize(fileName, source, allowExtensions, reserved, includeDirectives);
    }
  }
}
