using System.Collections.Generic;
namespace ڄ;

// The aspect host's name for the structural type comparison (AspectBinding/CompilerHost.cs keys its
// wrapper cache by it).
public partial class OverloadResolver
{
	/// <summary>Compares two types structurally (Compare).</summary>
	public static bool TypesEqual(TypeReference left, TypeReference right, bool couldBeConstraint, IList<TypeReference> tags, bool allowReversedVariance)
	{
		return Compare(left, right, couldBeConstraint, tags, allowReversedVariance);
	}
}
