/*
 * Builds an optimistic-locking precondition covering the objects named by the given locators.
 */
namespace Eco.Persistence {
	using Eco.Cache;
	using System.Collections.Generic;
	
	public interface IOptimisticLockHandler {
		OptimisticLockingPrecondition CreatePrecondition(IEnumerable<Locator> locators);
	}
	
}
