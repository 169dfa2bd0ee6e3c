/*
 * Builds the optimistic locking precondition for a set of objects and finds dirty objects that
 * must join an update because they share lock regions. CreatePrecondition first records, per
 * object, fetched member values or a timestamp according to its class's locking mode, plus entries
 * for not-new targets of changed single links. Then, when a region factory is set, it gathers
 * regions touched by modified members and by the other ends of changed single links, expands them,
 * and stores fetched values for their elements. EnsureEnclosure reuses the same region gathering
 * to add dirty region objects to an enclosure list. Every cache, region and representation lookup
 * goes through the four properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.Persistence;
using Eco.FrameworkImpl.LockRegions;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Framework;
using Eco.Cache;
using ExistenceState = Eco.Cache.ExistenceState;

namespace Eco.FrameworkImpl.OptimisticLocking {
	public class OptimisticLockHandler : EcoSpacePartWithTypeSystem, IOptimisticLockHandler {
		private ICache m_Cache = null;

		private IRegionFactory m_RegionFactory = null;

		private IPersistenceHandler m_PersistenceHandler = null;

		private IObjectRepresentationProvider m_ObjectRepresentationProvider = null;

		public OptimisticLockHandler(IEcoTypeSystem typeSystem) : base (typeSystem) {
		}

		public IPersistenceHandler PersistenceHandler {
			get {
				return m_PersistenceHandler;
			}
			set {
				m_PersistenceHandler = value;
			}
		}

		public IRegionFactory RegionFactory {
			get {
				return m_RegionFactory;
			}
			set {
				m_RegionFactory = value;
			}
		}

		public IObjectRepresentationProvider ObjectRepresentationProvider {
			get {
				return m_ObjectRepresentationProvider;
			}
			set {
				m_ObjectRepresentationProvider = value;
			}
		}

		public ICache Cache {
			get {
				return m_Cache;
			}
			set {
				m_Cache = value;
			}
		}

		/// <summary>
		/// Returns null instead of an empty precondition when nothing contributed a lock, for
		/// example when every object is new or has locking off.
		/// </summary>
		public OptimisticLockingPrecondition CreatePrecondition(IEnumerable<Locator> locators) {
			OptimisticLockingPrecondition preCondition = new OptimisticLockingPrecondition();
			RetrieveOptimisticLockingvalues(locators, preCondition);
			// Region locks are optional; without a factory only the per-object values gathered
			// above are used.
			if (RegionFactory != null)
			AddOptimisticRegionLocks(locators, preCondition);
			if (!preCondition.HasOptimisticLocks)
			return null;
			return preCondition;
		}

		/// <summary>
		/// The order matters: regions are collected first, then expanded, and values are read only
		/// from the expanded set.
		/// </summary>
		private void AddOptimisticRegionLocks(IEnumerable<Locator> locators, OptimisticLockingPrecondition preCondition) {
			TBoldRegionLookup Regions = new TBoldRegionLookup();
			TBoldRegionExpander RegionExpander = new TBoldRegionExpander(TypeSystem);
			// Retrieve Locks
			GetRegionsForDirtyOtherEnds(locators, Regions);
			GetRegionsForDirtyMembersInList(locators, Regions);
			// Expand Locks
			RegionExpander.ExpandRegionEnclosure(Regions, PersistenceHandler, Cache);
			// Get LockingValues
			GetLockingValuesForRegions(Regions, preCondition);
		}

		/// <summary>
		/// For each modified, non-derived single association end, regions are collected on the
		/// remote side for the previously fetched target and, when it differs, for the current one.
		/// This covers both the object losing the link and the one gaining it. With no fetched
		/// target, only the current one is used.
		/// </summary>
		private void GetRegionsForDirtyOtherEnds(IEnumerable<Locator> locators, TBoldRegionLookup regions) {
			foreach (Locator loc in locators) {
				foreach (IStructuralFeature sf in ((IFeaturedType)Cache.GetUmlClass(loc)).AllStructuralFeatures) {
					if (!sf.IsDerived && Cache.GetMemberPersistenceState(loc, sf) == PersistenceState.Modified && sf.FeatureType == FeatureType.AssociationEnd && sf.Multiplicity.IsSingle) {
						Locator remoteLoc = Cache.GetFetchedValue(loc, sf) as Locator;
						if (remoteLoc != null) {
							GetRegionsForRemoteMember(remoteLoc, regions, sf as IAssociationEnd);
							Locator currentLoc = Cache.GetCurrentValue(loc, sf) as Locator;
							if (!remoteLoc.Equals(currentLoc))
							GetRegionsForRemoteMember(currentLoc, regions, sf as IAssociationEnd);
						} else
						GetRegionsForRemoteMember(Cache.GetCurrentValue(loc, sf) as Locator, regions, sf as IAssociationEnd);
					}
				}
			}
		}

		/// <summary>
		/// A datablock entry is ensured for each element that is not new. Then, for each unmodified
		/// member that can have an old value, the entry stores either the object's timestamp (for
		/// members stored in the object of a timestamp-locked class) or the fetched value at the
		/// member's index. New objects get nothing, since there is no database value to compare.
		/// </summary>
		private void GetLockingValuesForRegion(ILockRegion region, OptimisticLockingPrecondition preCondition) {
			foreach (TRegionElement regionElement in region.GetRegionElements()) {
				bool isNewObject = IsNewObject(regionElement.MyLocator);
				if (!isNewObject)
				preCondition.Datablock.GetEnsuredObjectContents(Cache.GetIdByLocator(regionElement.MyLocator));
				foreach (IStructuralFeature sf in regionElement.Members) {
					if (!isNewObject && sf.CanHaveOldValue && Cache.GetMemberPersistenceState(regionElement.MyLocator, sf) != PersistenceState.Modified) {
						var ObjectId = Cache.GetIdByLocator(regionElement.MyLocator);
						if (sf.IsStoredInObject && Cache.GetUmlClass(regionElement.MyLocator).OptimisticLockingMode == OptimisticLockingMode.TimeStamp) {
							preCondition.Datablock.GetEnsuredObjectContents(ObjectId).Timestamp = Cache.GetTimestamp(regionElement.MyLocator);
						} else {
							// handle storage of fetched values
							preCondition.Datablock.GetEnsuredObjectContents(ObjectId).SetMember(sf.IndexInAllStructuralFeatures, Cache.GetFetchedValue(regionElement.MyLocator, sf));
						}
					}
				}
			}
		}

		private void GetLockingValuesForRegions(TBoldRegionLookup regions, OptimisticLockingPrecondition preCondition) {
			foreach (ILockRegion region in regions.GetRegions(false))
			GetLockingValuesForRegion(region, preCondition);
		}

		private void GetRegionsForDirtyMembersInList(IEnumerable objectList, TBoldRegionLookup regions) {
			foreach (Locator loc in objectList) {
				GetRegionsForDirtyMembers(loc, regions);
			}
		}

		private void GetRegionsForObject(Locator locator, TBoldRegionLookup regions) {
			foreach (ILockRegion region in RegionFactory.GetRegionsForObject(locator)) {
				// AddIfKeyNotPresent keeps each region once even when several objects or members
				// map to it.
				regions.AddIfKeyNotPresent(region);
			}
		}

		private void GetRegionsForMember(Locator locator, IStructuralFeature StructuralFeature, TBoldRegionLookup regions) {
			foreach (ILockRegion region in RegionFactory.GetRegionsForMember(locator, StructuralFeature)) {
				regions.AddIfKeyNotPresent(region);
			}
		}

		/// <summary>
		/// Runs in two passes per object. The first ensures an entry for the current target of each
		/// modified, persistent, in-object single link whose target is not new. The second runs
		/// only for stored objects with locking on, records fetched values of members that can have
		/// old values according to the mode, and finally adds the timestamp in TimeStamp mode.
		/// </summary>
		private void RetrieveOptimisticLockingvalues(IEnumerable<Locator> objectList, OptimisticLockingPrecondition preCondition) {
			foreach (Locator loc in objectList) {
				IClass umlClass = Cache.GetUmlClass(loc);
				OptimisticLockingMode mode = umlClass.OptimisticLockingMode;
				// Retrieve values for "other end" of links to claim them with lock.
				foreach (object o in ((IFeaturedType)umlClass).AllStructuralFeatures) {
					IStructuralFeature sf = (IStructuralFeature)o;
					if (sf.FeatureType == FeatureType.AssociationEnd) {
						if (sf.Multiplicity.IsSingle && sf.Persistent && sf.IsStoredInObject && Cache.GetMemberPersistenceState(loc, sf) == PersistenceState.Modified) {
							Locator remoteLoc = Cache.GetCurrentValue(loc, sf) as Locator;
							if ((remoteLoc != null) && (!IsNewObject(remoteLoc))) {
								// The returned contents are not used; the call matters only
								// because it adds the remote id to the datablock.
								ObjectContents toCheckContents = preCondition.Datablock.GetEnsuredObjectContents(Cache.GetIdByLocator(remoteLoc));
							}
						}
					}
				}
				// Retrieve values for ObjectState and stored member variables.
				ObjectContents contents = null;
				ObjectId objectId = Cache.GetIdByLocator(loc);
				if ((!IsNewObject(loc)) && (mode != OptimisticLockingMode.Off)) {
					foreach (object o in ((IFeaturedType)umlClass).AllStructuralFeatures) {
						IStructuralFeature sf = (IStructuralFeature)o;
						if (sf.CanHaveOldValue) {
							object oldValue = null;
							// Only interesting to check on storage for single memberstructures
							IAssociationEnd assocEnd = sf as IAssociationEnd;
							// In the first attempt, a value is taken only when the cache already
							// holds a fetched value for the member.
							if ((mode == OptimisticLockingMode.AllMembers
							|| mode == OptimisticLockingMode.ModifiedMembers
							|| sf.EncouragesOptimisticLockingOnDeletedOnly)
							&& Cache.GetMemberHasFetchedValue(loc, sf))
							oldValue = DataBlockConverter.GetDatablockFetchedValue(Cache, loc, sf);
							// Second attempt, for unmodified (Current) members still without a
							// value. AllMembers mode, a deleted object under ModifiedMembers, or a
							// member that encourages delete-only locking read the fetched value
							// without the GetMemberHasFetchedValue check.
							if (oldValue == null && Cache.GetMemberPersistenceState(loc, sf) == PersistenceState.Current) {
								// if losing old value that points to something, object must be free!
								if ((mode == OptimisticLockingMode.ModifiedMembers && Cache.GetExistenceState(loc) == ExistenceState.Deleted)
								|| ((mode == OptimisticLockingMode.AllMembers))
								|| (sf.EncouragesOptimisticLockingOnDeletedOnly))
								oldValue = DataBlockConverter.GetDatablockFetchedValue(Cache, loc, sf);
							}
							// If we don't care whether object have been deleted, we don't store oldValues for links.
							if (oldValue != null && sf.EncouragesOptimisticLockingOnDeletedOnly && Cache.GetExistenceState(loc) != ExistenceState.Deleted) {
								oldValue = null;
							}
							// Indirect links don't roundtrip, make sure that we retrieve all content every time.
							if ((oldValue != null) && sf.FeatureType == FeatureType.AssociationEnd && sf.Multiplicity.IsSingle && assocEnd.AssociationEndKind == AssociationEndKind.InnerLink) {
								// The object still gets a datablock entry even though the inner
								// link's value is dropped.
								contents = preCondition.Datablock.GetEnsuredObjectContents(objectId);
								oldValue = null;
							}
							if (!IsNewObject(loc) && (oldValue != null)) {
								if (contents == null) {
									contents = preCondition.Datablock.GetEnsuredObjectContents(objectId);
								}
								contents.SetMember(sf.IndexInAllStructuralFeatures, oldValue);
							}
							// For a changed normal single link stored here, the new target gets an
							// entry. If the opposite end is single and held on the target's side,
							// its fetched value is also stored, so the target's old back-link is
							// checked.
							if (sf.FeatureType == FeatureType.AssociationEnd && sf.Multiplicity.IsSingle && sf.IsStoredInObject) {
								if (assocEnd.AssociationEndKind == AssociationEndKind.Normal && Cache.GetMemberPersistenceState(loc, sf) == PersistenceState.Modified) {
									Locator remoteLoc = Cache.GetCurrentValue(loc, sf) as Locator;
									if ((remoteLoc != null) && (!IsNewObject(remoteLoc))) {
										ObjectId remoteObjectId = Cache.GetIdByLocator(remoteLoc);
										ObjectContents toCheckContents = preCondition.Datablock.GetEnsuredObjectContents(remoteObjectId);
										// Only check oldValue on RoleB if single multiplicity
										if (assocEnd.OppositeEnd.Multiplicity.IsSingle && !assocEnd.OppositeEnd.IsStoredInObject) {
											// Not allowed to trig access to member,
											// then we will create new access to unmodified object! ( in multi assoc )
											if (Cache.GetMemberHasFetchedValue(remoteLoc, assocEnd.OppositeEnd)) {
												oldValue = DataBlockConverter.GetDatablockFetchedValue(Cache, remoteLoc, assocEnd.OppositeEnd);
												toCheckContents.SetMember(assocEnd.OppositeEnd.IndexInAllStructuralFeatures, oldValue);
											}
										}
									}
								}
							}
						}
					}
					// In TimeStamp mode the timestamp is added even when no member value was
					// recorded for the object.
					if (!IsNewObject(loc) && (mode == OptimisticLockingMode.TimeStamp)) {
						if (contents == null)
						contents = preCondition.Datablock.GetEnsuredObjectContents(objectId);
						contents.Timestamp = Cache.GetTimestamp(loc);
					}
				}
			}
		}

		// fetchedValues for a member may have changed
		// either locator == null --- nothing to do!
		// or member has new fetched value, or is deleted.  Either way, need to lock other end in case
		// remote object is the object loosing the link.
		// Or the remote object have got a new value at this member.
		private void GetRegionsForRemoteMember(Locator loc, TBoldRegionLookup regions, IAssociationEnd owningAssociationEnd) {
			// A null target means there was no link on that side before or after the change, so
			// nothing needs locking.
			if (loc == null) return;
			IStructuralFeature PointsBackTo;
			// The back-pointing member is looked up in the remote object's class features. An
			// inner link uses the index of the opposite end's main association end, and other
			// kinds use the opposite end's own index.
			if (owningAssociationEnd.AssociationEndKind == AssociationEndKind.InnerLink)
			PointsBackTo = ((IFeaturedType)Cache.GetUmlClass(loc)).AllStructuralFeatures[owningAssociationEnd.OppositeEnd.MainAssociationEnd.IndexInAllStructuralFeatures];
			else
			PointsBackTo = ((IFeaturedType)Cache.GetUmlClass(loc)).AllStructuralFeatures[owningAssociationEnd.OppositeEnd.IndexInAllStructuralFeatures];
			// There is no old value in the DB if new object, so don't check on it. Take care of when it is
			// read later!
			if (Cache.GetMemberPersistenceState(loc, PointsBackTo) == PersistenceState.Modified)
			return;
			// Regions are requested for the opposite end; the member found above only decides
			// whether to skip.
			GetRegionsForMember(loc, owningAssociationEnd.OppositeEnd, regions);
		}
		#region Enclosure

		/// <summary>
		/// Collects regions for the locator's modified object and members, expands parent regions
		/// and then subregions with one shared AllreadyHandled lookup, and adds dirty objects from
		/// both new sets. ListIsEnclosure is only ever cleared here, never set. With ValidateOnly
		/// the list stays unchanged and only the flag reports objects that are missing.
		/// </summary>
		public void EnsureEnclosure(Locator aLocator, IObjectList Enclosure, bool ValidateOnly, ref bool ListIsEnclosure) {
			if (RegionFactory != null) {
				TBoldRegionLookup Regions = new TBoldRegionLookup();
				TBoldRegionExpander RegionExpander = new TBoldRegionExpander(TypeSystem);
				TBoldRegionLookup AllreadyHandled = new TBoldRegionLookup();
				GetRegionsForDirtyMembers(aLocator, Regions);
				RegionExpander.ExpandParentRegions(Regions, AllreadyHandled, AllreadyHandled, PersistenceHandler);
				RegionExpander.ExpandSubregions(RegionExpander.NewParentRegions, AllreadyHandled, PersistenceHandler, Cache);
				AddRegionsObjectsToEnclosure(RegionExpander.NewParentRegions, Enclosure, ValidateOnly, ref ListIsEnclosure);
				AddRegionsObjectsToEnclosure(RegionExpander.NewSubRegions, Enclosure, ValidateOnly, ref ListIsEnclosure);
			}
		}

		/// <summary>
		/// A modified object contributes its object-level regions, and each modified non-derived
		/// member adds its member regions.
		/// </summary>
		private void GetRegionsForDirtyMembers(Locator aLocator, TBoldRegionLookup Regions) {
			if (Cache.GetPersistenceState(aLocator) == PersistenceState.Modified)
			GetRegionsForObject(aLocator, Regions);
			foreach (IStructuralFeature sf in ((IFeaturedType)Cache.GetUmlClass(aLocator)).AllStructuralFeatures) {
				if ((!sf.IsDerived) && Cache.GetMemberPersistenceState(aLocator, sf) == PersistenceState.Modified)
				GetRegionsForMember(aLocator, sf, Regions);
			}
		}

		private void AddRegionObjectsToEnclosure(ILockRegion Region, IObjectList Enclosure, bool ValidateOnly, ref bool ListIsEnclosure) {
			foreach (TRegionElement regionEl in Region.GetRegionElements()) {
				IObjectInstance objectInstance = ObjectRepresentationProvider.IObjectForLocator(regionEl.MyLocator);
				// Only dirty objects not yet in the list count, and each one clears
				// ListIsEnclosure even when ValidateOnly leaves the list untouched.
				if (Cache.IsDirty(regionEl.MyLocator) && (!Enclosure.Contains(objectInstance))) {
					if (!ValidateOnly) {
						Enclosure.Add(objectInstance);
					}
					ListIsEnclosure = false;
				}
			}
		}

		private void AddRegionsObjectsToEnclosure(TBoldRegionLookup Regions, IObjectList Enclosure, bool ValidateOnly, ref bool ListIsEnclosure) {
			foreach (ILockRegion region in Regions.GetRegions(false)) {
				AddRegionObjectsToEnclosure(region, Enclosure, ValidateOnly, ref ListIsEnclosure);
			}
		}

		/// <summary>
		/// An object counts as new if it is changed (Modified) and Existing, so not stored yet, or if
		/// its persistence state is Transient; either way there is no database value to check.
		/// </summary>
		private bool IsNewObject(Locator Loc) {
			bool result;
			// For example, a Modified object that is Deleted is not new, because its database
			// state still exists and must be checked.
			if (Cache.GetPersistenceState(Loc) == PersistenceState.Modified) {
				result = Cache.GetExistenceState(Loc) == ExistenceState.Existing;
			}
			else
			result = (Cache.GetPersistenceState(Loc) == PersistenceState.Transient);
			return result;
		}
		#endregion


		protected override void DoActivate() {
			EnsurePropertySet(PersistenceHandler, "PersistenceHandler");
			EnsurePropertySet(RegionFactory, "RegionFactory");
			EnsurePropertySet(Cache, "Cache");
			EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
		}
	}
}
