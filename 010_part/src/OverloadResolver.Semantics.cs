namespace CoreModel;

using System.Collections.Generic;

// The assignability test under the name the hub's files call it by (the resolvers, the parsers'
// checks): with two arguments the three-argument one (OverloadResolver.Codegen.cs) without
// restrictions; with four, the resolver's IsCompatibleWith of the same shape.
public partial class OverloadResolver
{
	public bool IsAssignable(TypeReference target, TypeReference source)
	{
		return IsAssignable(target, source, null);
	}

	public bool IsAssignable(TypeReference target, TypeReference source, IList<TypeReference> genericArguments, bool allowWidening)
	{
		return IsCompatibleWith(target, source, genericArguments, allowWidening);
	}

	// The resolvers' name for InstantiateGenerics (same overloads).
	public TypeReference InstantiateType(TypeReference context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateGenerics(context, arguments, type);
	}

	public TypeReference InstantiateType(GenericInstance context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateGenerics(context, arguments, type);
	}

	public TypeReference InstantiateType(TypeReference context, TypeReference type)
	{
		return InstantiateGenerics(context, type);
	}

	/// <summary>The resolvers' name for Compare (the same arguments).</summary>
	public static bool TypesEqual(TypeReference left, TypeReference right, bool couldBeConstraint)
	{
		return Compare(left, right, couldBeConstraint);
	}

	/// <summary>The resolvers' name for InstantiateInterface (a generic type with its arguments).</summary>
	public GenericInstance InstantiateGeneric(TypeReference genericType, IList<TypeReference> arguments)
	{
		return InstantiateInterface(genericType, arguments);
	}
}
