namespace CodeCompletion
{
  /// <summary>
  /// An element that knows its position among its owner's members of the same kind (a field,
  /// an enum value, a member of an anonymous class).
  /// </summary>
  public interface IIndexedElement
  {
    int Index { get; }
  }
}
