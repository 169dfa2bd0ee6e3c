/*
 * Receives cache entries for undo handling, either one structural-feature member or a whole object
 * at a locator.
 */
using Eco.Cache;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Services.Impl
{

	internal interface  IUndohandler
	{
		void HandleCacheMember(ICache cache, Locator locator, IStructuralFeature StructuralFeature);
		void HandleCacheObject(ICache cache, Locator locator, bool RegardAsExisting);

	}

}
