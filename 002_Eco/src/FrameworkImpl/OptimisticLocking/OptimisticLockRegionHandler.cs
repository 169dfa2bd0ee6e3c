/*
 * Declares an internal class with only an empty constructor, holding no state or behaviour.
 */
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Persistence;
using Eco.FrameworkImpl.LockRegions;
using Eco.UmlRt;
using Eco.Framework;

namespace Eco.FrameworkImpl.OptimisticLocking
{
	internal class OptimisticLockRegionHandler {
		public OptimisticLockRegionHandler() {
		}
	}
}
