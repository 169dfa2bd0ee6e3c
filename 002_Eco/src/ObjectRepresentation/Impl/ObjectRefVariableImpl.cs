using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// Internal implementation of IObjectRefVariable
  /// </summary>
  internal sealed class ObjectRefVariableImpl : IObjectReference, IVariable
  {
    /// <summary>
    /// Created lazily on the first subscription or ValueChanged handler and dropped again when the
    /// last handler is removed, so a variable nobody watches holds no publisher.
    /// </summary>
    private Subscription.Publisher m_Publisher = null;
    private readonly IClass m_StaticUmlClass;
    private readonly IElementImplContext m_ElementImplContext;
    private IObjectInstance m_Object;

    /// <summary>
    /// Registers whatever subscriber the context currently collects for, so any read of the value
    /// makes that subscriber depend on this variable; a null subscriber means nobody is collecting.
    /// </summary>
    private void AutoSubscribe()
    {
      Subscription.ISubscriber autoSubscriber = m_ElementImplContext.CurrentAutoSubscriber;
      if (autoSubscriber != null)
        SubscribeToValue(autoSubscriber);
    }

    #region IElement Members

    /// <summary>
    /// Subscribes before delegating so callers that hash the value are told when the referenced
    /// object changes.
    /// </summary>
    int IElement.GetIsEqualHashCode()
    {
      AutoSubscribe();
      return ((IElement)m_Object).GetIsEqualHashCode();
    }
    
    /// <summary>
    /// A non-object element never compares equal; only IObject arguments reach the wrapped
    /// instance's comparison.
    /// </summary>
    bool IElement.IsEqual(IElement element)
    {
      AutoSubscribe();
      IObject elementObject = element as IObject;
      if (elementObject == null)
        return false;
      else
        return ((IElement)m_Object).IsEqual(elementObject);
    }

    ContentType IElement.ContentType
    {
      get { return ContentType.Object; }
    }

    bool IElement.Mutable
    {
      get { return true; }
    }

    bool IElement.ReadOnly
    {
      get { return false; }
    }

    bool IElement.IsProperty
    {
      get { return false; }
    }

    IClassifier IElement.UmlType
    {
      get { return UmlClass; }
    }

    #endregion

    private IClass StaticUmlClass
    {
      get { return m_StaticUmlClass; }
    }

    /// <summary>
    /// Initializes an RefVariableImpl
    /// </summary>
    /// <param name="umlClass">The value of the UmlClass properties.</param>
    /// <param name="initialValue">The value of the variable.</param>
    public ObjectRefVariableImpl(IElementImplContext elementImplContext, IClass umlClass, IObjectInstance initialValue)
    {
      m_StaticUmlClass = umlClass;
      m_ElementImplContext = elementImplContext;
      SetObject(initialValue);
    }

    /// <summary>
    /// Initializes an RefVariableImpl to the value null.
    /// </summary>
    public ObjectRefVariableImpl(IElementImplContext elementImplContext, IClass umlClass)
    {
      m_StaticUmlClass = umlClass;
      m_ElementImplContext = elementImplContext;
      SetToNull();
    }

    /// <summary>
    /// Skips the assignment when the variable already holds a null value (Count is 0), so no change
    /// event is raised for null to null.
    /// </summary>
    private void SetToNull()
    {
      if (m_Object == null || Count != 0)
        SetObject(new ObjectNullImpl(m_ElementImplContext, m_StaticUmlClass));
    }

    /// <summary>
    /// Single path for every change: rejects null and objects that are not of the static class,
    /// stores the instance only when it differs, and raises ValueChanged only when the stored
    /// reference actually changed.
    /// </summary>
    private void SetObject(IObject o)
    {
      // save old value
      IObjectInstance oldValue = m_Object;

      // check clearing
      if (o == null)
        throw new ArgumentNullException("o");

      // check if we have an UmlClass and the new value is of that type
      if (StaticUmlClass != null && !o.UmlType.IsA(StaticUmlClass))
        throw new ArgumentTypeException(o.UmlType.ObjectType, StaticUmlClass.ObjectType);

      // assign new value if different
      if (oldValue == null || !o.IsEqual(oldValue))
        m_Object = o.ObjectInstance;

      // publish event of changed value if changed
      if (oldValue != m_Object)
        OnValueChanged();
    }

    #region IObjectRefValue Members

    /// <summary>
    /// Reports the class of the current object, which can be a subclass of the static class given
    /// at construction.
    /// </summary>
    public IClass UmlClass
    {
      get {
        AutoSubscribe();
        return m_Object.UmlClass; }
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// Assign the variable. You may subscribe to the ValueChanged event.
    /// </summary>
    /// <param name="element">The new value of the variable.</param>
    public void Assign(IElement element)
    {
      // check argument
      if (element == null)
        throw new ArgumentNullException("element");

      // check correct content type
      if (element.ContentType != ContentType.Object)
            throw new ArgumentTypeException(typeof(IObject));

      // assign it through SetObject (handles notification of subscribers)
      SetObject((IObject)element);
    }

    /// <summary>
    /// Gets or sets the content of the ObjectRef as an object.
    /// </summary>
    public object AsObject
    {
      get {
        AutoSubscribe();
        return m_Object.AsObject; }
      // A null assignment becomes a typed null object rather than a null reference, so m_Object
      // stays non-null for the delegating members.
      set
      {
        if (value == null)
          SetToNull();
        else {
          // check correct content type
          IEcoObject ecoObject = value as IEcoObject;
          if (ecoObject == null)
                throw new ArgumentTypeException(typeof(IEcoObject));

          // assign it through SetObject (handles notification of subscribers)
          SetObject(ecoObject.AsIObject());
        }
      }
    }

    T IElement.GetValue<T>()
    {
      return (T)AsObject;
    }

    void IElement.SetValue<T>(T value)
    {
      AsObject = value;
    }

    /// <summary>
    /// Returns an empty list when AsObject is null, otherwise a one-item read-only list.
    /// </summary>
    IList<T> IElement.GetAsIList<T>()
    {
      List<T> retVal = new List<T>();
      if (AsObject != null)
        retVal.Add((T)AsObject);
      return retVal.AsReadOnly();
    }

    /// <summary>
    /// Gets the Content as a set element.
    /// </summary>
    /// <returns>A non a mutable set element.</returns>
    public IElementCollection GetAsCollection()
    {
      AutoSubscribe();
      return m_Object.GetAsCollection();
    }

    /// <summary>
    /// Gets a finitelist whose values are the same as the collection (eg lists).
    /// </summary>
    /// <returns>The requested list</returns>
    public IObjectList GetAsList()
    {
      AutoSubscribe();
      return m_Object.GetAsList();
    }

    /// <summary>
    /// The Count of the set/list/collection, in this except 0 in the case of null value.
    /// </summary>
    public int Count
    {
      get
      {
        AutoSubscribe();
        return m_Object.Count;
      }
    }

    /// <summary>
    /// Clears a variable - in this case it is set to null.
    /// </summary>
    public void Clear()
    {
      // Unlike SetToNull, this null object is built without the static class, and the event is
      // raised directly without going through SetObject.
      if (Count != 0)
      {
        m_Object = new ObjectNullImpl(m_ElementImplContext);
        OnValueChanged();
      }
    }

    /// <summary>
    /// The collection of properties.
    /// </summary>
    public IPropertyCollection Properties
      {
        get
        {
          AutoSubscribe();
          return m_Object.Properties;
        }
      }

    public IEcoServiceProvider ServiceProvider
    {
      get { return m_Object.ServiceProvider; }
    }

    public void EnsureFetched()
    {
      m_Object.EnsureFetched();
    }

    /// <summary>
    /// Is the reference deleted
    /// </summary>
    public bool Deleted
    {
      get
      {
        AutoSubscribe();
        return m_Object.Deleted;
      }
    }

    /// <summary>
    /// Is it deletable.
    /// </summary>
    public bool IsDeletable
    {
      get
      {
        AutoSubscribe();
        return m_Object.IsDeletable;
      }
    }

    /// <summary>
    /// Reason why an element is not deletable.
    /// </summary>
    public INonDeletableReason NonDeletableReason
    {
      get
      {
        AutoSubscribe(); 
        return m_Object.NonDeletableReason;
      }
    }

    /// <summary>
    /// Deletes the object in an exception-safe manner (shall not throw)
    /// </summary>
    public void Delete()
    {
      m_Object.Delete();
    }

    /// <summary>
    /// Returns a copy of the value.
    /// </summary>
    /// <param name="readOnly">Should the copy be readonly.</param>
    /// <returns>The new non dynamic element.</returns>
    public IElement CloneValue(bool readOnly)
    {
      AutoSubscribe();
      // A read-only clone is the wrapped instance itself, while a writable clone is a new variable
      // typed by the current object's class, not the static class.
      return readOnly ? (IElement)m_Object : new ObjectRefVariableImpl(m_ElementImplContext, UmlClass, m_Object);
    }

    private Subscription.Publisher EnsuredPublisher
    {
      get
      {
        if (m_Publisher == null)
          m_Publisher = new Subscription.Publisher();
        return m_Publisher;
      }
    }

    /// <summary>
    /// Subscribe to the the value.
    /// </summary>
    /// <param name="subscriber">The subscriber.</param>
    public void SubscribeToValue(Subscription.ISubscriber subscriber)
    {
      EnsuredPublisher.AddSubscription(subscriber);
    }

    /// <summary>
    /// Notified when Value changes. Remember to remove the subscription to avoid memory leaks.
    /// </summary>
    event EventHandler IElement.ValueChanged
    {
      // Removing handlers frees the publisher once none remain; the remove path assumes a
      // publisher already exists.
      add { EnsuredPublisher.Event += value; }
      remove
      {
        EnsuredPublisher.Event -= value;
        if (!m_Publisher.HasSubscribers)
          m_Publisher = null;
      }
    }

    /// <summary>
    /// Without a publisher nobody has subscribed, so there is nothing to send.
    /// </summary>
    private void OnValueChanged()
    {
      // if there are any subscribers, publish an event to them
      if (m_Publisher != null)
        m_Publisher.Send(this, new ElementChangedEventArgs(this));
    }

    #endregion

    #region IVariable Members

    IClassifier IVariable.StaticUmlType
    {
      get { return StaticUmlClass; }
    }

    #endregion

    #region IObjectInstance Members

    /// <summary>
    /// Gets the wrapped object.
    /// </summary>
    public IObjectInstance ObjectInstance
    {
      get
      {
        AutoSubscribe();
        return m_Object;
      }
    }

    /// <summary>
    /// Setting through this interface goes through Assign, so the content-type and class checks and
    /// the notification apply.
    /// </summary>
    IObjectInstance IObjectReference.ObjectInstance
    {
      get
      {
        AutoSubscribe();
        return m_Object;
      }
      set
      {
        Assign(value);
      }
    }

    string IObject.DefaultStringRepresentation
    {
      get
      {
        AutoSubscribe();
        return (m_Object != null ? m_Object.DefaultStringRepresentation : "");
      }
    }

    #endregion

    #region IElementProvider Members

    IElement IElementProvider.Element
    {
      get { return this; }
    }

    #endregion

    #region IEcoObject Members

    IObjectInstance IEcoObject.AsIObject()
    {
      return ObjectInstance;
    }

    #endregion

  }

}
