namespace BranoMex.Prirara.VisualStudio.Utilities;

/// <summary>
/// An abstract method of a base type that "implement abstract members" redeclares: the
/// completion's member item (009's ParseTree.MemberInfo) for the method as the base type declares it, so
/// its code (a declaration and an implementation with an empty body) is the one the completion
/// list inserts.
/// </summary>
public class MissingMethodItem : ParseTree.MemberInfo
{
	public MissingMethodItem(MetaType baseType, ElementKey method, MonoPathProvider resolver)
		: base(baseType, new CoreModel.MemberEntry(method), baseType, resolver)
	{
	}
}

/// <summary>
/// An abstract property of a base type that "implement abstract members" redeclares, gathered
/// from its accessors (Getter, Setter): its code is the completion's member item's for the
/// property the accessors belong to (the declaring type's GetPropertyForMethod).
/// </summary>
public class MissingPropertyItem : ParseTree.MemberCodeProvider
{
	public ElementKey Getter;
	public ElementKey Setter;

	/// <summary>Whether the accessor belongs to the same property as the one this item holds.</summary>
	public bool Accepts(ElementKey accessor)
	{
		ElementKey held = Getter ?? Setter;
		if (held == null || accessor == null)
			return held == null;
		MetaType type = held.DeclaringType;
		return type != null && type == accessor.DeclaringType && type.GetPropertyForMethod(held) == type.GetPropertyForMethod(accessor);
	}

	/// <summary>The item's description: the property's name.</summary>
	protected override string IntGetDescription()
	{
		return Name;
	}

	public override Configuration.ParseOptions[] GetMemberCode(string name)
	{
		ElementKey accessor = Getter ?? Setter;
		MetaType type = accessor == null ? null : accessor.DeclaringType;
		CoreModel.MemberDefinition property = type == null ? null : type.GetPropertyForMethod(accessor) as CoreModel.MemberDefinition;
		if (!(property is CoreModel.IPropertyElement))
			return null;
		return new ParseTree.MemberInfo(type, new CoreModel.MemberEntry(property), type, null).GetMemberCode(name);
	}
}
