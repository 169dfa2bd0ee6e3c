namespace BranoMex.Prirara.VisualStudio.Utilities;

/// <summary>
/// An abstract method of a base type that "implement abstract members" redeclares: the
/// completion's member item (009's b.MemberInfo) for the method as the base type declares it, so
/// its code (a declaration and an implementation with an empty body) is the one the completion
/// list inserts.
/// </summary>
public class MissingMethodItem : b.MemberInfo
{
	public MissingMethodItem(MetaType baseType, ElementKey method, MonoPathProvider resolver)
		: base(baseType, new ڄ.MemberEntry(method), baseType, resolver)
	{
	}
}
