/*
 * Connects an object cache to a persistence mapper. It loads objects and members from the store
 * into the cache, writes changed objects back, and pulls changes made elsewhere so the change
 * handler can mark stale members. Reads go through Fetch, which sends only the ids that still need
 * loading and passes the resulting datablock to the fetch handler; FetchLinksWithObjects builds on
 * Fetch, while the condition queries call the mapper directly. Writes go through
 * UpdateDatabaseWithList, which packs members with BuildBlockForUpdate, sends them with an
 * optional optimistic-lock precondition and leaves the cache bookkeeping to UpdateResultHandler.
 * Activation checks that Cache and ChangeHandler are set and resets the save timestamp and sync
 * flag.
 */
using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Persistence;
using Eco.Exceptions;
using Eco.Handles;
using Eco.Services;
using Eco;

namespace Eco.Framework.DefaultImpl
{
  /// <summary>
  /// Implements the IPersistanceHandler interface.
  /// </summary>
  public class PersistenceHandlerImpl
    : EcoSpacePartWithTypeSystem, IPersistenceHandler
  {

    public IPersistenceMapper PersistenceMapper
    {
      get
      {
        return m_PMapper;
      }
      set
      {
        m_PMapper = value;
      }
    }


    public IOptimisticLockHandler OptimisticLockHandler
    {
      get
      {
        return m_OptimisticLockHandler;
      }
      set
      {
        m_OptimisticLockHandler = value;
      }
    }


    public bool UpdateWholeObjects
    {
      get
      {
        return m_UpdateWholeObjects;
      }
      set
      {
        m_UpdateWholeObjects = value;
      }
    }


    public ICache Cache
    {
      get
      {
        return m_Cache;
      }
      set
      {
        m_Cache = value;
      }
    }


    public IChangeHandler ChangeHandler
    {
      get
      {
        return m_ChangeHandler;
      }
      set
      {
        m_ChangeHandler = value;
      }
    }

    public event LocatorArrayEventHandler ObjectsUpdated;

    public IFetchHandler FetchHandler
    {
      get
      {
        return m_FetchHandler;
      }
      set
      {
        m_FetchHandler = value;
      }
    }

    // cache
    private ICache m_Cache = null;
    /// <summary>
    /// Mapper timestamp from the last UpdateDatabaseWithList call, exposed as MaxSavedVersion; -1
    /// until a save happens after activation.
    /// </summary>
    private int m_TimeStampOfLatestUpdate = -1;

    private bool m_SupportsSync = false;
    /// <summary>
    /// Guards the lazy computation of m_SupportsSync; once it is set, assigning a different
    /// PersistenceMapper does not change SupportsSync.
    /// </summary>
    private bool m_SupportsSyncInit = false;
    private IPersistenceMapper m_PMapper = null;
    private bool m_UpdateWholeObjects = false;
    private IOptimisticLockHandler m_OptimisticLockHandler = null;
    private IChangeHandler m_ChangeHandler = null;

    /// <summary>
    /// Set once the change handler's starting version has been taken from the mapper; cleared on
    /// activation so the next load, query or save takes it again.
    /// </summary>
    private bool m_FirstCurrentEnsured = false;
    private IFetchHandler m_FetchHandler = null;

    public PersistenceHandlerImpl(Eco.UmlRt.IEcoTypeSystem TypeSystem)
      : base(TypeSystem)
    {
    }

    ///<summary>See ArrayCacheController.FetchLinksWithObjects</summary>
    public ICollection<Locator> FetchLinksWithObjects(ICollection<Locator> objects, IAssociationEnd assocEnd)
    {
      // Without a mapper there is nothing to load, so an empty list comes back; an empty input
      // also returns early.
      if (!IsPersistent || objects.Count == 0)
        return new List<Locator>();

      {
        // Dictionary used as a set: each key maps to itself, so duplicate locators collapse into
        // one entry.
        Dictionary<Locator, Locator> hs = new Dictionary<Locator, Locator>();

        // Fetch objects
        Fetch(objects, new int[] { }, FetchStrategy.FetchObjects);

        // Fill out our hashset with the objects that haven't got its "normal" members fetched
        // and that is unfetched.
        if (assocEnd.IsDerived)
          throw new InvalidOperationException(HandlesStringRes.sMemberIsDerived);

        // Only link ends that are persisted but not stored in the object itself need a separate
        // member fetch; members stored in the object come with the object fetch above.
        if (!assocEnd.IsStoredInObject && assocEnd.Persistent && assocEnd.AssociationEndKind == AssociationEndKind.Normal)
        {
          // Collects the owners whose link member is still Invalid in the cache, so the member
          // fetch covers only those.
          foreach (Locator l in objects)
            if (Cache.GetMemberPersistenceState(l, assocEnd) == PersistenceState.Invalid)
              hs[l] = l;

          if (hs.Count > 0)
          {
            if (assocEnd.Type_.SubTypes.Count > 0)
              Fetch(hs.Keys, new int[] { assocEnd.IndexInAllStructuralFeatures }, FetchStrategy.FetchObjects);
            else
              Fetch(hs.Keys, new int[] { assocEnd.IndexInAllStructuralFeatures }, FetchStrategy.FetchObjects);
          }
        }
        // The set is reused to gather link targets that still need their default members.
        hs = new Dictionary<Locator, Locator>();

        Dictionary<Locator, Locator> ResultList = new Dictionary<Locator, Locator>(); ;
        // Each owner's link value is read from the cache: a collection when the end's upper
        // multiplicity exceeds 1, otherwise a single locator that may be null. For example, two
        // owners that both point at object X yield one X in the result.
        foreach (Locator l in objects)
        {
          if (assocEnd.Multiplicity.Upper > 1)
          {
            foreach (Locator o in Cache.GetCurrentValue(l, assocEnd) as System.Collections.ICollection)
            {
              // Targets whose default members are not loaded are gathered for one batched fetch
              // after the loop.
              if (!Cache.IsDefaultFetched(o))
                hs[o] = o;
              ResultList[o] = o;
            }
          }
          else
          {
            Locator o = Cache.GetCurrentValue(l, assocEnd) as Locator;
            if (o != null)
            {
              if (!Cache.IsDefaultFetched(o))
                hs[o] = o;
              ResultList[o] = o;
            }
          }
        }

        // fetch objects
        if (hs.Count > 0)
          Fetch(hs.Keys, new int[] { }, FetchStrategy.FetchObjects);
        // Result is the distinct link targets across all owners.
        return ResultList.Keys;
      }
    }

    ///<summary>Fetches a list of objects from persistent store</summary>
    public ICollection<Locator> GetAllWithCondition(Eco.Persistence.AbstractCondition Condition, int MaxAnswers, int Offset)
    {
      ICollection<Locator> res = new List<Locator>();
      if (PersistenceMapper == null)
        throw new InvalidOperationException(HandlesStringRes.sNoPersistenceControllerAvailable);

      // Takes the change handler's starting sync version before the first query, so later
      // RetrieveChanges calls count from that version.
      EnsureFirstCurrentToSyncVersion();

      ObjectIdList idList;
      PersistenceMapper.FetchIDListWithCondition(Condition, out idList, MaxAnswers, Offset);

      foreach (ObjectId ObjId in idList)
      {
        // Each returned id gets a locator in the cache, created if needed; objects already marked
        // Deleted in the cache are left out of the result.
        Locator l = Cache.GetEnsuredLocatorById(ObjId);
        if (Cache.GetExistenceState(l) != Eco.Cache.ExistenceState.Deleted)
          res.Add(l);
      }
      return res;
    }

    ///<summary>Fetches a list of objects from persistent store</summary>
    public Datablock GetValueWithCondition(Eco.Persistence.AbstractCondition Condition, int MaxAnswers, int Offset)
    {
      if (PersistenceMapper == null)
        throw new InvalidOperationException(HandlesStringRes.sNoPersistenceControllerAvailable);

      EnsureFirstCurrentToSyncVersion();

      Datablock datablock;
      // The datablock is returned to the caller as it comes from the mapper; this method does not
      // apply it to the cache.
      PersistenceMapper.FetchDatablockWithCondition(Condition, out datablock, MaxAnswers, Offset);

      return datablock;
    }


    public void UpdateDatabaseWithList(ICollection<Locator> LocatorsToUpdate)
    {
      // An empty list sends nothing to the mapper and does not raise ObjectsUpdated.
      if (LocatorsToUpdate.Count == 0)
        return;

      // Check that all objects are from the same cache and persistent.
      foreach (Locator l in LocatorsToUpdate)
      {
        // Any null, foreign or transient locator aborts the whole call before anything is sent.
        if (l == null)
          throw new InvalidOperationException(HandlesStringRes.sListContainsNullLocator);
        if (!Cache.Contains(l))
          throw new InvalidOperationException(HandlesStringRes.sForeignObjectsInUpdateDatabase);
        if (!Cache.IsPersistent(l))
          throw new InvalidOperationException(HandlesStringRes.sCantUpdateTransientObject);
      }

      EnsureFirstCurrentToSyncVersion();

      // With no lock handler set, the update is sent without a precondition.
      OptimisticLockingPrecondition precondition = OptimisticLockHandler == null ? null : OptimisticLockHandler.CreatePrecondition(LocatorsToUpdate);

      // Check exist states by calling Update for the blocks.
      IdTranslationList translationList;
      UpdateResult updResult;
      SyncVersion syncVersion;

      // The block holds only modified members unless UpdateWholeObjects is set, and save actions
      // are honoured because ignoreSaveAction is false. The mapper writes the new timestamp
      // directly into m_TimeStampOfLatestUpdate.
      PersistenceMapper.Update(BuildBlockForUpdate(Cache, LocatorsToUpdate, UpdateWholeObjects, false), precondition, out translationList,
        out m_TimeStampOfLatestUpdate, out syncVersion, out updResult);

      // The version produced by this save is registered as ignored, and RetrieveChanges passes the
      // ignored versions to the mapper when asking for changes.
      if (SupportsSync && syncVersion != null && syncVersion != SyncVersion.None)
        ChangeHandler.IgnoreVersion(syncVersion);

      // Timestamps, id translations, member states and deletions are applied by
      // UpdateResultHandler. A failed update makes it throw, so ObjectsUpdated is raised only
      // after a successful update.
      UpdateResultHandler resultHandler = new UpdateResultHandler(Cache, ChangeHandler);
      resultHandler.HandleUpdateResult(LocatorsToUpdate, translationList, updResult);

      if (ObjectsUpdated != null)
        ObjectsUpdated(this, new LocatorCollectionEventArgs(LocatorsToUpdate));
    }

    ///<summary>Version number corresponding to most recently saved changeset</summary>
    public int MaxSavedVersion
    {
      get
      {
        return m_TimeStampOfLatestUpdate;
      }
    }

    ///<summary>Returns an approximate time stamp for a version.</summary>
    public DateTime TimeForVersion(int version)
    {
      // Both version lookups need a mapper and throw instead of returning a default.
      if (PersistenceMapper == null)
        throw new InvalidOperationException(HandlesStringRes.sCantAccessVersionInfoWithoutAPersistenceMapper);
      DateTime res;
      PersistenceMapper.TimeForVersion(version, out res);
      return res;
    }

    ///<summary>
    ///Returns the version approximately corresponding to a time stamp.
    ///The version will be one of those actually present in the database, but may not be
    ///the highest one for the given time stamp.
    ///</summary>
    public int VersionAtTime(DateTime clockTime)
    {
      if (PersistenceMapper == null)
        throw new InvalidOperationException(HandlesStringRes.sCantAccessVersionInfoWithoutAPersistenceMapper);
      int res;
      PersistenceMapper.VersionForTime(clockTime, out res);
      return res;
    }

    ///<summary>Creates a datablock with the objects that should be saved during an update.</summary>
    public static Datablock BuildBlockForUpdate(ICache cache, ICollection<Locator> locatorList, bool updateWholeObjects,
      bool ignoreSaveAction)
    {
      ObjectId idOfAssocTarget;
      // Static so it works on any cache passed in; the block gets one ObjectContents per locator,
      // keyed by the locator's id.
      Datablock res = new Datablock();
      foreach (Locator locator in locatorList)
      { // For all objects to save.
        ObjectId objectId = cache.GetIdByLocator(locator);
        ObjectContents objectContent = res.GetEnsuredObjectContents(objectId);
        objectContent.Timestamp = cache.GetTimestamp(locator);
        // Set exist state
        if (cache.GetPersistenceState(locator) == PersistenceState.Modified)
        {
          // Only a Modified object can carry Deleted to the store; an object that is not Modified
          // is always sent as Existing.
          if (cache.GetExistenceState(locator) == Eco.Cache.ExistenceState.Deleted)
            objectContent.ExistenceState = Eco.DataRepresentation.ExistenceState.Deleted;
          else
            objectContent.ExistenceState = Eco.DataRepresentation.ExistenceState.Existing;
        }
        else
          objectContent.ExistenceState = Eco.DataRepresentation.ExistenceState.Existing;

        IStructuralFeatureCollection features = ((IFeaturedType)cache.GetUmlClass(locator)).AllStructuralFeatures;
        // The index i is the member's position in AllStructuralFeatures, and SetMember stores it
        // under that same index.
        for (int i = 0; i < features.Count; i++)
        { // For all structural features
          IStructuralFeature feature = features[i];
          // A member is written when it is persistent, stored in the object, and either Modified
          // or UpdateWholeObjects is set. Unless ignoreSaveAction is true, DbAssign members are
          // never written, and Freeze members are written only for objects sent as Existing.
          if (feature.Persistent &&
            (ignoreSaveAction || feature.SaveAction != SaveAction.DbAssign) &&
            feature.IsStoredInObject &&
            (cache.GetMemberPersistenceState(locator, feature) == PersistenceState.Modified || updateWholeObjects) &&
            (ignoreSaveAction || feature.SaveAction != SaveAction.Freeze || objectContent.ExistenceState == Eco.DataRepresentation.ExistenceState.Existing))
          { // if the feature should be saved
            // A link end stored in the object is written as the target's id plus its order number;
            // a null target gives a null id.
            if (((IFeature)feature).FeatureType == FeatureType.AssociationEnd)
            {
              Locator valueLocator = cache.GetCurrentValue(locator, feature) as Locator;
              if (valueLocator != null)
                idOfAssocTarget = cache.GetIdByLocator(valueLocator);
              else
                idOfAssocTarget = null;
              objectContent.SetMember(i, new SingleAssociationEnd(idOfAssocTarget, cache.GetCurrentOrderNo(locator, feature)));
            }
            else
              objectContent.SetMember(i, cache.GetCurrentValue(locator, feature));
          }
        }
      }
      return res;
    }

    ///<summary>Ensures that the fist object version matches the synchronization version number in use.</summary>
    private void EnsureFirstCurrentToSyncVersion()
    {
      // Runs at most once per activation and only when sync is supported; the change handler then
      // counts changes from the mapper's current sync version.
      if (!m_FirstCurrentEnsured && SupportsSync)
      {
        ChangeHandler.ChangesCurrentTo = PersistenceMapper.CurrentSyncVersion;
        m_FirstCurrentEnsured = true;
      }
    }

    public bool IsPersistent
    {
      get
      {
        return PersistenceMapper != null;
      }
    }



    public bool SupportsSync
    {
      get
      {
        // Computed on first read and then kept; it is false when no mapper is set.
        if (!m_SupportsSyncInit)
        {
          m_SupportsSync = PersistenceMapper != null && PersistenceMapper.SupportsSync;
          m_SupportsSyncInit = true;
        }
        return m_SupportsSync;
      }
    }

    public void RetrieveChanges_AddEmbeddedMembers(Locator l, IClass c)
    {
      foreach (IStructuralFeature sf in ((IFeaturedType)c).AllStructuralFeatures)
      {
        // Marks as changed the persistent members stored in the object. Links to link objects are
        // skipped, and so are members never loaded (Invalid), since the cache holds no value for
        // them.
        if (sf.IsStoredInObject && sf.Persistent
          && !(sf is IAssociationEnd && ((IAssociationEnd)sf).AssociationEndKind == AssociationEndKind.ToLinkObject)
          && Cache.GetMemberPersistenceState(l, sf) != PersistenceState.Invalid)
          ChangeHandler.AddMemberChanged(l, sf);
      }
    }

    public void RetrieveChanges(out DBChangeCollection ignoredChanges)
    {
      // Receives changes for objects the cache does not hold, for the caller to inspect.
      ignoredChanges = new DBChangeCollection();

      if (!SupportsSync)
        throw new System.NotSupportedException(HandlesStringRes.sSupportsSyncIsNotEnabled);

      EnsureFirstCurrentToSyncVersion();

      DBChangeCollection changes;
      SyncVersion version;
      // Asks for changes after the last version seen, leaving out the versions this handler saved
      // itself.
      PersistenceMapper.GetChangesSince(ChangeHandler.ChangesCurrentTo, ChangeHandler.IgnoreVersions, out changes, out version);

      // When the mapper reports that everything changed, the handler is told so, and the
      // individual changes below are still processed.
      if (changes.All)
        ChangeHandler.AddAllChanged();

      foreach (DBChange dbchange in changes)
      {
        // Null when the object is not in the cache.
        Locator loc = Cache.GetLocatorById(dbchange.ObjectId);
        switch (dbchange.Kind)
        {
          case DBChange.ChangeKind.EmbeddedMembersChanged:
            if (loc != null)
              RetrieveChanges_AddEmbeddedMembers(loc, Cache.GetUmlClass(loc));
            else
              ignoredChanges.Add(dbchange);
            break;
          case DBChange.ChangeKind.MembersChanged:
          case DBChange.ChangeKind.ObjectCreated:
            if (loc != null)
            {
              IClass lClass = Cache.GetUmlClass(loc);
              foreach (int NormalMemberID in dbchange.MemberIds)
              {
                if (NormalMemberID == -1) // In the generic case it is enough to add all members when -1 is givem, anyway.
                  RetrieveChanges_AddEmbeddedMembers(loc, lClass);
                else
                {
                  // The member id indexes AllStructuralFeatures; members not loaded in the cache
                  // are skipped.
                  IStructuralFeature sf = ((IFeaturedType)lClass).AllStructuralFeatures[NormalMemberID];
                  if (Cache.GetMemberPersistenceState(loc, sf) != PersistenceState.Invalid)
                    ChangeHandler.AddMemberChanged(loc, sf);
                }
              }
            }
            else
            {
              // A created object unknown to the cache is passed to the handler by id. A members
              // change for an unknown object is dropped without being added to ignoredChanges.
              if (dbchange.Kind == DBChange.ChangeKind.ObjectCreated)
                ChangeHandler.AddObjectCreated(dbchange.ObjectId);
            }
            break;
          case DBChange.ChangeKind.ObjectDeleted:
            if (loc != null)
              ChangeHandler.AddObjectDeleted(loc);
            else
              ignoredChanges.Add(dbchange);
            break;
        }
      }
      // Advanced only after every change is recorded, so a throw part-way leaves the old version
      // in place and the next call asks for the same changes.
      ChangeHandler.ChangesCurrentTo = version;
    }


    public void Fetch(ICollection<Locator> locators, int[] members, FetchStrategy fetchStrategy)
    {
      ObjectIdList ObjIDs = new ObjectIdList();
      // With an explicit member list every locator is sent; otherwise only those whose default
      // members are not loaded. For example, three locators with one already loaded and no members
      // give two ids.
      foreach (Locator l in locators)
        if (members.Length > 0 || !Cache.IsDefaultFetched(l)) // only fetch the ones that need it
          ObjIDs.Add(Cache.GetIdByLocator(l));

      if (ObjIDs.Count == 0)
        return;

      EnsureFirstCurrentToSyncVersion();

      Datablock res;
      PersistenceMapper.Fetch(ObjIDs, out res, members, fetchStrategy);
      // The returned datablock goes to the fetch handler and is not applied here.
      FetchHandler.ApplyDataBlock(res);
    }

    protected override void DoActivate()
    {
      // Activation fails if Cache or ChangeHandler is missing; PersistenceMapper may stay null,
      // which makes IsPersistent false.
      base.EnsurePropertySet(this.Cache, "Cache");
      base.EnsurePropertySet(this.ChangeHandler, "ChangeHandler");
      // Reset so a reactivated handler reports no saved version and takes the sync version again.
      m_TimeStampOfLatestUpdate = -1;
      m_FirstCurrentEnsured = false;
    }


  }
}
