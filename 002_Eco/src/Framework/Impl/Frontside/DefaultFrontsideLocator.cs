/*
 * Presents one cached object to the rest of the framework as a read-only element, a collection of
 * its members, a container holding one object, and the target of its state machine. Member reads
 * and writes go through the member policies of the ClassFrontsidePolicy chosen at construction.
 * The frontend object (loopback) is created lazily. Change subscriptions live in a sparse
 * publisher list: slot -1 is for the object's value, slot -2 for any member, and the other slots
 * are per feature. Delete first checks composite and aggregate ends recursively. It then runs
 * PreDelete, DoDelete and EndDelete inside one undo transaction while the object sits on the
 * cache's delete stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Eco.Cache;
using Eco.FrameworkImpl.Frontside;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Subscription;
using Eco.UmlRt;

namespace Eco.Framework.Impl.Frontside
{
  /// <summary>
  /// The element itself cannot be changed: Assign, Clear and the setters of AsObject and
  /// ObjectInstance throw NotSupportedException. Member values change only through property
  /// adapters, set_MemberByIndex or SetState.
  /// </summary>
  public class DefaultFrontsideLocator : CacheLocator, IObjectInstance, IContent, IPropertyCollection, IStateMachineAccess, IObject, IObjectContainer, IFeatured, IElement, IElementProvider, IEcoObject, INotifyPropertyChanged
  {
    #region Constructor

    public DefaultFrontsideLocator(object owner, IClass umlClass)
    {
      // The owner must be a DefaultFrontsidePolicy, or this cast throws InvalidCastException. The
      // class policy is fixed here and never changes afterwards.
      DefaultFrontsidePolicy defPol = (DefaultFrontsidePolicy)owner;
      ClassPolicy = defPol.GetClassPolicy(umlClass);
    }

    #endregion

    #region Lazy load policy per Class

    /// <summary>
    /// Read from the class policy's owner on every call, so it cannot drift from the class policy.
    /// </summary>
    public DefaultFrontsidePolicy FrontsidePolicy
    {
      get
      {
        return ClassPolicy.Owner;
      }
    }

    public ClassFrontsidePolicy ClassPolicy { get; private set; }

    #endregion

    #region IFrontsideLocator Members

    public IObjectInstance AsIObject()
    {
      return this;
    }

    /// <summary>
    /// Fails once a loopback has been stored, whether by EnsuredLoopBack or by set_LoopBack.
    /// </summary>
    public void AssertLoopbackUnassigned()
    {
      if(m_LoopBack != null)
        throw new InvalidOperationException("Invalid call to internal constructor. Call Create(ServiceProvider) instead");
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Raises the value changed event when the existence of the object changes
    /// </summary>
    public void ExistenceChanged()
    {
      // Slot -1 is the value slot used by SubscribeToValue and IElement.ValueChanged.
      SendEvent(-1, this, new ElementChangedEventArgs(this));
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// The frontend object for this locator. It stays null until EnsuredLoopBack creates it or
    /// set_LoopBack assigns it.
    /// </summary>
    private ILoopBack m_LoopBack = null;

    /// <summary>
    /// Raises the event for loopback member changes
    /// </summary>
    public void MemberChanged(IStructuralFeature feature)
    {
      // With no publishers and no PropertyChanged handler nothing is subscribed, so no event is
      // built.
      if (m_Publishers == null && PropertyChanged == null)
        return;

      // Three notifications go out, in this order: the feature's own publisher, the any-member
      // publisher at slot -2, and then PropertyChanged with the loopback as sender and the feature
      // name.
      IProperty prop = Properties[feature];
      ElementChangedEventArgs args = new ElementChangedEventArgs(prop);
      SendEvent(feature.IndexInAllStructuralFeatures, prop, args);
      SendEvent(-PROPERTY_CHANGED_SUBSCRIPTION_INDEX, this, args);
      if (PropertyChanged != null)
        PropertyChanged(m_LoopBack, new PropertyChangedEventArgs(prop.StructuralFeature.Name));
    }

    #endregion

    #region IElement Members

    public void Assign(IElement element)
    {
      throw new NotSupportedException("Element is ReadOnly");
    }

    public void Clear()
    {
      throw new NotSupportedException("Element is ReadOnly");
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Returns this instance if readOnly, a clone of this instance if not.
    /// </summary>
    public IElement CloneValue(bool readOnly)
    {
      // Subscribes the active subscriber to this object's value even when no copy is made.
      AutoSubscribe();
      if(readOnly)
        return this;
      // A writable result is a new variable of this class that is assigned this object, so changes
      // to the variable leave this element as it was.
      IElement clone = FrontsidePolicy.VariableFactory.CreateVariable(UmlClass);
      clone.Assign((IElement) this);
      return clone;
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Deletes the object and, depending on the delete actions of its association ends, its parts, within an undo transaction.
    /// </summary>
    public void Delete()
    {
      // The delete stack holds the objects whose Delete is still running. A cascade that reaches
      // one of them again returns here instead of recursing without end.
      if (FrontsidePolicy.Cache.DeleteStack.Contains(this))
        return; // Circular reference, this object is already scheduled to be deleted
      if(Deleted)
        throw new InvalidOperationException("Cannot delete an object that is already deleted");
      // The whole check runs before the transaction starts, with a fresh visited set and cascading
      // on. Nothing is changed when it finds a blocking end.
      var nonDeletableReason = InternalCanDelete(new Dictionary<DefaultFrontsideLocator, DefaultFrontsideLocator>(), true);
      if (nonDeletableReason != null)
      {
        // Only the first blocking end found is reported, by its class name and end name.
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Cannot delete object, the relation \"{0}.{1}\" is not empty", nonDeletableReason.Obj.UmlClass.Name, nonDeletableReason.AssociationEnd.Name));
      }

      IUndoService undoService = FrontsidePolicy.UndoService;
      try
      {
        undoService.StartTransaction();
        try
        {
          // Pushed before PreDelete so that nested deletes started by cascades see this object.
          // The finally block pops it even when a step throws.
          FrontsidePolicy.Cache.DeleteStack.Add(this);
          PreDelete();
          DoDelete();
          EndDelete();
        }
        finally
        {
          FrontsidePolicy.Cache.DeleteStack.Remove(this);
        }
        // Commits only after the object has left the stack. Any exception from any step rolls the
        // whole transaction back and is rethrown.
        undoService.CommitTransaction();
      }
      catch (Exception)
      {
        undoService.RollbackTransaction();
        throw;
      }
    }

    public object AsObject
    {
      get
      {
        return GetAsObject();
      }
      set
      {
        throw new NotSupportedException("Element is ReadOnly");
      }
    }

    private object GetAsObject()
    {
      return EnsuredLoopBack;
    }

    /// <summary>
    /// Returns the loopback object cast to the given type
    /// </summary>
    public T GetValue<T>()
    {
      AutoSubscribe();
      return (T)GetAsObject();
    }

    public void SetValue<T>(T value)
    {
      AsObject = value;
    }

    /// <summary>
    /// Returns a list with the loopback as its single item, or an empty list when the loopback is
    /// null.
    /// </summary>
    public IList<T> GetAsIList<T>()
    {
      AutoSubscribe();
      object obj = GetAsObject();
      List<T> list = new List<T>();
      if (obj != null)
        list.Add((T)obj);
      return list;
    }

    public ContentType ContentType
    {
      get
      {
        return ContentType.Object;
      }
    }

    public bool Deleted
    {
      get
      {
        // Fetches the object from persistence first when the cache has not default-fetched it, so
        // the existence state read below is current.
        AutoSubscribe();
        EnsureFetched();
        return FrontsidePolicy.Cache.GetExistenceState(this) == ExistenceState.Deleted;
      }
    }

    public void EnsureFetched()
    {
      if(!FrontsidePolicy.Cache.IsDefaultFetched(this))
        ServiceProvider.GetEcoService<IPersistenceService>().EnsureObject(this);
    }

    public bool IsProperty
    {
      get
      {
        return false;
      }
    }

    public IProperty this[IStructuralFeature feature]
    {
      get
      {
        // All three indexers reach a property adapter through a member policy. This one uses the
        // feature's index among all structural features.
        return GetItem(ClassPolicy.GetMemberPolicy(feature.IndexInAllStructuralFeatures));
      }
    }

    public IProperty this[int index]
    {
      get
      {
        return GetItem(ClassPolicy.GetMemberPolicy(index));
      }
    }

    /// <summary>
    /// Loopback indexes are mapped to member policies by the class policy and need not equal
    /// structural feature indexes.
    /// </summary>
    public IProperty GetByLoopbackIndex(int loopbackIndex)
    {
      return GetItem(ClassPolicy.GetMemberPolicyByLoopbackIndex(loopbackIndex));
    }

    public IProperty this[string name]
    {
      get
      {
        // Unknown names throw ArgumentException naming the class and the member.
        IStructuralFeature feature = UmlClass.AllStructuralFeatures.GetItemByName(name);
        if (feature == null)
        {
          throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "{0}: No member named {1}", UmlClass.Name, name));
        }
        return this[feature];
      }
    }

    private IProperty GetItem(MemberFrontsidePolicy memberPolicy)
    {
      // The member policy supplies the adapter for this locator on every access.
      return memberPolicy.GetPropertyAdapter(this);
    }
    public ILoopBack EnsuredLoopBack
    {
      get
      {
        // The first access creates the frontend object through the class policy; later accesses
        // reuse it.
        if (m_LoopBack == null)
          m_LoopBack = (ILoopBack)ClassPolicy.CreateFrontendObject(this);
        return m_LoopBack;
      }
		}
		#endregion

		#region ILoopCallBack Members

    /// <summary>
    /// Getter path for the loopback. The active subscriber is subscribed only to this member, not
    /// to the whole object, before the member policy retrieves the value.
    /// </summary>
    public object get_MemberByIndex(int index)
    {
      MemberFrontsidePolicy memberPol = ClassPolicy.GetMemberPolicyByLoopbackIndex(index);
      ISubscriber subscriber = FrontsidePolicy.AutoSubscriptionService.ActiveSubscriber;
      if (subscriber != null)
        SubscribeToMember(memberPol.Feature, subscriber);
      return memberPol.RetrieveMemberValue(this);
    }

    public bool Mutable
    {
      get { return false;}
    }

    public IPropertyCollection Properties
    {
      get { return this; }
    }

    public bool ReadOnly
    {
      get { return true; }
    }

    public IEcoServiceProvider ServiceProvider
    {
      get { return FrontsidePolicy.ServiceProvider; }
    }

		public override IClass UmlClass
		{
			get { return ClassPolicy.UmlClass; }
		}

		public IClassifier UmlType
		{
			get { return ClassPolicy.UmlClass; }
		}

    public IUndoService UndoService
    {
      get { return FrontsidePolicy.UndoService; }
    }

    #endregion

    #region IElement Members

    public IElementCollection GetAsCollection()
    {
      // Wraps this object in a constant ordered set of size one.
      IObject[] objs = new IObject[1];
      AutoSubscribe();
      objs[0] = this;
      return (IElementCollection)FrontsidePolicy.VariableFactory.CreateConstant(UmlType.CollectionType.CollectionKinds.OrderedSetType, objs);
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Uses the object's own GetHashCode, while IsEqual compares this locator with the one the
    /// policy finds for the other element.
    /// </summary>
    public int GetIsEqualHashCode()
    {
      return GetHashCode();
    }

    // Subscribes the active auto subscriber, if any, to value changes of the object
    private void AutoSubscribe()
    {
      ISubscriber subscriber = FrontsidePolicy.AutoSubscriptionService.ActiveSubscriber;
      if (subscriber != null)
        SubscribeToValue(subscriber);
    }
    #endregion

    #region Delete

    /// <summary>
    /// True only for a container that currently holds nothing. A member that is not an
    /// IObjectContainer counts as non-empty, so a Prohibit end holding one blocks deletion.
    /// </summary>
    public bool InternalCanDelete_CheckEmpty(IProperty member)
    {
      IObjectContainer objCont = member as IObjectContainer;
      if (objCont != null)
        return objCont.Count == 0;
      return false;
    }

    /// <summary>
    /// Runs the deletability check on every object reachable through the member and returns the
    /// first reason found. A single-object end is checked only when it holds an object (Count 1).
    /// Other members yield null.
    /// </summary>
    public NonDeletableReason InternalCanDelete_CascadeCanDelete(Dictionary<DefaultFrontsideLocator, DefaultFrontsideLocator> checkedObjects, bool cascade, IProperty member)
    {
      IObjectList list = member as IObjectList;
      if (list != null)
      {
        IObjectList objectList = (IObjectList)list;
        // Fetches every item before the loop. For an empty list the range is 0 to -1.
        objectList.EnsureRange(0, objectList.Count-1);
        for (int i = 0; i < objectList.Count; i++)
        {
          NonDeletableReason reason = ((DefaultFrontsideLocator)objectList[i]).InternalCanDelete(checkedObjects, cascade);
          if (reason != null)
            return reason;
        }
      }
      else
      {
        IObject obj = member as IObject;
        if (obj != null)
        {
          if (obj.Count == 1)
          {
            return ((DefaultFrontsideLocator)obj.ObjectInstance).InternalCanDelete(checkedObjects, cascade);
          }
        }
      }
      return null;
    }


    /// <summary>
    /// Deletes all objects held by the given member.
    /// </summary>
    public void Delete_CascadeDelete(IProperty member)
    {
      // Deletes from the end of the list one item at a time. The link is removed before the child
      // is deleted. For three items the indexes are 2, 1 and 0. Count is re-read on each pass, so
      // the loop ends when the list is empty.
      IObjectList objectList = member as IObjectList;
      if (member.ContentType == ContentType.ObjectList)
      {
        objectList.EnsureRange(0, objectList.Count-1); // Ensures that all items are fetched from database

        while (objectList.Count > 0)
        {
          int index = objectList.Count - 1;
          IObjectInstance child = objectList[index];
          // Removing from List
          objectList.RemoveAt(index);
          child.Delete();
        } // END while objectList.Count > 0
      }
      else if (member.ContentType == ContentType.Object)
      {
				// The instance is read before Clear drops the link. It is deleted only if the end
				// actually held an object.
				IObjectInstance objectInstance = ((IObject)member).ObjectInstance;
				((IObjectContainer) member).Clear();
				if (objectInstance != null && objectInstance.Count > 0)
				{
					objectInstance.Delete();
				}
      }
    }

    /// <summary>
    /// Does the delete operation.
    /// </summary>
    private void DoDelete()
    {
      // The loop runs over Properties.Count, which equals AllStructuralFeatures.Count, so i serves
      // as both the structural index and the property index. Attributes and derived ends are
      // skipped.
      for (int i = 0; i < Properties.Count; i++)
      {
        IStructuralFeature feature = UmlClass.AllStructuralFeatures[i];
        if (feature.FeatureType != FeatureType.AssociationEnd)
          continue;

        IAssociationEnd assocEnd = feature as IAssociationEnd;
        if (assocEnd.IsDerived)
          continue;

        if (assocEnd.Aggregation == AggregationKind.Composite)
        {
          switch (assocEnd.DeleteAction)
          {
            case DeleteAction.Cascade:
              Delete_CascadeDelete(this[i]);
              break;
            case DeleteAction.Allow:
              ((IObjectContainer)this[feature.IndexInAllStructuralFeatures]).Clear();
              break;
            case DeleteAction.Prohibit:
              // Do nothing, check was done before
              break;
          }
        }
        else if (assocEnd.AssociationEndKind != AssociationEndKind.ToLinkObject)
        {
          // Links of every other end are removed: defer to class policy (null is passed as value).
          // The read-only list of link objects goes with the links of its main end.
          ClassPolicy.GetMemberPolicy(i).ApplyMemberValue(this, null, false);
        }
      }
    }

    /// <summary>
    /// Calls the optional PreDelete method found by the class policy on the loopback. With
    /// parameters, it receives one boolean that starts true and may be set to false to veto the
    /// delete. Without parameters, any exception it raises becomes an EcoObjectDeleteException.
    /// </summary>
    private void PreDelete()
    {
      MethodInfo preDeleteMethod = ClassPolicy.GetPreDeleteMethod();
      if (preDeleteMethod != null)
      {
        if (preDeleteMethod.GetParameters().Length > 0)
        {
          bool canDelete = true; ;
          // Only one argument is passed. Reflection copies a by-ref argument back into the array,
          // which is why parameters[0] is read after the call. A method with more parameters makes
          // Invoke throw, and that exception is rethrown below.
          object[] parameters = new object[] { canDelete };
          try
          {
            preDeleteMethod.Invoke(EnsuredLoopBack, parameters);
            canDelete = (bool)parameters[0];
          }
          catch (Exception ex)
          {
            // MethodInfo.Invoke wraps exceptions from the called method in
            // TargetInvocationException. The inner exception is thrown instead.
            if (ex is TargetInvocationException && ex.InnerException != null)
              throw ex.InnerException;
            throw;
          }
          if (!canDelete)
            throw new EcoObjectDeleteException("object cannot be deleted because PreDelete failed");
        }
        else
        {
          try
          {
            preDeleteMethod.Invoke(EnsuredLoopBack, new object[] { });
          }
          catch (Exception ex)
          {
            if (ex is TargetInvocationException && ex.InnerException != null)
              throw new EcoObjectDeleteException("object cannot be deleted because PreDelete raised an exception", ex.InnerException);
            throw new EcoObjectDeleteException("object cannot be deleted because PreDelete raised an exception", ex);
          }
        }
      }
    }

    private void EndDelete()
    {
      ICache cache = FrontsidePolicy.Cache;

      // A deleted object that is saved (Current) becomes Modified, so its deletion is saved; a new
      // one (Modified, never saved) becomes Current. It and an object that is not persistent at
      // all (Transient) are destroyed in the cache at once.
      cache.SetExistenceState(this, ExistenceState.Deleted);
      switch (cache.GetPersistenceState(this))
      {
        case PersistenceState.Current:
          cache.SetPersistenceState(this, PersistenceState.Modified);
          break;

        case PersistenceState.Transient:
          break;

        case PersistenceState.Modified:
          cache.SetPersistenceState(this, PersistenceState.Current);
          break;
      }

      // Traced: a Current object becomes Modified and stays in the cache for saving. A Modified
      // object becomes Current and is destroyed. A Transient object stays Transient and is
      // destroyed.
      if (cache.GetPersistenceState(this) != PersistenceState.Modified)
      {
        cache.DestroyObject(this);
      }
    }
    #endregion

    #region IMemberAccess Members

    /// <summary>
    /// Setter path for the loopback. The loopback index is mapped to a member policy, which applies
    /// the value.
    /// </summary>
    public void set_MemberByIndex(int index, Object value)
    {
      ClassPolicy.GetMemberPolicyByLoopbackIndex(index).ApplyMemberValue(this, value, false);
    }

    #endregion

    #region Subscriber handling

    #region Internal subscriber methods

    /// <summary>
    /// Used negated, as slot -2, for subscriptions to changes of any member.
    /// </summary>
    private const int PROPERTY_CHANGED_SUBSCRIPTION_INDEX = 2;

    /// <summary>
    /// Null until the first subscription. SendEvent removes the slots that no longer have
    /// subscribers.
    /// </summary>
    private PublisherList m_Publishers;

    private Publisher EnsuredPublisherForIndex(int index)
    {
      if (m_Publishers != null)
      {
        Publisher pub = m_Publishers[index];
        if (pub != null)
          return pub;
      }
      // EnsurePublisher may return a different list instance, so the field is reassigned before
      // the slot is read.
      m_Publishers = PublisherList.EnsurePublisher(m_Publishers, index);
      return m_Publishers[index];
    }

    private Publisher PublisherForIndex(int index)
    {
      return m_Publishers == null ? null : m_Publishers[index];
    }

    private bool SendEvent(int index, object sender, EventArgs args)
    {
      if (m_Publishers == null)
        return false;
      Publisher pub = m_Publishers[index];
      if (pub == null)
        return false;
      // A publisher that reports no remaining subscriptions is removed from its slot. False means
      // nobody was reached.
      bool hasSubscriptions = pub.Send(sender, args);
      if (!hasSubscriptions)
        m_Publishers = m_Publishers.Remove(index);
      return hasSubscriptions;
    }
    #endregion

    /// <summary>
    /// Subscribe to value changes of any member of the object
    /// </summary>
    public void SubscribeToPropertyChanged(ISubscriber subscriber)
    {
      EnsuredPublisherForIndex(-PROPERTY_CHANGED_SUBSCRIPTION_INDEX).AddSubscription(subscriber);
    }
    /// <summary>
    /// Subscribe to value changes of a specific member
    /// </summary>
    public void SubscribeToMember(IStructuralFeature member, ISubscriber subscriber)
    {
      EnsuredPublisherForIndex(member.IndexInAllStructuralFeatures).AddSubscription(subscriber);
    }
    /// <summary>
    /// Subscribe to value changes on the object. This includes when the value object is null or is of another type
    /// </summary>
    public void SubscribeToValue(ISubscriber subscriber)
    {
      EnsuredPublisherForIndex(-1).AddSubscription(subscriber);
    }
    #region Simple .net subscriber methods
    public void AddValueChanged(IStructuralFeature member, System.EventHandler handler)
    {
      // Plain .NET handlers share the feature's publisher with subscribers. Removing a handler
      // also creates the publisher if it is missing.
      EnsuredPublisherForIndex(member.IndexInAllStructuralFeatures).Event += handler;
    }

    public void RemoveValueChanged(IStructuralFeature member, System.EventHandler handler)
    {
      EnsuredPublisherForIndex(member.IndexInAllStructuralFeatures).Event -= handler;
    }
    event System.EventHandler IElement.ValueChanged
    {
      add { EnsuredPublisherForIndex(-1).Event += value; }
      remove { EnsuredPublisherForIndex(-1).Event -= value; }
    }

    /// <summary>
    /// Only for classes that have a state machine: a state machine wrapper initializes the object.
    /// </summary>
    public void LoopbackValid()
    {
      if (UmlClass.StateMachine != null)
      {
        ObjectStateMachine sm = new ObjectStateMachine(this);
        sm.InitializeObject();
      }
    }

    #endregion

    #endregion

    #region INonDeletable Members
    /// <summary>
    /// Checks whether the object and, recursively, the objects it cascades to can be deleted.
    /// Returns the reason when it cannot, null otherwise.
    /// </summary>
    private NonDeletableReason InternalCanDelete(Dictionary<DefaultFrontsideLocator, DefaultFrontsideLocator> checkedObjects, bool cascade)
    {
      // The visited set stops endless recursion through cycles. An object that is already in it
      // yields null, since it is being checked elsewhere in the same walk.
      NonDeletableReason result = null;
      if (checkedObjects.ContainsKey(this))
        return result;
      checkedObjects.Add(this, this);

      for (int i = 0; i < Properties.Count; i++)
      {
        IStructuralFeature feature = UmlClass.AllStructuralFeatures[i];
        if (feature.FeatureType != FeatureType.AssociationEnd)
          continue;

        IAssociationEnd assocEnd = (IAssociationEnd)feature;

        // Traced: A cascades through a composite end to B, and B has a Prohibit end holding one
        // object. The call on A returns a reason carrying B and that end, and the loop stops at
        // the first reason.
        if (!assocEnd.IsDerived && assocEnd.Aggregation == AggregationKind.Composite)
        {
          switch (assocEnd.DeleteAction)
          {
            case DeleteAction.Cascade:
              if(cascade)
              {
                result = InternalCanDelete_CascadeCanDelete(checkedObjects, cascade, this[i]);
              }
                break;
            case DeleteAction.Allow:
              break;
            case DeleteAction.Prohibit:
              if (!InternalCanDelete_CheckEmpty(this[i]))
              {
                result = new NonDeletableReason(this, assocEnd); ;
              }
              break;
          }
        }
        else
        {
          // Non-composite aggregate ends are also walked, with the same cascade flag. A derived
          // composite end lands in this branch but is not Aggregate, so it is skipped.
          if (assocEnd.Aggregation == AggregationKind.Aggregate)
          {
            result = InternalCanDelete_CascadeCanDelete(checkedObjects, cascade, this[i]);
          }
        }
        if (result != null)
          break;
      }
      return result;
    }
    #endregion

    #region IPropertyCollection Members

    /// <summary>
    /// As an object container the locator always holds exactly one object, itself. As a property
    /// collection its count is the number of structural features.
    /// </summary>
    int IObjectContainer.Count
    {
      get { return 1; }
    }

    int IPropertyCollection.Count
    {
      get { return UmlClass.AllStructuralFeatures.Count; }
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Returns false for null, for content that is not an object, and for an empty object element.
    /// Otherwise it compares this locator with the policy's locator for the other instance.
    /// </summary>
    public bool IsEqual(IElement element)
    {
      if (element == null)
        return false;
      if (element.ContentType != ContentType.Object)
        return false;
      IObjectInstance obj = ((IObject)element).ObjectInstance;
      if (obj == null)
        return false;
      return this == FrontsidePolicy.LocatorForIObject(obj);
    }

    #endregion

    #region IEcoObject members
    public bool IsDeletable
    {
      // Runs the full recursive check on every read.
      get { return this.NonDeletableReason == null; }
    }

    public INonDeletableReason NonDeletableReason
    {
      get
      {
        AutoSubscribe();
        return InternalCanDelete(new Dictionary<DefaultFrontsideLocator, DefaultFrontsideLocator>(), true);
      }
    }
    #endregion

    #region IObject Members
    public IObjectInstance ObjectInstance
    {
      get
      {
        return this;
      }
      set
      {
        throw new NotSupportedException("Element is ReadOnly");
      }
    }

    public string DefaultStringRepresentation
    {
      get
      {
        AutoSubscribe();
        // Evaluates the class's default string OCL expression on this object. A null result or a
        // null value gives an empty string.
        IElement result = EcoServiceHelper.GetOclService(ServiceProvider).Evaluate(this, UmlClass.DefaultStringRepresentation);
        if (result != null && result.AsObject != null)
          return result.AsObject.ToString();
        return "";
      }
    }
    #endregion

    #region IObjectInstance Members

    public bool IsNullInstance
    {
      get { return false; }
    }


    public IObjectStateMachine StateMachine
    {
      get
      {
        // A new wrapper is made on every access; no state machine object is kept.
        return new ObjectStateMachine(this);
      }
    }


    public object Invoke(string methodName, object[] parameters)
    {
      IMethod method = UmlClass.AllMethods.GetItemByName(methodName);
      if (method == null)
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Class {0} has no method called {1}", UmlClass.Name, methodName), "methodName");
      return Invoke(method, parameters);
    }

    public object Invoke(IMethod method, object[] parameters)
    {
      // Dispatch order: a trigger fires the state machine; a modelled implementation converts the
      // arguments and goes through the element overload; a MethodInfo is called by reflection on
      // the loopback; otherwise the simple return type's default content, or null.
      if (method.IsTrigger)
      {
        return StateMachine.Trigger(method.Name, parameters);
      }
      else if (method.Implementation != null)
      {
        IVariableFactoryService varFac = FrontsidePolicy.VariableFactory;
        IElement[] parameterValues = new IElement[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
          // Each argument becomes a variable of the declared parameter type. A null argument
          // leaves the variable at its initial value. The parameters array must not be longer than
          // the method's parameter list.
          parameterValues[i] = varFac.CreateVariable(method.Parameters[i].Type);
          if (parameters[i] != null)
          {
            IClassifier type = FrontsidePolicy.TypeSystem.GetClassifierByType(parameters[i].GetType());
            parameterValues[i].AsObject = type.ConvertAsObject(parameters[i], method.Parameters[i].Type);
          }
        }
        return Invoke(method, parameterValues);
      }
      else if (method.MethodInfo != null)
      {
        return method.MethodInfo.Invoke(GetAsObject(), parameters);
      }
      else if (method.ReturnType is ISimpleType)
      {
        return ((ISimpleType)method.ReturnType).DefaultContent;
      }
      return null;
    }

		/// <summary>
		/// A trigger's result is dropped and null is returned. An implementation is evaluated by
		/// the action language with the arguments bound by parameter name. Anything else is
		/// unwrapped to plain objects and sent to the object overload, which then takes its
		/// MethodInfo or default branch.
		/// </summary>
		public object Invoke(IMethod method, IElement[] parameters)
    {
      if (method.IsTrigger)
      {
        StateMachine.Trigger(method.Name, parameters);
        return null;
      }
      if (method.Implementation != null)
      {
        IVariableFactoryService varFac = FrontsidePolicy.VariableFactory;
        IActionLanguageService actionLang = FrontsidePolicy.ActionLanguageService;
        IModifiableVariableList list = varFac.CreateVariableList();
        for (int i = 0; i < parameters.Length; i++)
        {
          list.Add(method.Parameters[i].Name, parameters[i]);
        }
        return actionLang.Evaluate(this, method.Implementation.Body, list).AsObject;
      }
      
      // Fallback to untyped parameters:
      object[] p = new object[parameters.Length];
      for (int i = 0; i < parameters.Length; i++)
      {
        p[i] = parameters[i].AsObject;
      }
      return Invoke(method, p);
    }

		public object InvokeQuery(IMethod method, IElement[] parameters, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
    {
      // A query with an implementation is evaluated by the OCL service, which subscribes both
      // subscribers.
      if (method.IsQuery && method.Implementation != null)
      {
        IVariableFactoryService varFac = FrontsidePolicy.VariableFactory;
        IOclService oclService = FrontsidePolicy.OclService;
        IModifiableVariableList list = varFac.CreateVariableList();
        for (int i = 0; i < parameters.Length; i++)
        {
          list.Add(method.Parameters[i].Name, parameters[i]);
        }
        return oclService.EvaluateAndSubscribe(this, list, method.Implementation.Body, reevaluateSubscriber, resubscribeSubscriber).AsObject;
      }
      else
      {
        // Otherwise the method runs with the resubscribe subscriber active for auto-subscription,
        // so the members it reads subscribe that subscriber.
        using(FrontsidePolicy.AutoSubscriptionService.StartSubscribe(resubscribeSubscriber))
        {
          return Invoke(method, parameters);
        }
      }
    }

    #endregion

    #region IStateMachineAccess Members

    void IStateMachineAccess.SetState(IState value)
    {
      // Records every attribute written by the new state's representation, so that none of them is
      // reset below.
      Dictionary<IAttribute, IAttribute> usedAttributes = new Dictionary<IAttribute, IAttribute>();
      foreach (IStateRepresentationPart part in value.Representation)
      {
        usedAttributes[part.Attribute] = part.Attribute;
        int index = part.Attribute.IndexInAllStructuralFeatures;
        ClassPolicy.GetMemberPolicy(index).ApplyMemberValue(this, part.Value, true);
      }
      IStateMachine stateMachine = value.TopSimpleRegion.StateMachine;
      // State attributes of regions the object is currently in also count as used.
      foreach (IRegion region in stateMachine.Regions)
        CheckActiveRegion(region, usedAttributes);
      foreach (IAttribute attribute in value.TopSimpleRegion.StateMachine.AllStateAttributes)
      {
        if (usedAttributes.ContainsKey(attribute))
          continue;
        int index = attribute.IndexInAllStructuralFeatures;
        // Each remaining state attribute is cleared to null if nullable, or to an empty string if
        // it is a string. Any other attribute keeps its value.
        if (attribute.AllowNull)
          ClassPolicy.GetMemberPolicy(index).ApplyMemberValue(this, null, true);
        else if (attribute.Type_.ObjectType == typeof(string))
          ClassPolicy.GetMemberPolicy(index).ApplyMemberValue(this, "", true);
      }
    }

    /// <summary>
    /// Walks the region and, recursively, every substate's regions. It marks the state attribute of
    /// each region the object is currently in.
    /// </summary>
    private void CheckActiveRegion(IRegion r, Dictionary<IAttribute, IAttribute> usedAttributes)
    {
			if (r.StateAttribute != null && StateMachine.IsInRegion(r))
				usedAttributes[r.StateAttribute] = r.StateAttribute;
      foreach (IState state in r.States)
        foreach (IRegion subRegion in state.Regions)
          CheckActiveRegion(subRegion, usedAttributes);
    }

    #endregion
    #region IFrontsideLocator Members


    public IObjectInstance GetOwner()
    {
      return this;
    }

    #endregion

    #region IFrontsideLocator Members


    /// <summary>
    /// Stores the frontend object directly. After this call, AssertLoopbackUnassigned throws.
    /// </summary>
    public void set_LoopBack(ILoopBack value)
    {
      m_LoopBack = value;
    }

    #endregion

    #region IElement Members
    public IObjectList GetAsList()
    {
      // The constant built by GetAsCollection is cast to an object list.
      return (IObjectList)GetAsCollection();
    }

    #endregion

    #region IElementProvider Members

    IElement IElementProvider.Element
    {
      get { return this; }
    }

    #endregion

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region IEcoObject Members

    IObjectInstance IEcoObject.AsIObject()
    {
      return this;
    }

    #endregion
  }

  /// <summary>
  /// Names the object and the association end that blocked a delete. Delete puts both names into
  /// its error message.
  /// </summary>
  public class NonDeletableReason : INonDeletableReason
  {
    #region INonDeletableReason Members
    public IObjectInstance Obj { get; private set; }
    public IAssociationEnd AssociationEnd { get; private set; }
    #endregion
    public NonDeletableReason(IObjectInstance obj, IAssociationEnd associationEnd)
    {
      Obj = obj;
      AssociationEnd = associationEnd;
    }
  }
}
