namespace ParseTree
{
  /// <summary>
  /// A cached code-model element (parameter, method, property accessor, result) that can tell
  /// whether the source it was built from has changed since; the elements answer from their
  /// owner's state. Callers ask through this interface whatever the element's class.
  /// </summary>
  public interface IOutdatable
  {
    bool CheckOutdated();
  }
}
