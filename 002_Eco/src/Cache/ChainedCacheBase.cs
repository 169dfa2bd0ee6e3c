/*
 * Wraps another ICache and passes every ICache call straight through to it, so a subclass can
 * override one virtual member to change that operation and leave the rest alone. The only state is
 * the NextCache link, which the EcoSpacePart checks when it activates. Each query, mutation and
 * event subscription reaches the next cache unchanged. Chains of several caches form when one
 * ChainedCacheBase's NextCache is another, and a call travels down the chain until a cache answers
 * it itself.
 */
using System;
using Eco.UmlRt;
using Eco.DataRepresentation;

namespace Eco.Cache
{
  public class ChainedCacheBase : Eco.Framework.EcoSpacePart, ICache
  {
    public ChainedCacheBase() { }

    /// <summary>
    /// Target of every forwarded call; it has no default, so it must be assigned before any ICache
    /// member is used.
    /// </summary>
    private ICache m_nextCache;

    public ICache NextCache
    {
      get
      {
        return m_nextCache;
      }

      // The setter accepts any value, null included, and can be called at any time; later calls
      // and event subscriptions go to the new cache.
      set
      {
        m_nextCache = value;
      }
    }

    /// <summary>
    /// Every ICache member dereferences m_nextCache, so with no next cache each would fail with a
    /// NullReferenceException; activation hands the link and its name to EnsurePropertySet to check
    /// it.
    /// </summary>
    protected override void DoActivate()
    {
      EnsurePropertySet(NextCache, "NextCache");
    }

    #region ICache Members

    /// <summary>
    /// Activity is not tracked here: the wrapper reports whatever the next cache reports at the
    /// moment of the call.
    /// </summary>
    public virtual bool IsActive { get { return m_nextCache.IsActive; } }

    public virtual void SetCurrentValue(Locator locator, IStructuralFeature structuralFeature, object value)
    {
      m_nextCache.SetCurrentValue(locator, structuralFeature, value);
    }

    public virtual Locator[] GetAllLocators()
    {
      return m_nextCache.GetAllLocators();
    }

    public virtual void ApplyTranslationList(IdTranslationList idTranslationList)
    {
      m_nextCache.ApplyTranslationList(idTranslationList);
    }

    /// <summary>
    /// Not virtual, unlike its neighbours, so a subclass cannot override it; it can only hide it
    /// with new, and calls through ICache still reach this forwarder.
    /// </summary>
    public void SetObjectId(Locator locator, ObjectId newId)
    {
      m_nextCache.SetObjectId(locator, newId);
    }

    /// <summary>
    /// Handlers are stored on the next cache, not here, so removing a handler after NextCache has
    /// changed looks on the new cache and leaves it attached to the old one.
    /// </summary>
    public virtual event ValueChangedDelegate ValueChanged
    {
      add { m_nextCache.ValueChanged += value; }
      remove {m_nextCache.ValueChanged -= value;}
    }

    public virtual event LocatorEventHandler LocatorAdded
    {
      add { m_nextCache.LocatorAdded += value; }
      remove { m_nextCache.LocatorAdded -= value; }
    }

    public virtual event LocatorEventHandler DirtyChanged
    {
      add { m_nextCache.DirtyChanged += value; }
      remove { m_nextCache.DirtyChanged -= value; }
    }

    public virtual event LocatorEventHandler ExistenceChanged
    {
      add { m_nextCache.ExistenceChanged += value; }
      remove { m_nextCache.ExistenceChanged -= value; }
    }

    /// <summary>
    /// The same rule applies to every forwarded event below: the subscription lives on whichever
    /// cache NextCache held when the handler was added.
    /// </summary>
    public virtual event CanReleaseDelegate CanRelease
    {
      add { m_nextCache.CanRelease += value; }
      remove { m_nextCache.CanRelease -= value; }
    }

    public virtual event ExtentChangedEventHandler ExtentInvalidated
    {
      add { m_nextCache.ExtentInvalidated += value; }
      remove { m_nextCache.ExtentInvalidated -= value; }
    }

    public virtual Locator GetEnsuredLocatorById(ObjectId objectId)
    {
      return m_nextCache.GetEnsuredLocatorById(objectId);
    }

    public virtual Locator GetLocatorById(ObjectId objectId)
    {
      return m_nextCache.GetLocatorById(objectId); 
    }

    public virtual ObjectId GetIdByLocator(Locator locator)
    {
      return m_nextCache.GetIdByLocator(locator); 
    }

