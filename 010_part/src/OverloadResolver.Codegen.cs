using System.Collections.Generic;
namespace CoreModel;

public partial class OverloadResolver
{
	/// <summary>
	/// True when a value of source can be assigned to target (IsCompatibleWith(target, source));
	/// the lookups of extension methods ask it for the first parameter's type.
	/// </summary>
	public bool IsAssignable(TypeReference target, TypeReference source, IList<TypeReference> restrictions)
	{
		return IsCompatibleWith(target, source, restrictions);
	}
}

public partial class OverloadResolver
{
	// The codegen files' names for the type comparison (Compare) and for a member's type seen
	// from its owner (InstantiateGenerics).
	public static bool IsSameType(TypeReference left, TypeReference right, bool couldBeConstraint)
	{
		return Compare(left, right, couldBeConstraint);
	}

	public static bool SameType(TypeReference left, TypeReference right, bool couldBeConstraint)
	{
		return Compare(left, right, couldBeConstraint);
	}

	public static bool IsSameType(TypeReference left, TypeReference right, bool couldBeConstraint, IList<TypeReference> tags, bool allowReversedVariance)
	{
		return Compare(left, right, couldBeConstraint, tags, allowReversedVariance);
	}

	// The emitters' static IsAssignable (a part loaded whole, an 'as' that passes the value
	// through): the structural comparison, as IsAssignableTo.
	public static bool IsAssignable(TypeReference left, TypeReference right, bool couldBeConstraint)
	{
		return Compare(left, right, couldBeConstraint);
	}

	public static bool IsAssignable(TypeReference left, TypeReference right, bool couldBeConstraint, IList<TypeReference> tags, bool allowReversedVariance)
	{
		return Compare(left, right, couldBeConstraint, tags, allowReversedVariance);
	}

	public TypeReference ResolveInContext(TypeReference owner, TypeReference type)
	{
		return InstantiateGenerics(owner, type);
	}

	/// <summary>FutureBridgeBuilder's name for InstantiateInterface (a generic type with its arguments).</summary>
	public GenericInstance MakeGenericType(TypeReference genericType, IList<TypeReference> arguments)
	{
		return InstantiateInterface(genericType, arguments);
	}

}
