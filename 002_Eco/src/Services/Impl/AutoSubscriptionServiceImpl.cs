/*
 * Keeps nested auto-subscription scopes on a stack. StartSubscribe saves the current context and
 * makes a new one active. Disposing that context calls EndSubscribe, which restores the previous
 * context. Scopes must end in reverse order of starting. The first push stores null, so ending the
 * outermost scope leaves no active context or subscriber.
 */
using System;
using System.Collections.Generic;
using Eco.Subscription;
using Eco.Framework;
using Eco.Cache;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
  public class AutoSubscriptionServiceImpl : EcoSpacePart, IAutoSubscriptionService
  {
    Stack<AutoSubscriptionContextImpl> oldContexts = new Stack<AutoSubscriptionContextImpl>();
    AutoSubscriptionContextImpl activeContext = null;
    ISubscriber activeSubscriber = null;

    IAutoSubscriptionContext IAutoSubscriptionService.StartSubscribe(ISubscriber subscriber)
    {
      EnsureActive();
      // On the first call activeContext is null, and that null becomes the bottom of the stack.
      oldContexts.Push(activeContext);
      activeContext = new AutoSubscriptionContextImpl(this, subscriber);
      activeSubscriber = subscriber;
      return activeContext; 
    }

    IAutoSubscriptionContext IAutoSubscriptionService.ActiveContext
    {
      get
      {
        EnsureActive();
        return activeContext;
      }
    }

    ISubscriber IAutoSubscriptionService.ActiveSubscriber
    {
      get
      {
        EnsureActive();
        return activeSubscriber;
      }
    }

    internal void EndSubscribe(AutoSubscriptionContextImpl context)
    {
      // Only the innermost scope may end, which enforces last-in-first-out nesting.
      if (!ReferenceEquals(context, activeContext)) throw new InvalidOperationException("Can only end subscription for active context");
      activeContext = oldContexts.Pop();
      // The restored context is not yet disposed, so reading its Subscriber does not throw.
      activeSubscriber = (activeContext == null) ? null : activeContext.Subscriber;
    }
  }
}
