using System.Collections.Generic;
namespace ڄ;

public partial class OverloadResolver
{
	/// <summary>
	/// True when a value of source can be assigned to target (target.IsCompatibleWith(source));
	/// the lookups of extension methods ask it for the first parameter's type.
	/// </summary>
	public bool IsAssignable(TypeReference target, TypeReference source, IList<TypeReference> restrictions)
	{
		return target.IsCompatibleWith(source, restrictions);
	}
}
