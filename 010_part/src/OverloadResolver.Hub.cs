using System.Collections.Generic;
namespace ڄ;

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
	/// The member's declaring type as type sees it: type itself, or the ancestor or interface of type
	/// (with type's generic arguments put in) whose definition declares the member; null when type
	/// does not reach it.
	/// </summary>
	public TypeReference GetMemberOwnerType(TypeReference type, MemberDefinition member)
	{
		TypeReference owner = member == null ? null : member.DeclaringType;
		if (owner == null)
			return null;
		return FindOwnerInstance(type, owner, 0);
	}

	TypeReference FindOwnerInstance(TypeReference type, TypeReference owner, int depth)
	{
		if (type == null || depth > 300)
			return null;
		TypeReference definition = type.Kind == TypeKind.GenericInstance ? ((GenericInstance)type).GenericType : type;
		if (definition == owner)
			return type;
		TypeReference found = definition.ParentType == null ? null : FindOwnerInstance(InstantiateGenerics(type, definition.ParentType), owner, depth + 1);
		if (found != null)
			return found;
		TypeReference[] interfaces = definition.Interfaces;
		for (int i = 0; interfaces != null && i < interfaces.Length; i++)
		{
			found = FindOwnerInstance(InstantiateGenerics(type, interfaces[i]), owner, depth + 1);
			if (found != null)
				return found;
		}
		return null;
	}
}
