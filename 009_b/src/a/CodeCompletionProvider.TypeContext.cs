namespace a
{
  using System.Collections.Generic;
  using b;
  using ڄ;

  public partial class CodeCompletionProvider
  {
    /// <summary>System.Object (set up as FObjectTypeDef).</summary>
    internal TypeReference ObjectType
    {
      get { return FObjectTypeDef; }
    }

    /// <summary>System.Type (set up as FTypeTypeDef).</summary>
    internal TypeReference SystemType
    {
      get { return FTypeTypeDef; }
    }

    /// <summary>
    /// A member's type as seen from contextType (a generic instance's arguments put in for its
    /// parameters): OverloadResolver.InstantiateGenerics under the name the member descriptions
    /// (b.MemberInfo) use.
    /// </summary>
    internal TypeReference ResolveType(TypeReference contextType, TypeReference type)
    {
      return InstantiateGenerics(contextType, type);
    }

    /// <summary>
    /// As ResolveType(contextType, type), with a generic method's inferred arguments put in for
    /// its own parameters.
    /// </summary>
    internal TypeReference ResolveType(TypeReference contextType, IList<TypeReference> methodArguments, TypeReference type)
    {
      return InstantiateGenerics(contextType, methodArguments, type);
    }

    /// <summary>
    /// The type a type node names with no member, scope or document to look in (FindType's
    /// defaults): what a parameter's resolved key is made from.
    /// </summary>
    internal TypeReference ResolveType(IReturnReference node)
    {
      return ResolveType(default(Member), default(TypeReference), default(CodeDocument), node);
    }
  }
}
