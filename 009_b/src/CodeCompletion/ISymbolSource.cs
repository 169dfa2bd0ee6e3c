namespace CodeCompletion
{
  /// <summary>
  /// A symbol reference that can tell whether its symbol comes from outside the project's sources
  /// (an imported assembly) rather than from a parsed unit.
  /// </summary>
  public interface ISymbolSource
  {
    bool ComputeIsExternal();
  }
}
