namespace CodeCompletion
{
  /// <summary>
  /// A member declared in a parsed unit (a method, field, enum value or event of a source type): it
  /// carries the documentation written at its declaration, so the XML documentation files are
  /// consulted only for referenced members.
  /// </summary>
  public interface SourceMember
  {
    /// <summary>The documentation comment text before the declaration.</summary>
    string DocText { get; }
  }
}
