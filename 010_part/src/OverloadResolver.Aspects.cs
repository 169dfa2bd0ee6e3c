using System.Collections.Generic;
namespace CoreModel;

// The aspect host's name for the structural type comparison (AspectBinding/CompilerHost.cs keys its
// wrapper cache by it).
public partial class OverloadResolver
{
	/// <summary>Compares two types structurally (Compare).</summary>
	public static bool TypesEqual(TypeReference left, TypeReference right, bool couldBeConstraint, IList<TypeReference> tags, bool allowReversedVariance)
	{
		return Compare(left, right, couldBeConstraint, tags, allowReversedVariance);
	}

	/// <summary>A type with the generic arguments of a call and of its receiver's type put in (InstantiateType), as the aspect host names it.</summary>
	public TypeReference SubstituteGenericParameters(TypeReference context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateType(context, arguments, type);
	}

	/// <summary>The same as SubstituteGenericParameters, as MemberResolver3 names it.</summary>
	public TypeReference SubstituteGenericArguments(TypeReference context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateType(context, arguments, type);
	}

	/// <summary>Whether a value of source can be assigned to target (IsCompatibleWith), as MemberResolver3 names it.</summary>
	public bool IsAssignableTo(TypeReference target, TypeReference source, IList<TypeReference> genericArguments, bool allowWidening)
	{
		return IsCompatibleWith(target, source, genericArguments, allowWidening);
	}
}
