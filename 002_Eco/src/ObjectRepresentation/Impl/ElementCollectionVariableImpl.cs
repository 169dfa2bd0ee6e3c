/*
 * A writable, unordered element collection handle that also tells listeners when its value
 * changes. Listeners are held by a Publisher that is created on the first subscription or event
 * handler. It is dropped again when the last event handler is removed, so OnValueChanged only
 * allocates event arguments and sends them while someone is listening. Cloning wraps this
 * collection in a new constant or variable handle that shares the same context.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Subscription;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// Handle for a collection unordered without duplicates.
  /// </summary>
  /// <preliminary/>
  internal sealed class ElementCollectionVariableImpl : ElementCollectionImpl<IElement>
  {
    /// <summary>
    /// Created on demand by EnsuredPublisher; null means nobody is listening and no change events
    /// are sent.
    /// </summary>
    private Publisher m_Publisher;

    public ElementCollectionVariableImpl(
      IElementImplContext elementImplContext,
      ICollectionType umlCollectionType,
      object initialValue)
      : base(elementImplContext, umlCollectionType, initialValue)
    {
    }

    public ElementCollectionVariableImpl(
      IElementImplContext elementImplContext,
      ICollectionType umlCollectionType)
      : base(elementImplContext, umlCollectionType, null)
    {
    }

    public ElementCollectionVariableImpl(
      IElementImplContext elementImplContext,
      ElementCollectionImpl<IElement> value)
      : base(elementImplContext, value)
    {
    }

    #region Properties
    public override bool ReadOnly
    {
      get
      {
        return false;
      }
    }

    public override bool SupportsAddNew
    {
      get
      {
        return false;
      }
    }
    #endregion

    #region Privata
    protected override IElement CloneToConstantImpl()
    {
      return new ElementCollectionConstantImpl(ElementImplContext, this);
    }

    protected override IElement CloneToVariableImpl()
    {
      return new ElementCollectionVariableImpl(ElementImplContext, this);
    }
    #endregion

    #region Publishing requirements from Element
    /// <summary>
    /// Always returns a live publisher, creating one on first use, so callers never need a null
    /// check.
    /// </summary>
    private Publisher EnsuredPublisher
    {
      get
      {
        if (m_Publisher == null)
          m_Publisher = new Publisher();
        return m_Publisher;
      }
    }

    public override void SubscribeToValue(ISubscriber subscriber)
    {
      EnsuredPublisher.AddSubscription(subscriber);
    }

    public event EventHandler ValueChanged
    {
      add
      {
        EnsuredPublisher.Event += value;
      }
      remove
      {
        EnsuredPublisher.Event -= value;
        // m_Publisher cannot be null here because EnsuredPublisher has just created it if needed.
        // Clearing it once empty lets OnValueChanged skip building event arguments.
        if (!m_Publisher.HasSubscribers)
          m_Publisher = null;
      }
    }

    protected override void OnValueChanged()
    {
			// With no publisher, the change is silently ignored.
			if (m_Publisher != null)
				m_Publisher.Send(this, new ElementChangedEventArgs(this));
    }
    #endregion

  }
}
