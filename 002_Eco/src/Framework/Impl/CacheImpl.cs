/*
 * Holds the in-memory object cache: a map from ObjectId to CacheLocator, one ClassCachePolicy per
 * class in the type system, and one "extent is current" flag per class. Policies and flags are
 * indexed by IClass.InternalIndex. Most accessors cast the Locator to CacheLocator, find the class
 * or member policy and let it read or write the object's content array, which GetObjectContents
 * creates when it is missing. DoActivate must run before the cache is used, since it checks
 * LocatorFactory and builds the locator map and policies; DoDeactivate drops the map and the
 * policies. DoSerialize writes the id counter, the selected locators and the extent flags, and
 * DoDeserialize reactivates the cache and reads them back in the same order. Events tell listeners
 * about added locators, value, dirty and existence changes, and invalidated extents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Eco.Cache;
using Eco.ObjectImplementation;
using Eco.UmlRt;
using Eco.DataRepresentation;
using Eco.Handles;
using Eco.Framework.Impl.Frontside;


namespace Eco.Framework.Impl
{
	public class CacheImpl : EcoSpacePartWithTypeSystem, ICache
	{
    /// <summary>
    /// Indexed by IClass.InternalIndex. Null until DoActivate runs and again after DoDeactivate.
    /// </summary>
    private ClassCachePolicy[] m_ClassCachePolicies = null;
    /// <summary>
    /// Replaced by DoActivate and set to null by DoDeactivate, so methods that use it call
    /// EnsureActive first.
    /// </summary>
    private LocatorDictionary m_Locators = new LocatorDictionary();
    /// <summary>
    /// Next number used for the InternalObjectId of a new object. It is serialized so that a
    /// restored cache keeps counting from the same point.
    /// </summary>
    private int m_InternalIdCounter = 0;
    private LocatorFactory m_LocatorFactory = null;
    /// <summary>
    /// Exposed as DeleteStack. It is created once with the cache and is not reset by DoActivate or
    /// DoDeactivate.
    /// </summary>
    private GenericCollection<Locator> m_DeleteStack = new GenericCollection<Locator>();
    /// <summary>
    /// Passed to ClassCachePolicy.CreateContent whenever a content array is created.
    /// </summary>
    private bool m_Persistent = false;
    /// <summary>
    /// One flag per class. It is set by SetExtentCurrent and cleared by InvalidateExtent, and every
    /// flag is reset to false on activation.
    /// </summary>
    private bool[] m_ExtentsCurrent = null;
  
		#region events
    public event Eco.Cache.ValueChangedDelegate ValueChanged;
    public event LocatorEventHandler ExistenceChanged;
    public event ExtentChangedEventHandler ExtentInvalidated;
    public event LocatorEventHandler LocatorAdded;
    public event LocatorEventHandler DirtyChanged;
    public event CanReleaseDelegate CanRelease;
  
		#endregion
  
		public CacheImpl(IEcoTypeSystem typeSystem) 
      : base(typeSystem)
    {
    }

    public bool Persistent
    {
      get { return m_Persistent; }
      set { m_Persistent = value; }
    }


    public LocatorFactory LocatorFactory
    {
      get { return m_LocatorFactory; }
      set { m_LocatorFactory = value; }
    }

    /// <summary>
    /// Returns the cached locator for objectID if there is one. Otherwise it creates a locator for
    /// the class given by objectID.ClassId, gives it that id and registers it, which raises
    /// LocatorAdded. No content is created here.
    /// </summary>
    public Locator GetEnsuredLocatorById(ObjectId objectID)
    {
      CacheLocator Locator = m_Locators[objectID] as CacheLocator;
      if (Locator == null)
      {
        IClass cls = TypeSystem.AllClasses[objectID.ClassId];
        Locator = LocatorFactory.CreateLocator(cls);
        Locator.ObjectId = objectID;
        AddLocator(Locator);
      }
      return Locator;
    }

    /// <summary>
    /// Neither this method nor MarkObjectPossiblyCleaner changes any state; both only raise
    /// DirtyChanged.
    /// </summary>
    public void MarkObjectDirty(CacheLocator locator)
    {
      OnDirtyChanged(locator);
    }
    
    public void MarkObjectPossiblyCleaner(CacheLocator locator)
    {
      OnDirtyChanged(locator);
    }

    /// <summary>
    /// The locator is added to the map before LocatorAdded is raised, so handlers can already find
    /// it by id.
    /// </summary>
    private void AddLocator(CacheLocator locator)
    {
      m_Locators.Add(locator);
      if (LocatorAdded != null)
        LocatorAdded(this, new LocatorEventArgs(locator));
    }

    /// <summary>
    /// Extent flags, DeleteStack, LocatorFactory and Persistent keep their values.
    /// GetClassPolicy(IClass) calls EnsureActive once the policies are null.
    /// </summary>
    protected override void DoDeactivate()
    {
      m_Locators = null;
      m_InternalIdCounter = 0;
      m_ClassCachePolicies = null;
    }

    
    /// <summary>
    /// Adds to locatorsToStream every object that the optimistic-locking precondition depends on.
    /// For each precondition object it adds the object itself and the targets of each assigned
    /// association end that needs them, taking both the current and the fetched value. The
    /// dictionary is used as a set, so repeated targets collapse into one entry.
    /// </summary>
    private void ExpandOptimisticLockingForSerialization(EcoSpaceSerializationConfig config, Dictionary<Locator, Locator> locatorsToStream)
    {
      if (config.OptimisticLockingPrecondition != null)
      {
        foreach (ObjectContents oc2 in config.OptimisticLockingPrecondition.Datablock)
        {
          // Every ObjectId in the precondition must already be in the cache.
          CacheLocator locatorInPrecondition = (CacheLocator)m_Locators[oc2.ObjectId];
          ClassCachePolicy policy = this.GetClassPolicy(locatorInPrecondition);
          object[] oldContents = this.GetObjectContents(locatorInPrecondition);
          // The index i addresses AllStructuralFeatures and the member slots checked by
          // oc2.IsMemberAssigned(i) at the same time, so both must use the same order.
          for (int i = 0; i < policy.UmlClass.AllStructuralFeatures.Count; i++)
          {
            IStructuralFeature f = policy.UmlClass.AllStructuralFeatures[i];
            MemberCachePolicy memberPolicy = policy.GetMemberPolicy(f);
            // find outgoing associations.
            if (f.FeatureType == FeatureType.AssociationEnd && oc2.IsMemberAssigned(i))
            {
              IAssociationEnd associationEnd = (IAssociationEnd)f;
              // An end is kept when its link is not stored in the object itself and its
              // association either has no association class or the end points to the link object.
              if (!associationEnd.IsStoredInObject && !(associationEnd.Association.AssociationClass != null && associationEnd.AssociationEndKind != AssociationEndKind.ToLinkObject))
              {
                if (associationEnd.Multiplicity.IsSingle)
                {
                  Locator l = (Locator)memberPolicy.GetCurrentValue(locatorInPrecondition);
                  if (l != null)
                    locatorsToStream[l] = l;
                  // The old target is only added when the member holds a fetched value that
                  // differs from the current one.
                  if (memberPolicy.GetHasOldValue(oldContents))
                  {
                    l = (Locator)memberPolicy.GetFetchedValue(locatorInPrecondition);
                    if (l != null)
                      locatorsToStream[l] = l;
                  }
                }
                else
                {
                  // Need to add both current and old value since the (collection) stream strategy cannot allow null values and null
                  // is translated both as "old value same as current value" and "value unassigned" during serialization.
                  // We have to make sure we know all the target objects in both cases.
                  foreach (Locator l in (IEnumerable)memberPolicy.GetCurrentValue(locatorInPrecondition))
                  {
                    locatorsToStream[l] = l;
                  }
                  if (memberPolicy.GetHasOldValue(oldContents))
                  {
                    foreach (Locator l in (IEnumerable)memberPolicy.GetFetchedValue(locatorInPrecondition))
                    {
                      locatorsToStream[l] = l;
                    }
                  }
                }
              }
            }
          }
          // Add target object from optimistic locking precondition object content (this "incoming" association is
          // not present in the ObjectContents member table and thus the targets are never brought over without this hack).
          locatorsToStream[locatorInPrecondition] = locatorInPrecondition;
        }
      }
    }

    /// <summary>
    /// The stream holds, in order: the id counter, the number of locators, each locator's id
    /// followed by its class policy's data, and one bool per class. When ObjectsToSerialize is set,
    /// the stream holds those objects, every other cached object that a CanRelease handler refuses
    /// to release, and the optimistic-locking dependencies. In that case every extent flag is
    /// written as false, so a reader treats no extent as current.
    /// </summary>
    protected override void DoSerialize(Stream target, EcoSpaceSerializationConfig config)
    {
      BinaryWriter writer = new BinaryWriter(target);
      writer.Write(m_InternalIdCounter);
      
      ICollection locatorsToStream;
      if (config.ObjectsToSerialize != null)
      {
        Dictionary<Locator, Locator> locatorDictionary = new Dictionary<Locator,Locator>();
        foreach (Locator l in config.ObjectsToSerialize)
        {
          locatorDictionary[l] = l;
        }
        foreach (Locator l in this.m_Locators.GetLocators())
        {
          if (!locatorDictionary.ContainsKey(l))
          {
            CanReleaseResult res = new CanReleaseResult();
            // Result false means the object must stay in memory, so it is streamed together with
            // the requested objects.
            CanRelease(l, res);
            if (!res.Result)
              locatorDictionary[l] = l;
          }
        }
        this.ExpandOptimisticLockingForSerialization(config, locatorDictionary);
        locatorsToStream = locatorDictionary.Values;
      }
      else
      {
        locatorsToStream = this.m_Locators.GetLocators();
      }

      writer.Write(locatorsToStream.Count);
      // Every locator in the map is a CacheLocator, because AddLocator only takes CacheLocator.
      foreach (CacheLocator l in locatorsToStream)
      {
        ObjectId.SerializeId(target, l.ObjectId);
        this.GetClassPolicy(l).DoSerialize(l, target, config);
      }

      // One bool is written per class, in InternalIndex order. DoDeserialize reads back exactly
      // m_ExtentsCurrent.Length flags, so both sides need the same number of classes.
      foreach (bool b in m_ExtentsCurrent)
        writer.Write(config.ObjectsToSerialize == null && b);
    }

    /// <summary>
    /// Calls DoActivate first, which discards the locators already cached and clears the extent
    /// flags. It then reads the fields in the order DoSerialize wrote them.
    /// </summary>
    protected override void DoDeserialize(Stream source)
    {
      DoActivate();

      BinaryReader reader = new BinaryReader(source);
      // Restoring the counter means new InternalObjectIds start after the ones that were numbered
      // before serialization.
      m_InternalIdCounter = reader.ReadInt32();
      int locatorCount = reader.ReadInt32();
      for (int i = 0; i < locatorCount; i++)
      {
        ObjectId objectId = ObjectId.DeserializeId(source);
        // The locator is created and LocatorAdded is raised before the policy reads the locator's
        // contents from the stream.
        CacheLocator loc = (CacheLocator)GetEnsuredLocatorById(objectId);
        this.GetClassPolicy(loc).DoDeserialize(loc, source);
      }

      for (int i = 0; i < m_ExtentsCurrent.Length; i++)
        m_ExtentsCurrent[i] = reader.ReadBoolean();
    }

    /// <summary>
    /// EnsurePropertySet checks that LocatorFactory has been set. Pass2 is called on each policy
    /// only after every class already has its policy from the first loop.
    /// </summary>
    protected override void DoActivate()
		{
			this.EnsurePropertySet(LocatorFactory, "LocatorFactory");
      m_Locators = new LocatorDictionary();

      m_ExtentsCurrent = new bool[TypeSystem.AllClasses.Count];
      m_ClassCachePolicies = new ClassCachePolicy[TypeSystem.AllClasses.Count];
      for (int i = 0; i < TypeSystem.AllClasses.Count; i++)
      {
        m_ClassCachePolicies[i] = new ClassCachePolicy(TypeSystem.AllClasses[i], this);
        m_ExtentsCurrent[i] = false;
      }

      for (int i = 0; i < TypeSystem.AllClasses.Count; i++)
      {
        m_ClassCachePolicies[i].Pass2();
      }
    }

    private void OnDirtyChanged(CacheLocator locator)
    {
      if (DirtyChanged != null)
        DirtyChanged(this, new LocatorEventArgs(locator));
    }
    
    public IClass GetUmlClass(Locator locator)
    {
      return ((CacheLocator)locator).UmlClass;
    }

    public ObjectId GetIdByLocator(CacheLocator locator)
    {
      return locator.ObjectId;
    }

    public ClassCachePolicy GetClassPolicy(CacheLocator locator)
    {
      return m_ClassCachePolicies[locator.UmlClass.InternalIndex];
    }

    /// <summary>
    /// A missing content array is created through the class policy with false as the first flag;
    /// InitializeLocator passes true for brand-new objects.
    /// </summary>
    public object[] GetObjectContents(CacheLocator locator)
    {
      object[] res = locator.Contents;
      if (res == null)
        res = this.GetClassPolicy(locator).CreateContent(locator, false, this.Persistent);
      return res;
    }

    public bool GetMemberHasFetchedValue(CacheLocator locator, IStructuralFeature structuralFeature)
    {
      return this.GetMemberPolicy(structuralFeature).GetHasOldValue(this.GetObjectContents(locator));
    }

    public void MemberChanged(CacheLocator locator, IStructuralFeature structuralFeature)
    {
      if (ValueChanged != null)
        ValueChanged(locator, structuralFeature);
    }

    public void OnExistenceChanged(CacheLocator locator)
    {
      ExistenceChanged(this, new LocatorEventArgs(locator));
    }

    /// <summary>
    /// Gives each cached object whose old id appears in the list its new id. Old ids that are not
    /// cached are skipped.
    /// </summary>
    public void ApplyTranslationList(IdTranslationList IdTranslationList)
    {
      EnsureActive();
      foreach (ObjectId id in IdTranslationList.OldIds)
      {
        CacheLocator loc = m_Locators[id] as CacheLocator;
        if (loc != null)
          m_Locators.UpdateID(loc, IdTranslationList.TranslateToNewId(id), false);
      }
    }

    public void SetObjectId(Locator locator, ObjectId newId)
    {
      EnsureActive();
      m_Locators.UpdateID((CacheLocator)locator, newId, true);
    }

    /// <summary>
    /// This accessor and the three that follow read or write per-object state through the class
    /// policy, on a content array that GetObjectContents creates if needed.
    /// </summary>
    public void SetExistenceState(Locator locator, Eco.Cache.ExistenceState value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetClassPolicy(cl).SetExistenceState(this.GetObjectContents(cl), cl, value);
    }

    public Eco.Cache.ExistenceState GetExistenceState(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      return this.GetClassPolicy(cl).GetExistenceState(this.GetObjectContents(cl));
    }

    public void SetPersistenceState(Locator locator, PersistenceState value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetClassPolicy(cl).SetPersistenceState(this.GetObjectContents(cl), cl, value);
    }

    public PersistenceState GetPersistenceState(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      return this.GetClassPolicy(cl).GetPersistenceState(this.GetObjectContents(cl));
    }

    /// <summary>
    /// Throws for objects that are Modified or NotCreated. Otherwise the locator is removed from
    /// the map only if a CanRelease handler sets Result to true; if not, it stays and no error is
    /// raised.
    /// </summary>
    public void DestroyObject(Locator locator)
    {
      if (GetPersistenceState(locator) == PersistenceState.Modified ||
          GetExistenceState(locator) == Eco.Cache.ExistenceState.NotCreated)
      {
        throw new InvalidOperationException(HandlesStringRes.sObjectNotDestroyable);
      }

      CanReleaseResult res = new CanReleaseResult();
      CanRelease(locator, res);
      if (res.Result)
        m_Locators.Remove((CacheLocator)locator);
    }

    public void SetCurrentValue(Locator locator, IStructuralFeature StructuralFeature, object value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetMemberPolicy(StructuralFeature).SetCurrentValue(cl, value);
    }

    /// <summary>
    /// Returns the current value when the member has no fetched value, so an unchanged member reads
    /// the same in both cases.
    /// </summary>
    public object GetFetchedValue(CacheLocator locator, IStructuralFeature structuralFeature)
    {
      if (this.GetMemberHasFetchedValue(locator, structuralFeature))
        return this.GetMemberPolicy(structuralFeature).GetFetchedValue(locator);
      else
        return this.GetCurrentValue(locator, structuralFeature);
    }

    public object GetCurrentValue(CacheLocator locator, IStructuralFeature structuralFeature)
    {
      return this.GetMemberPolicy(structuralFeature).GetCurrentValue(locator);
    }


    public PersistenceState GetMemberPersistenceState(CacheLocator locator, IStructuralFeature structuralFeature)
    {
      return this.GetMemberPolicy(structuralFeature).GetPersistenceState(this.GetObjectContents(locator));
    }

    public void SetMemberPersistenceState(Locator locator, IStructuralFeature structuralFeature, PersistenceState value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetMemberPolicy(structuralFeature).SetPersistenceState(this.GetObjectContents(cl), cl, value);
    }

    /// <summary>
    /// Example: with the counter at 5, the object gets InternalObjectId(5, umlClass.InternalIndex)
    /// and the counter becomes 6. Content is created (with true as the new-object flag) before
    /// AddLocator, so LocatorAdded handlers see initialized content.
    /// </summary>
    private void InitializeLocator(IClass umlClass, CacheLocator loc, ILoopBack loopback)
    {
      loc.ObjectId = new InternalObjectId(m_InternalIdCounter, umlClass.InternalIndex);
      m_InternalIdCounter++;
      this.GetClassPolicy(loc).CreateContent(loc, true, this.Persistent, loopback);
      AddLocator(loc);
    }

    public Locator CreateNewObject(IClass umlClass)
    {
      CacheLocator Locator = LocatorFactory.CreateLocator(umlClass);
      InitializeLocator(umlClass, Locator, null);
      return Locator;
    }

    public Locator CreateNewObject(IClass umlClass, ILoopBack loopback)
    {
      CacheLocator Locator = LocatorFactory.CreateLocator(umlClass, loopback);
      InitializeLocator(umlClass, Locator, loopback);
      return Locator;
    }

    /// <summary>
    /// Order numbers exist only on single-valued association ends; any other feature throws
    /// InvalidOperationException.
    /// </summary>
    public void SetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo)
    {
      CacheLocator cl = (CacheLocator)locator;
      if (structuralFeature.FeatureType != FeatureType.AssociationEnd || !structuralFeature.Multiplicity.IsSingle)
        throw new InvalidOperationException(HandlesStringRes.sCannotSetOrderNo_NotAReference);
      ((SingleAssociationEndCachePolicy)this.GetMemberPolicy(structuralFeature)).SetOrderNo_cache(orderNo, cl);
    }

    public void SetCurrentAndFetchedOrderNo(Locator locator, IStructuralFeature StructuralFeature, int orderNo)
    {
      CacheLocator cl = (CacheLocator)locator;
      if (StructuralFeature.FeatureType != FeatureType.AssociationEnd || !StructuralFeature.Multiplicity.IsSingle)
        throw new InvalidOperationException(HandlesStringRes.sCannotSetOrderNo_NotAReference);
      ((SingleAssociationEndCachePolicy)this.GetMemberPolicy(StructuralFeature)).SetOrderNo_cache(orderNo, cl);
    }

    public int GetCurrentOrderNo(Locator locator, IStructuralFeature StructuralFeature)
    {
      CacheLocator cl = (CacheLocator)locator;
      if (StructuralFeature.FeatureType != FeatureType.AssociationEnd || !StructuralFeature.Multiplicity.IsSingle)
        throw new InvalidOperationException(HandlesStringRes.sCannotSetOrderNo_NotAReference);
      return ((SingleAssociationEndCachePolicy)this.GetMemberPolicy(StructuralFeature)).GetOrderNo(cl);
    }

    public Locator GetLocatorById(ObjectId objectId)
    {
      EnsureActive();
      return m_Locators[objectId];
    }

    public ObjectId GetIdByLocator(Locator locator)
    {
      return this.GetIdByLocator((CacheLocator)locator);
    }

    /// <summary>
    /// Returns the flag for the class without checking whether the cache is active.
    /// </summary>
    public bool GetExtentIsCurrent(IClass c)
    {
      bool res = m_ExtentsCurrent[c.InternalIndex];
      return res;
    }

    /// <summary>
    /// ExtentInvalidated is raised only when the flag was true, so a second call for the same class
    /// raises nothing.
    /// </summary>
    public void InvalidateExtent(IClass umlClass)
    {
      if (m_ExtentsCurrent[umlClass.InternalIndex])
      {
        m_ExtentsCurrent[umlClass.InternalIndex] = false;
        if (ExtentInvalidated != null)
          ExtentInvalidated(umlClass);
      }
    }
    public void SetExtentCurrent(IClass umlClass)
    {
      m_ExtentsCurrent[umlClass.InternalIndex] = true;
    }

    public ICollection<Locator> DeleteStack
    {
      get { return m_DeleteStack; }
    }

    public int GetTimestamp(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      return (this.GetClassPolicy(cl).GetVersion(this.GetObjectContents(cl)));
    }

    public bool IsPersistent(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      return (this.GetClassPolicy(cl).GetPersistent(this.GetObjectContents(cl)));
    }

    public bool Contains(Locator locator)
    {
      EnsureActive();
      CacheLocator l = locator as CacheLocator;
      return l != null && m_Locators.ContainsInstance(l);
    }

    public void SetFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
    {
      this.GetMemberPolicy(structuralFeature).SetFetchedValue((CacheLocator)locator, value);
    }

    public void SetTimestamp(Locator locator, int value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetClassPolicy(cl).SetVersion(this.GetObjectContents(cl), value);
    }

    public void SetCurrentAndFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
    {
      CacheLocator cl = (CacheLocator)locator;
      this.GetMemberPolicy(structuralFeature).SetCurrentAndFetchedValue(value, cl);
    }


    public bool IsActive
    {
      get { return State == EcoSpacePartState.Active; }
    }

    /// <summary>
    /// Returns a snapshot array; objects added or removed later do not appear in it.
    /// </summary>
    public Locator[] GetAllLocators()
    {
      EnsureActive();
      ICollection col = m_Locators.GetLocators();
      Locator[] res = new Locator[col.Count];
      col.CopyTo(res, 0);
      return res;
    }

    /// <summary>
    /// Returns false when no content array is available; otherwise the class policy reads the dirty
    /// state from the contents.
    /// </summary>
    public bool IsDirty(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      object[] oc = this.GetObjectContents(cl);
      return (oc != null && this.GetClassPolicy(cl).GetDirty(oc));
    }

    public bool IsDefaultFetched(Locator locator)
    {
      CacheLocator cl = (CacheLocator)locator;
      object[] oc = this.GetObjectContents(cl);
      return (oc != null && this.GetClassPolicy(cl).GetDefaultFetched(oc));
    }

    /// <summary>
    /// Calls EnsureActive when the policies have not been built, which happens before DoActivate
    /// and after DoDeactivate.
    /// </summary>
    public ClassCachePolicy GetClassPolicy(IClass Class_)
    {
      if (m_ClassCachePolicies == null)
        EnsureActive();
      return m_ClassCachePolicies[Class_.InternalIndex];
    }

    /// <summary>
    /// The member's Owner must be an IClass; its class policy supplies the member policy.
    /// </summary>
    public MemberCachePolicy GetMemberPolicy(IStructuralFeature member)
    {
      return GetClassPolicy((IClass)member.Owner).GetMemberPolicy(member);
    }

    /// <summary>
    /// Like GetFetchedValue, this falls back to the current order number when the member has no
    /// fetched value.
    /// </summary>
    public int GetFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature)
    {
      CacheLocator cl = (CacheLocator)locator;
      if (structuralFeature.FeatureType != FeatureType.AssociationEnd || !structuralFeature.Multiplicity.IsSingle)
        throw new InvalidOperationException(HandlesStringRes.sCannotSetOrderNo_NotAReference);
      if (this.GetMemberHasFetchedValue(cl, structuralFeature))
        return ((SingleAssociationEndCachePolicy)this.GetMemberPolicy(structuralFeature)).GetFetchedOrderNo(cl);
      else
        return ((SingleAssociationEndCachePolicy)this.GetMemberPolicy(structuralFeature)).GetOrderNo(cl);
    }

    public bool GetMemberHasFetchedValue(Locator locator, IStructuralFeature structuralFeature)
    {
      CacheLocator cl = (CacheLocator)locator;
      return this.GetMemberHasFetchedValue(cl, structuralFeature);
    }

    public object GetFetchedValue(Locator locator, IStructuralFeature structuralFeature)
    {
      return this.GetFetchedValue((CacheLocator)locator, structuralFeature);
    }

    public object GetCurrentValue(Locator locator, IStructuralFeature structuralFeature)
    {
      return this.GetCurrentValue((CacheLocator)locator, structuralFeature);
    }

    public PersistenceState GetMemberPersistenceState(Locator locator, IStructuralFeature structuralFeature)
    {
      EnsureActive();
      return this.GetMemberPersistenceState((CacheLocator)locator, structuralFeature);
    }
	}
}
