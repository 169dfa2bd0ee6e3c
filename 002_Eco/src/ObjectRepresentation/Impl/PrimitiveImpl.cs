using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Services;
using Eco.ObjectRepresentation;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// A readonly primitive value.
  /// </summary>
  public abstract class PrimitiveImpl : IPrimitive
  {
    /// <summary>
    /// Sentinel distinct from every real value, so an explicit null can be told apart from "never
    /// set".
    /// </summary>
    private static readonly object c_Unassigned = new object();

    #region Data members

    private readonly IDataType m_UmlDataType;
    private readonly IElementImplContext m_ElementImplContext;
    private object m_AsObject = c_Unassigned;

    #endregion

    public abstract bool ReadOnly { get; }

    /// <summary>
    /// Throws when the element was built without a context, so cloning and collection conversion
    /// need one.
    /// </summary>
    public IElementImplContext ElementImplContext
    {
      get
      {
        if (m_ElementImplContext == null)
          throw new InvalidOperationException("Can't be once on Litteral");
        return m_ElementImplContext;
      }
    }

    /// <summary>
    /// Read-only values never change, so subscribing to them would only add dead subscriptions.
    /// </summary>
    private void AutoSubscribe()
    {
      if (!Mutable)
        return;

      Subscription.ISubscriber autoSubscriber = m_ElementImplContext.CurrentAutoSubscriber;
      if (autoSubscriber != null)
        SubscribeToValue(autoSubscriber);
    }

    #region Construction

    /// <summary>
    /// Passing UnAssigned leaves the value unset; reading AsObject then throws until a value is
    /// assigned.
    /// </summary>
    protected PrimitiveImpl(IElementImplContext elementImplContext,
      IDataType umlDataType, object value)
    {
      // check arguments
      if (umlDataType == null)
        throw new ArgumentNullException("umlDataType");

      m_ElementImplContext = elementImplContext;

      // save uml data type
      m_UmlDataType = umlDataType;

      // set value
      if (value != UnAssigned)
        SetValue(value);
    }

    #endregion
    protected static object UnAssigned
    {
      get { return c_Unassigned; }
    }

    #region IElement Members

    int IElement.GetIsEqualHashCode()
    {
      AutoSubscribe();
      if (m_AsObject == null)
        return 0;
      else
        return m_AsObject.GetHashCode();
    }

    /// <summary>
    /// Accepts null or an instance of the data type's CLR type; an event is raised only when the
    /// stored reference differs from the previous one.
    /// </summary>
    private void SetValue(object value)
    {
      // save old value
      object oldValue = m_AsObject;

      // check clearing
      if (value == null)
      {
        m_AsObject = null;
      }
      else
      {
        // check if new value is of required type to be contained
        if (!m_UmlDataType.ObjectType.IsInstanceOfType(value) && !value.Equals(null))
           throw new ArgumentTypeException(value.GetType(), UmlDataType.ObjectType);

        // assign new value if different
        if (!value.Equals(m_AsObject))
          m_AsObject = value;
      }

      // publish event of changed value if changed
      if (m_AsObject != oldValue)
        OnValueChanged();
    }

    /// <summary>
    /// Duplicates the value.
    /// </summary>
    /// <param name="readOnly">Should the clone be read only.</param>
    /// <returns>Returns the duplicated element.</returns>
    public virtual IElement CloneValue(bool readOnly)
    {
      // A read-only request returns this when already read-only, otherwise a constant copy; a
      // writable request always yields a new variable.
      AutoSubscribe();
      if (readOnly)
      {
        if (ReadOnly)
          return this;
        else
          return new PrimitiveConstantImpl(ElementImplContext, UmlDataType, AsObject);
      } else
        return new PrimitiveVariableImpl(ElementImplContext, UmlDataType, AsObject);
    }

    /// <summary>
    /// Tests equality with another element.
    /// </summary>
    /// <param name="element">The element to compare with.</param>
    /// <returns>The result of the comparison.</returns>
    public virtual bool IsEqual(IElement element)
    {
      AutoSubscribe();
      if (element == null)
        return false;
      else if (AsObject == null)
        return element.AsObject == null;
      else
        return AsObject.Equals(element.AsObject);
    }

    /// <summary>
    /// Assignes the value of an element to this element.
    /// </summary>
    /// <param name="element">The element to assign value from.</param>
    public void Assign(IElement element)
    {
      // check argument
      if (element == null)
        throw new ArgumentNullException("element");

      // assign it
      AsObject = element.UmlType.ConvertAsObject(element.AsObject, UmlType);
    }

    /// <summary>
    /// Will subscribe to valuechanged events if valid (actually changes the subscription management state).
    /// </summary>
    /// <param name="subscriber">The subscriber.</param>
    public virtual void SubscribeToValue(Subscription.ISubscriber subscriber)
    {
      // do not do a thing (may throw?)
    }

    /// <summary>
    /// Notified when the value is changed.
    /// </summary>
    event EventHandler IElement.ValueChanged
    {
      add { /* do not do a thing (may throw?) */ }
      remove { /* do not do a thing (may throw?) */ }
    }

    /// <summary>
    /// Does nothing - just let inheritance work
    /// </summary>
    protected virtual void OnValueChanged()
    { }

    #endregion

    public ContentType ContentType
    {
      get { return ContentType.Primitive; }
    }

    public IElementCollection GetAsCollection()
    {
      return new ElementCollectionConstantImpl(ElementImplContext, UmlType.CollectionType, new object[] { AsObject });
    }

    public bool Mutable
    {
      get { return !this.ReadOnly; }
    }

    public bool IsProperty
    {
      get { return false; }
    }

    public IClassifier UmlType
    {
      get { return m_UmlDataType; }
    }

    public object AsObject
    {
      get
      {
        AutoSubscribe();
        // Reading before any assignment is an error, distinct from holding null.
        if (m_AsObject == c_Unassigned)
          throw new InvalidOperationException(Interfaces.InterfacesStringRes.sReadBeforeSet);
        else
          return m_AsObject;
      }
      set
      {
        // Constants reject writes here rather than inside SetValue, so the constructor can still
        // set their initial value.
        if (ReadOnly)
          throw new NotSupportedException(Interfaces.InterfacesStringRes.sElementIsReadOnly);
        else
          SetValue(value);
      }
    }

    T IElement.GetValue<T>()
    {
      AutoSubscribe();
      return (T)AsObject;
    }

    void IElement.SetValue<T>(T value)
    {
      AsObject = value;
    }

    /// <summary>
    /// A null value gives a one-item list containing the default of T, or an exception if T is a
    /// non-nullable value type.
    /// </summary>
    IList<T> IElement.GetAsIList<T>()
    {
      AutoSubscribe();
      List<T> retVal = new List<T>(1);
      retVal.Add((T)AsObject);
      return retVal.AsReadOnly();
    }

    public IDataType UmlDataType
    {
      get { return m_UmlDataType; }
    }

    #region IElementProvider Members

    IElement IElementProvider.Element
    {
      get { return this; }
    }

    #endregion

    #region IService Members

    public IEcoServiceProvider ServiceProvider
    {
      get { return ElementImplContext.ServiceProvider; }
    }

    #endregion
  }
}
