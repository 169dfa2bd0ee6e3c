namespace CodeCompletion
{
  /// <summary>
  /// A code-model element built from source: its syntax node and text, and whether it comes from
  /// outside the project's sources instead.
  /// </summary>
  public interface ISourceElement
  {
    bool IsExternal();
    ParseTree.SyntaxNode Node { get; }
    string SourceText { get; }
  }
}
