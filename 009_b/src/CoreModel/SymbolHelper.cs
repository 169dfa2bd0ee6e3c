namespace CoreModel
{
  /// <summary>
  /// The code model's names for the compiler's signature test (Helpers.IsIdenticalSignature): the
  /// provider asks it when an inherited member or constructor hides another of the same signature,
  /// and when a type's method implements an interface member.
  /// </summary>
  public static partial class SymbolHelper
  {
    public static bool SameSignature(OverloadResolver resolver, TypeReference contextType, MethodSymbol first, MethodSymbol second, bool couldBeConstraint, bool withResult)
    {
      return Helpers.IsIdenticalSignature(resolver, contextType, first, second, couldBeConstraint, withResult);
    }

    public static bool SignaturesMatch(OverloadResolver resolver, TypeReference contextType, MethodSymbol first, MethodSymbol second, bool couldBeConstraint, bool withResult)
    {
      return Helpers.IsIdenticalSignature(resolver, contextType, first, second, couldBeConstraint, withResult);
    }
  }
}
