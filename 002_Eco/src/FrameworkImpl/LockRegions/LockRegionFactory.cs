/*
 * Declares the lock-region contracts. A region exposes its root class and locator, its definition,
 * its elements and its id. A factory returns the regions that affect a whole object, or a single
 * member of that object.
 */
namespace Eco.FrameworkImpl.LockRegions
{
	using System.Collections;
        using System.Collections.Generic;
	using Eco.Persistence;
	using Eco.Framework;
	using Eco.Services;
	using Eco.UmlRt;
	using Eco.Cache;

	public interface ILockRegion
	{
		IClass RootClass { get; }
		Locator RootLocator { get; }
		TBoldConcreteRegionDefinition Definition { get; }
		ICollection<TRegionElement> GetRegionElements();
		string RegionId { get; }
	}

	public interface IRegionFactory
	{
		ICollection<ILockRegion> GetRegionsForObject(Locator locator);
		ICollection<ILockRegion> GetRegionsForMember(Locator locator, IStructuralFeature structuralFeature);
	}
}
