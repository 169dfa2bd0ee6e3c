namespace BranoMex.Prirara.TokenWrapper
{
  using System.Collections.Generic;
  using Tokens;

  /// <summary>
  /// One token of a source as Tokenizer hands it to the editor: 0-based start and end (the end
  /// just after the token), its text and kind.
  /// </summary>
  public class TokenItem
  {
    public int StartLine;
    public int StartColumn;
    public int EndLine;
    public int EndColumn;
    public string Text;
    public TokenKind Kind;

    /// <summary>
    /// The colouring group of the kind.
    /// </summary>
    public TokenType Type
    {
      get
      {
        switch (Kind)
        {
          case TokenKind.Identifier:
            return TokenType.Identifier;
          case TokenKind.Comment:
            return TokenType.Comment;
          case TokenKind.DocComment:
            return TokenType.DocComment;
          case TokenKind.Directive:
            return TokenType.Directive;
          case TokenKind.StringLiteral:
          case TokenKind.CharLiteral:
            return TokenType.String;
          case TokenKind.Number:
            return TokenType.Number;
          case TokenKind.Whitespace:
          case TokenKind.NewLine:
            return TokenType.Whitespace;
          case TokenKind.Invalid:
          case TokenKind.EndOfFile:
            return TokenType.Text;
        }
        if (Kind >= TokenKind.Assign && Kind <= TokenKind.MinusAssign && Kind != TokenKind.Dot && Kind != TokenKind.DotDot)
          return TokenType.Operator;
        return Kind >= TokenKind.And ? TokenType.Keyword : TokenType.Symbol;
      }
    }
  }

  /// <summary>
  /// The tokens of one source, as Tokenizer.Tokenize returns them (it clears the list first).
  /// </summary>
  public class TokenItemCollection : List<TokenItem>
  {
  }

  /// <summary>
  /// A list Tokenizer.Tokenize appends tokens to without clearing it.
  /// </summary>
  public class TokenList : List<TokenItem>
  {
  }
}
