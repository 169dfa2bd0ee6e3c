using System.Collections.Generic;
namespace CoreModel;

// The names the member resolvers and TypeSynthesizer call on the project (project.GetMemberOwnerType,
// context.Host.SubstituteType).
public partial class OverloadResolver
{
	/// <summary>A type with the generic arguments of its context put in (InstantiateType), as TypeSynthesizer names it.</summary>
	public TypeReference SubstituteType(TypeReference context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateType(context, arguments, type);
	}

	/// <summary>
	/// The member's declaring type as type sees it: for a generic declaring type the instance of
	/// it that type derives from or implements (FindGenericInstance), otherwise the declaring type
	/// itself when type reaches it; null when type does not.
	/// </summary>
	public TypeReference GetMemberOwnerType(TypeReference type, MemberDefinition member)
	{
		TypeReference owner = member == null ? null : member.DeclaringType;
		if (owner == null || type == null)
			return null;
		GenericInstance instance = FindGenericInstance(owner, type);
		if (instance != null)
			return instance;
		return type == owner || owner.IsCompatibleWith(type, null) ? owner : null;
	}

	/// <summary>The instance of the generic type genericType that type derives from or implements (FindGenericInstance), as TypeResolver names it.</summary>
	public TypeReference FindAncestorInstance(TypeReference type, TypeReference genericType)
	{
		return FindGenericInstance(genericType, type);
	}

	/// <summary>
	/// Matches an anonymous method's result type against the delegate's (IsCompatibleWith), so
	/// the generic arguments still open in typeParameters are inferred from the result too, as
	/// ReferenceResolver calls it after binding the body; a missing result matches a missing one only.
	/// </summary>
	public bool CheckResultType(TypeReference expected, TypeReference actual, IList<TypeReference> typeParameters)
	{
		if (expected == null || actual == null)
			return expected == actual;
		return IsCompatibleWith(expected, actual, typeParameters);
	}

	/// <summary>A call's result type seen from context with the call's generic arguments put in (InstantiateType), as the parsers name it.</summary>
	public TypeReference InstantiateResultType(TypeReference context, IList<TypeReference> arguments, TypeReference type)
	{
		return InstantiateType(context, arguments, type);
	}

	/// <summary>An interface type (a generic instance type implements) seen from type (InstantiateType), as ExpressionParser2 names it.</summary>
	public TypeReference FindImplementedInterface(TypeReference type, IList<TypeReference> arguments, TypeReference interfaceType)
	{
		return InstantiateType(type, arguments, interfaceType);
	}

	/// <summary>
	/// The type a member is reached on from a receiver type (GetMemberOwnerType); with no receiver,
	/// or one that does not reach the member, the member's declaring type.
	/// </summary>
	public TypeReference ResolveDeclaringType(TypeReference type, SymbolOwner member)
	{
		return ResolveDeclaringType(type, member as MemberDefinition);
	}

	public TypeReference ResolveDeclaringType(TypeReference type, MemberDefinition member)
	{
		if (member == null)
			return type;
		return GetMemberOwnerType(type ?? member.DeclaringType, member) ?? member.DeclaringType;
	}
}
