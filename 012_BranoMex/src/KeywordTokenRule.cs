/*
 * A BufferCommand that matches on token kind alone. HandlesToken sets length to the current
 * token's length and returns true when that token's kind equals TokenKind. The keywords, text and
 * semicolon and newline flags go into inherited properties, which HandlesToken does not read.
 */
using System.Runtime.InteropServices;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public class KeywordTokenRule : BufferCommand
{
   public KeywordTokenRule(Tokens.TokenKind tokenKind, string keyword, string text, bool appendSemicolon, bool addNewLine)
   {
      TokenKind = tokenKind;
      // The single keyword is wrapped in a one-element array, so both constructors leave
      // BlockKeywords as an array.
      BlockKeywords = new string[] { keyword };
      Text = text;
      AppendSemicolon = appendSemicolon;
      AddNewLine = addNewLine;
   }
   public KeywordTokenRule(Tokens.TokenKind tokenKind, string[] keywords, string text, bool appendSemicolon, bool addNewLine)
   {
      TokenKind = tokenKind;
      BlockKeywords = keywords;
      Text = text;
      AppendSemicolon = appendSemicolon;
      AddNewLine = addNewLine;
   }

   public override bool HandlesToken(BufferUtil buffer, TextPosition position, ParseContext context, out int length)
   {
      // length is set even when the kind does not match and false is returned.
      length = context.Token.Length;
      return TokenKind == context.Token.Kind;
   }
}
