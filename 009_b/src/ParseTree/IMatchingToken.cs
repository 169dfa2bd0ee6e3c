namespace ParseTree
{
  /// <summary>
  /// A bracketing token, "(" or ")" (ParenthesisNode) and "[" or "]" (BracketNode), that knows
  /// the tokens it pairs with, so the editor can jump between them.
  /// </summary>
  public interface IMatchingToken
  {
    NodeList Matches { get; }
    MatchKind MatchKind { get; }
  }
}
