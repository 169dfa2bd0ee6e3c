namespace BranoMex.Prirara.TokenWrapper
{
  using System.Collections.Generic;
  using Tokens;

  /// <summary>
  /// One token of a source as Tokenizer hands it to the editor: 0-based start and end (the end
  /// just after the token), its text and kind.
  /// </summary>
  public partial class TokenItem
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
          case TokenKind.EscapedIdentifier:
            return TokenType.Identifier;
          case TokenKind.Comment:
            return TokenType.Comment;
          case TokenKind.DocComment:
            return TokenType.DocComment;
          case TokenKind.Directive:
          case TokenKind.ExternalSourceDirective:
            return TokenType.Directive;
          case TokenKind.StringLiteral:
          case TokenKind.CharLiteral:
          case TokenKind.CharCode:
            return TokenType.String;
          case TokenKind.Number:
          case TokenKind.HexLiteral:
          case TokenKind.RealLiteral:
            return TokenType.Number;
          case TokenKind.Whitespace:
          case TokenKind.NewLine:
            return TokenType.Whitespace;
          case TokenKind.Invalid:
          case TokenKind.EndOfFile:
            return TokenType.Text;
        }
        if (Kind >= TokenKind.Assign && Kind <= TokenKind.OpenGeneric && Kind != TokenKind.Dot && Kind != TokenKind.DotDot)
          return TokenType.Operator;
        return Kind >= TokenKind.And ? TokenType.Keyword : TokenType.Symbol;
      }
    }

    /// <summary>
    /// The group a code-model parser sorts the token into: parentheses and brackets open or close
    /// a list, the other symbols are operators.
    /// </summary>
    public TokenCategory Category
    {
      get
      {
        switch (Kind)
        {
          case TokenKind.OpenParen:
          case TokenKind.CloseParen:
            return TokenCategory.Parenthesis;
          case TokenKind.OpenBracket:
          case TokenKind.CloseBracket:
            return TokenCategory.Bracket;
        }
        switch (Type)
        {
          case TokenType.Keyword:
            return TokenCategory.Keyword;
          case TokenType.Identifier:
            return TokenCategory.Identifier;
          case TokenType.String:
            return TokenCategory.String;
          case TokenType.Number:
            return TokenCategory.Number;
          case TokenType.Operator:
          case TokenType.Symbol:
            return TokenCategory.Operator;
        }
        return TokenCategory.None;
      }
    }

    /// <summary>
    /// Copies position, text and kind into another token (a subclass such as a directive token
    /// takes them over this way).
    /// </summary>
    public void AssignTo(TokenItem target)
    {
      target.StartLine = StartLine;
      target.StartColumn = StartColumn;
      target.EndLine = EndLine;
      target.EndColumn = EndColumn;
      target.Text = Text;
      target.Kind = Kind;
    }

    /// <summary>
    /// A copy of the token; subclasses that hold more return their own kind.
    /// </summary>
    public virtual TokenItem Clone()
    {
      TokenItem result = new TokenItem();
      AssignTo(result);
      return result;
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
