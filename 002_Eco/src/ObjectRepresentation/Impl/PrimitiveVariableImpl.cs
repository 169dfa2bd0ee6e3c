using System;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// Internal implementation of IPrimitiveVariable
  /// </summary>
  internal sealed class PrimitiveVariableImpl : PrimitiveImpl, IVariable
  {
    // Auto events
    private Subscription.Publisher m_Publisher = null;

    /// <summary>
    /// Initializes an PrimitiveVariableImpl
    /// </summary>
    /// <param name="umlType">The data type of the value.</param>
    /// <param name="initialValue">The value of PrimitiveVariableImpl.</param>
    public PrimitiveVariableImpl(IElementImplContext elementImplContext, IDataType umlType, object initialValue)
      : base(elementImplContext, umlType, initialValue)
    { }

    /// <summary>
    /// Initializes an unassigned PrimitiveVariableImpl.
    /// </summary>
    public PrimitiveVariableImpl(IElementImplContext elementImplContext, IDataType umlType)
      : base(elementImplContext, umlType, UnAssigned)
    { }

    #region IVariable Members

    /// <summary>
    /// Specifies the variables type.
    /// </summary>
    IClassifier IVariable.StaticUmlType
    {
      get { return UmlType; }
    }

    #endregion

    /// <summary>
    /// Writable, so assignments reach SetValue and can raise ValueChanged.
    /// </summary>
    public override bool ReadOnly
    {
      get { return false; }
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
    /// Unlike the base no-op, this records the subscriber so OnValueChanged can notify it.
    /// </summary>
    public override void SubscribeToValue(Subscription.ISubscriber subscriber)
    {
      EnsuredPublisher.AddSubscription(subscriber);
    }

    /// <summary>
    /// Notified when Value changes. Remember to remove the subscription to avoid memory leaks.
    /// </summary>
    event EventHandler IElement.ValueChanged
    {
      add { EnsuredPublisher.Event += value; }
      // Dropping the publisher once no handlers remain returns the variable to the unsubscribed
      // state.
      remove
      {
        EnsuredPublisher.Event -= value;
        if (!m_Publisher.HasSubscribers)
          m_Publisher = null;
      }
    }

    protected override void OnValueChanged()
    {
      // if there are any subscribers, publish an event to them
      if (m_Publisher != null)
        m_Publisher.Send(this, new ElementChangedEventArgs(this));
    }
  }

}
