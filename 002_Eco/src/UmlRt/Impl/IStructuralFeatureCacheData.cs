/*
 * Holds a member policy, typed as object, on the cache data of a structural feature.
 */
using Eco.UmlRt;

namespace Eco.UmlRt.Impl
{

	public interface  IStructuralFeatureCacheData
	{
		object MemberPolicy { get; set;}

	}		
}
