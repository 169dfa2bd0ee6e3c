/*
 * Represents one auto-subscription scope for a subscriber, and disposing it tells the owning
 * service to end that scope. The service reference is cleared on disposal and also serves as the
 * disposed flag. After disposal, both Subscriber and a second Dispose throw
 * ObjectDisposedException.
 */
using System;
using Eco.Subscription;
using Eco.Services;

namespace Eco.Services.Impl
{
  class AutoSubscriptionContextImpl : IAutoSubscriptionContext, IDisposable
  {
    #region Fields

    /// <summary>
    /// Null once disposed.
    /// </summary>
    AutoSubscriptionServiceImpl m_AutoSubscriptionService;
    readonly ISubscriber m_Subscriber;

    #endregion

    #region Constructors

    public AutoSubscriptionContextImpl(AutoSubscriptionServiceImpl autoSubscriptionService, ISubscriber subscriber)
    {
      m_AutoSubscriptionService = autoSubscriptionService;
      m_Subscriber = subscriber;
    }
    #endregion

    #region Public API

    public ISubscriber Subscriber
    {
      get
      {
        if (m_AutoSubscriptionService == null) throw new ObjectDisposedException(GetType().Name);
        return m_Subscriber;
      }
    }
    /// <summary>
    /// Indicating that the subscription scope is done. 
    /// </summary>
    public void Dispose()
    {
      if (m_AutoSubscriptionService == null) throw new ObjectDisposedException(GetType().Name);
      // EndSubscribe throws if this is not the active context; the reference is then kept, so the
      // context is not marked disposed.
      m_AutoSubscriptionService.EndSubscribe(this);
      m_AutoSubscriptionService = null;
    }

    #endregion
  }
}
