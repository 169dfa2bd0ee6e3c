/*
 * Base for object collections that drop objects from themselves when those objects are deleted. It
 * keeps a single ObjectDeletedAdapter registered with the extent service for the least common
 * class of all members seen so far. Each added element may widen that class, which replaces the
 * adapter. When a deletion arrives through the adapter, the object is removed via InternalRemove.
 * Toggling RemoveDeletedObjects, or any other MajorChange, deactivates the adapter and
 * resubscribes over all current members. With the flag off, nothing is subscribed.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Subscription;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// Base class for ObjectCollection colection handles (Constant and Variable).
  /// </summary>
  /// <preliminary/>
  internal abstract class ObjectCollectionAutoremoveImpl : ObjectCollectionImpl
  {
    /// <summary>
    /// Least common class of the members subscribed so far; null until the first non-null member is
    /// subscribed.
    /// </summary>
    private IClass subscribedClass;
    private ObjectDeletedAdapter adapter;
    /// <summary>
    /// Starts on, so new collections follow deletions by default.
    /// </summary>
    private bool m_RemoveDeletedObjects = true;

    protected ObjectCollectionAutoremoveImpl(
      IElementImplContext elementImplContext,
      ICollectionType umlCollectionType,
      object initialValue)
      : base(elementImplContext, umlCollectionType, initialValue)
    {
    }

    protected ObjectCollectionAutoremoveImpl(
      IElementImplContext elementImplContext,
      ObjectCollectionImpl value)
      : base(elementImplContext, value)
    {
      // A copied collection starts with members already in place, so it must subscribe for all of
      // them now.
      SubscribeToAllObjects();
    }

    #region IAutoremoveObjectCollection Members

    public override bool RemoveDeletedObjects
    {
      get
      {
        return m_RemoveDeletedObjects;
      }
      set
      {
        if (value != m_RemoveDeletedObjects)
        {
          m_RemoveDeletedObjects = value;
          // Rebuilding via MajorChange handles both directions: turning the flag off leaves no
          // adapter, because SubscribeToObject returns early; turning it on subscribes for every
          // member.
          MajorChange();
        }
      }
    }
    #endregion

    #region Add, DoReceive, SubscribeToAllObjects, SubscribeToObject and OnThisSubscriberAdapterDeleted

    protected override void ElementAdded(IElement element)
    {
      SubscribeToObject((IObjectInstance)element);
    }

    protected override void MajorChange()
    {
      // Deactivate before dropping the reference so the old adapter stops delivering deletions.
      if (adapter != null)
        adapter.Deactivate();
      adapter = null;
      subscribedClass = null;
      SubscribeToAllObjects();
    }


    private void SubscribeToAllObjects()
    {
      // Walks from last to first; the order does not matter, since the result is the common type
      // of all members.
      int i = Count;
      while (i-- > 0)
        SubscribeToObject(InternalGetByIndex(i));
    }


    private void SubscribeToObject(IObjectInstance obj)
    {
      if (!m_RemoveDeletedObjects)
        return;
      // A Count of 0 marks a null object reference, which cannot be deleted and needs no
      // subscription.
      if (obj.Count == 0)
        return; // Null obj
      IClass newSubscribedClass;
      if (subscribedClass == null)
        newSubscribedClass = obj.UmlClass;
      else
        newSubscribedClass = subscribedClass.LeastCommonType(obj.UmlClass) as IClass;
      // If the class is unchanged, the existing adapter already covers this object.
      if (subscribedClass != null && subscribedClass.IsSame(newSubscribedClass)) // No change
        return;
      IExtentService extentService = (IExtentService)obj.ServiceProvider.GetEcoService(typeof(IExtentService));
      // Without an extent service, subscribedClass and the adapter are left as they were.
      if (extentService == null)
        return; // Can't do anything.

      subscribedClass = newSubscribedClass; // Note, at this time, Handle.SubscribedClass is <b>not</b> equivalent to obj.Umlclass if UmlClass is an interface or abstract class.

      if (adapter != null)
        adapter.Deactivate();

      // A fresh adapter each time, so the deactivated one cannot affect the new subscription.
      adapter = new ObjectDeletedAdapter(this);
      extentService.SubscribeToObjectRemoved(adapter, subscribedClass);
    }

    private void _ReceiveObjectDeleted(IObjectInstance obj)
    {
			InternalRemove(obj, true);
    }

    #endregion
    #region Private inner class ObjectDeletedAdapter
    /// <summary>
    /// Bridges extent service notifications to the owning collection, which is handed to the base
    /// as the actual subscriber.
    /// </summary>
    private sealed class ObjectDeletedAdapter : SubscriberAdapterBase
    {
      public ObjectDeletedAdapter(ObjectCollectionAutoremoveImpl subscriber)
        : base(subscriber)
      {
      }

      protected override void DoReceive(object sender, EventArgs e, object actualSubscriber)
      {
        if (actualSubscriber == null)
          throw new ArgumentNullException("actualSubscriber");
        if (e == null)
          throw new ArgumentNullException("e");
        ((ObjectCollectionAutoremoveImpl)actualSubscriber)._ReceiveObjectDeleted((IObjectInstance)((ElementChangedEventArgs)e).Element);
      }
    }
    #endregion
  }
}
