namespace CodeCompletion
{
  /// <summary>
  /// A method of the code model (a source method, a metaclass's "new" entry): a member that
  /// knows its position among its owner's methods (Index, the hash of NormalizedName, its
  /// upper-case name), its generic parameter count and its result, as GlobalType keys its methods
  /// and InstantiatedMember copies them.
  /// </summary>
  public interface IMethod : ICodeElement
  {
    int Index { get; }
    string Name { get; }
    string NormalizedName { get; }
    int GenericParameterCount { get; }
    CoreModel.ParameterSymbol ReturnParameter { get; }
  }
}