    /// <summary>
    /// Both CreateNewObject overloads forward separately, so a subclass that intercepts object
    /// creation must override both to catch every path.
    /// </summary>
    public virtual Locator CreateNewObject(IClass class_)
    {
      return m_nextCache.CreateNewObject(class_); 
    }

    public virtual Locator CreateNewObject(IClass class_, Eco.ObjectImplementation.ILoopBack loopback)
    {
      return m_nextCache.CreateNewObject(class_, loopback); 
    }

    public virtual void DestroyObject(Locator locator)
    {
      m_nextCache.DestroyObject(locator); 
    }

    public virtual IClass GetUmlClass(Locator locator)
    {
      return m_nextCache.GetUmlClass(locator);
    }

    public virtual void SetExistenceState(Locator locator, ExistenceState value)
    {
      m_nextCache.SetExistenceState(locator, value); 
    }

    public virtual ExistenceState GetExistenceState(Locator locator)
    {
      return m_nextCache.GetExistenceState(locator); 
    }

    public virtual void SetPersistenceState(Locator locator, PersistenceState value)
    {
      m_nextCache.SetPersistenceState(locator, value); 
    }

    public virtual PersistenceState GetPersistenceState(Locator locator)
    {
      return m_nextCache.GetPersistenceState(locator); 
    }

    public virtual bool IsPersistent(Locator locator)
    {
      return m_nextCache.IsPersistent(locator);
    }

    public virtual bool IsDirty(Locator locator)
    {
      return m_nextCache.IsDirty(locator);
    }

    public virtual bool IsDefaultFetched(Locator locator)
    {
      return m_nextCache.IsDefaultFetched(locator);
    }

    public virtual bool Contains(Locator locator)
    {
      return m_nextCache.Contains(locator);
    }

    public virtual int GetTimestamp(Locator locator)
    {
      return m_nextCache.GetTimestamp(locator); 
    }

    public virtual void SetTimestamp(Locator locator, int value)
    {
      m_nextCache.SetTimestamp(locator, value); 
    }

    public virtual void SetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo)
    {
      m_nextCache.SetCurrentOrderNo(locator, structuralFeature, orderNo); 
    }
    
    /// <summary>
    /// Single forwarding call; a subclass that overrides SetCurrentOrderNo does not see this
    /// combined setter unless it overrides it too.
    /// </summary>
    public virtual void SetCurrentAndFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo)
    {
      m_nextCache.SetCurrentAndFetchedOrderNo(locator, structuralFeature, orderNo);
    }

    public virtual int GetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetCurrentOrderNo(locator, structuralFeature); 
    }

    public virtual PersistenceState GetMemberPersistenceState(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetMemberPersistenceState(locator, structuralFeature); 
    }

    public virtual void SetMemberPersistenceState(Locator locator, IStructuralFeature structuralFeature, PersistenceState value)
    {
      m_nextCache.SetMemberPersistenceState(locator, structuralFeature, value); 
    }

    public virtual object GetCurrentValue(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetCurrentValue(locator, structuralFeature); 
    }

    public virtual object GetFetchedValue(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetFetchedValue(locator, structuralFeature); 
    }

    public virtual bool GetMemberHasFetchedValue(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetMemberHasFetchedValue(locator, structuralFeature); 
    }

    public virtual int GetFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature)
    {
      return m_nextCache.GetFetchedOrderNo(locator, structuralFeature); 
    }

    public virtual void SetFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
    {
      m_nextCache.SetFetchedValue(locator, structuralFeature, value); 
    }
    
    /// <summary>
    /// Likewise a direct call: overriding SetCurrentValue or SetFetchedValue does not cover values
    /// written through this method.
    /// </summary>
    public virtual void SetCurrentAndFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value)
    {
      m_nextCache.SetCurrentAndFetchedValue(locator, structuralFeature, value);
    }

    public virtual bool GetExtentIsCurrent(IClass c)
    {
      return m_nextCache.GetExtentIsCurrent(c);
    }

    /// <summary>
    /// Extent state for a class is kept entirely in the next cache; this layer adds no invalidation
    /// of its own.
    /// </summary>
    public virtual void InvalidateExtent(IClass c)
    {
      m_nextCache.InvalidateExtent(c);
    }

    public virtual void SetExtentCurrent(IClass c)
    {
      m_nextCache.SetExtentCurrent(c);
    }

    /// <summary>
    /// Not virtual, and returns the next cache's own collection, so changes made through it act on
    /// that cache's delete stack.
    /// </summary>
    public System.Collections.Generic.ICollection<Locator> DeleteStack
    {
      get { return m_nextCache.DeleteStack; }
    }

    #endregion
  }
}
