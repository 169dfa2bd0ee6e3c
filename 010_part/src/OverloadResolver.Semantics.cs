namespace ڄ;

using System.Collections.Generic;

// The assignability test under the name the hub's files call it by (CompilerProject, the
// resolvers, the parsers' checks): the same as IsCompatibleWith, with the same argument shapes.
public partial class OverloadResolver
{
	public bool IsAssignable(TypeReference target, TypeReference source)
	{
		return IsCompatibleWith(target, source);
	}

	public bool IsAssignable(TypeReference target, TypeReference source, IList<TypeReference> genericArguments)
	{
		return IsCompatibleWith(target, source, genericArguments);
	}

	public bool IsAssignable(TypeReference target, TypeReference source, IList<TypeReference> genericArguments, bool allowWidening)
	{
		return IsCompatibleWith(target, source, genericArguments, allowWidening);
	}
}
