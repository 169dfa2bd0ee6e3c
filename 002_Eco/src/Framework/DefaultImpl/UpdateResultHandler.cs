/*
 * Applies the mapper's answer to a save back onto the cache. On success it writes the new
 * timestamps and applies id translations. It then sets modified objects and members to Current,
 * copies current values of members stored in the object into their fetched values, and finally
 * destroys objects that were deleted. On a failed update it marks optimistic-locking conflicts in
 * the change handler and throws OptimisticLockException. One instance is created per save, holding
 * the cache and change handler to update.
 */
using System.Collections.Generic;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Persistence;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Framework.DefaultImpl
{
  /// <summary>Used for handling UpdateResult.</summary>
  public class UpdateResultHandler
  {
    private ICache Cache
    {
      get
      {
        return m_Cache;
      }
    }

    private IChangeHandler ChangeHandler
    {
      get
      {
        return m_ChangeHandler;
      }
    }

    private ICache m_Cache = null;
    private IChangeHandler m_ChangeHandler = null;

    public UpdateResultHandler(ICache cache, IChangeHandler changeHandler)
      : base()
    {
      m_Cache = cache;
      m_ChangeHandler = changeHandler;
    }


    private void HandleOptimisticFailiure(UpdateResult updResult)
    {
      // Only optimistic-locking results carry conflicts; any other failed result throws with no
      // bookkeeping.
      if (updResult is OptimisticLockingResult)
      {
        OptimisticLockingResult res = (OptimisticLockingResult)updResult;
        foreach (ObjectContents oc in res.Conflicts)
        {
          // A conflicting object deleted in the store is reported as deleted; otherwise each of
          // its loaded persistent members is marked changed.
          Locator l = Cache.GetEnsuredLocatorById(oc.ObjectId);
          if (oc.ExistenceState == Eco.DataRepresentation.ExistenceState.Deleted)
            ChangeHandler.AddObjectDeleted(l);
          else
          {
            foreach (IStructuralFeature sf in ((IFeaturedType)Cache.GetUmlClass(l)).AllStructuralFeatures)
              if (sf.Persistent && Cache.GetMemberPersistenceState(l, sf) != PersistenceState.Invalid)
              {
                ChangeHandler.AddMemberChanged(l, sf);
              }
          }
        }
      }
      // Reached in every case, so HandleUpdateResult never continues past a failed result.
      throw new OptimisticLockException("Optimistic locking conflict on update");
    }

    /// <summary>
    /// Handles the IdTranslationList responding to an update.
    /// </summary>
    public void HandleUpdateResult(ICollection<Locator> locatorsToUpdate, IdTranslationList translationList, UpdateResult updResult)
    {
      if (updResult != null && updResult.Failed)
      {
        HandleOptimisticFailiure(updResult);
        return;
      }

      // Update timestamps
      foreach (Locator l in locatorsToUpdate)
      {
        // -1 means the list has no new timestamp for this id, so the cached one stays.
        int newTime = translationList.TranslateTimestamp(Cache.GetIdByLocator(l));
        if (newTime != -1)
          Cache.SetTimestamp(l, newTime);
      }

      // Apply any id translations
      Cache.ApplyTranslationList(translationList);

      // Change all objects to unchanged, also check for failed updates
      List<Locator> locatorsToDestroy = new List<Locator>();
      // Collected objects are destroyed in the finally block, so those already found are removed
      // from the cache even if ending the update throws part-way.
      try
      {
        EndUpdateForAll(locatorsToUpdate, locatorsToDestroy);
      }
      finally
      {
        foreach (Locator l in locatorsToDestroy)
          Cache.DestroyObject(l);
      }
    }

    /// <summary>
    /// Sets the dirty persistent members of an object to unchanged.
    /// </summary>
    private void EndUpdateMembers(Locator locator, bool isNew)
    {
      foreach (IStructuralFeature sf in ((IFeaturedType)Cache.GetUmlClass(locator)).AllStructuralFeatures)
      {
        if (sf.Persistent && Cache.GetMemberPersistenceState(locator, sf) == PersistenceState.Modified)
        {
          // Only members stored in the object have their current value copied to the fetched
          // value; the others just change state.
          if (sf.IsStoredInObject)
            Cache.SetFetchedValue(locator, sf, Cache.GetCurrentValue(locator, sf));
          Cache.SetMemberPersistenceState(locator, sf, PersistenceState.Current);
        }
        // For new objects, DbAssign members are set Invalid whatever their previous state,
        // including members just set Current above.
        if (isNew && sf.SaveAction == SaveAction.DbAssign)
          Cache.SetMemberPersistenceState(locator, sf, PersistenceState.Invalid);
      }
    }

    /// <summary>
    /// Ends an update, setting all dirty objects and members to unchanged
    /// </summary>
    private void EndUpdateForAll(ICollection<Locator> locatorList, IList<Locator> locatorsToDestroy)
    {
      foreach (Locator locator in locatorList)
      {
        bool isNew = false;

        // update
        if (Cache.GetPersistenceState(locator) == PersistenceState.Modified)
        {
          // Existing (not Deleted) on a dirty object marks it as newly created, which
          // EndUpdateMembers needs for runtime-only members.
          isNew = Cache.GetExistenceState(locator) == Eco.Cache.ExistenceState.Existing;
          Cache.SetPersistenceState(locator, PersistenceState.Current);
        }

        EndUpdateMembers(locator, isNew);
        // Checked after the state change; a deleted object still has its members ended before it
        // is queued for destruction.
        if (Cache.GetExistenceState(locator) == Eco.Cache.ExistenceState.Deleted)
        {
          locatorsToDestroy.Add(locator);
        }
      }
    }
  }
}
