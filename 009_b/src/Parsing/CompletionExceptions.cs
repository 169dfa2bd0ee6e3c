namespace Parsing
{
  // What the completion provider throws when it cannot answer at the cursor (the code model's
  // errors, ParseTree.CGOSException).

  /// <summary>
  /// No completion context can be found at the cursor (the code model also names it
  /// CompletionException).
  /// </summary>
  public class InvalidContextException : ParseTree.CGOSException
  {
    public InvalidContextException(string message) : base(message)
    {
    }
  }

  /// <summary>
  /// The cursor is in a place that gets no completion list, such as a string or a comment (the
  /// code model also names it UnsupportedCompletionException).
  /// </summary>
  public class CompletionUnavailableException : ParseTree.CGOSException
  {
    public CompletionUnavailableException(string message) : base(message)
    {
    }
  }
}
