/*
 * Tracks whether a derived value and the subscriptions it depends on are current, and derives the
 * value again on demand. Two subscribers reach the deriver through adapters: one marks the value
 * out of date, and the other marks the subscriptions out of date. The DeriverState setter does the
 * work on each transition. Entering SubscriptionOutOfDate cancels subscriptions, and moving from a
 * non-out-of-date state to an out-of-date one calls DoNotifyOutOfDate. Entering either deriving
 * state runs DoDeriveAndSubscribe at once. EnsureCurrent drives derivation, and the initial
 * SubscriptionOutOfDate state makes the first call derive and subscribe.
 */
using System;
using E = Eco.Subscription;

namespace Eco.Support.Deriver {
  public abstract class AbstractDeriver {
    private enum State { //ordered by importance
      Current,
      ValueOutOfDate,
      SubscriptionOutOfDate,
      Deriving,
      DerivingAndSubscribing,
    }
    private State m_DeriverState = State.SubscriptionOutOfDate;

    protected AbstractDeriver() {
    }

    private sealed class ReevaluateAdapterClass
               : Eco.Subscription.SubscriberAdapterBase
    {
      public ReevaluateAdapterClass(object subscriber)
        : base(subscriber)
      {}
      protected override void DoReceive(object sender,
                                        System.EventArgs e,
                                        object actualSubscriber)
      {
        if (actualSubscriber == null)
          throw new System.ArgumentNullException("actualSubscriber");
        var drv = actualSubscriber as AbstractDeriver;
        drv.Reevaluate();
      }
    }

    private sealed class ResubscribeAdapterClass : Eco.Subscription.ISubscriber {
      private ReevaluateAdapterClass m_ReevaluateAdapter;

      public ResubscribeAdapterClass(object subscriber) {
        m_ReevaluateAdapter =
            new ReevaluateAdapterClass(subscriber);
      }

      /// <summary>
      /// Returns whether the deriver is still present. When it is, its subscriptions are marked out
      /// of date.
      /// </summary>
      public bool Receive(object sender, EventArgs e) {
        object actual = m_ReevaluateAdapter.ActualSubscriber;
        var drv = actual as AbstractDeriver;
        if (actual != null)
          drv.Resubscribe();
        return actual != null;
      }

      public void Deactivate() { m_ReevaluateAdapter.Deactivate(); }
      public bool IsAlive() { return m_ReevaluateAdapter.IsAlive(); }

      public Eco.Subscription.ISubscriber ResubscribeSubscriber {
        get { return this; }
      }

      public Eco.Subscription.ISubscriber ReevaluateSubscriber {
        get { return m_ReevaluateAdapter; }
      }
    }
    private ResubscribeAdapterClass m_ResubscribeAdapter;

    /// <summary>
    /// Created lazily. After CancelAllSubscriptions, a later access creates a fresh adapter.
    /// </summary>
    private ResubscribeAdapterClass Adapter { get {
      if (m_ResubscribeAdapter == null)
        m_ResubscribeAdapter = new ResubscribeAdapterClass(this);
      return m_ResubscribeAdapter;
    }}
    protected Eco.Subscription.ISubscriber ReevaluateSubscriber {
      get { return Adapter.ReevaluateSubscriber; } }
    protected Eco.Subscription.ISubscriber ResubscribeSubscriber {
      get { return Adapter.ResubscribeSubscriber; }}

    /// <summary>
    /// Only a current value becomes out of date. While deriving, or when already out of date, the
    /// signal is ignored.
    /// </summary>
    private void Reevaluate() {
      if (DeriverState == State.Current)
        DeriverState = State.ValueOutOfDate;
    }

    /// <summary>
    /// Moves a Current or ValueOutOfDate deriver to SubscriptionOutOfDate, which cancels its
    /// subscriptions. During derivation the signal is ignored.
    /// </summary>
    private void Resubscribe() {
      switch (DeriverState) {
      case State.Current:
      case State.ValueOutOfDate:
        DeriverState = State.SubscriptionOutOfDate;
        break;
      }
    }

    /// <summary>
    /// Unlike Resubscribe, this applies in any state. When called during a Derive, it makes that
    /// Derive run again with subscribing.
    /// </summary>
    public void MarkSubscriptionOutOfDate() {
      DeriverState = State.SubscriptionOutOfDate;
    }

    public void MarkOutOfDate() {
      if (DeriverState == State.Current)
        DeriverState = State.ValueOutOfDate;
    }

    private static bool OutOfDate(State s) {
      return s == State.ValueOutOfDate || s == State.SubscriptionOutOfDate;
    }

    private State DeriverState
    {
      get { return m_DeriverState; }
      set {
        if (value != DeriverState) {
          State old = m_DeriverState;
          m_DeriverState = value; //before CancelAllSubscriptions
          if (DeriverState == State.SubscriptionOutOfDate)
            CancelAllSubscriptions();
          if (!OutOfDate(old) && OutOfDate(value))
            DoNotifyOutOfDate();
          switch (DeriverState) {
          case State.DerivingAndSubscribing:
            DoDeriveAndSubscribe(true);
            break;
          case State.Deriving:
            DoDeriveAndSubscribe(false);
            break;
          }
        }
      }
    }

    protected virtual void DoNotifyOutOfDate() {
    }
    protected abstract void DoDeriveAndSubscribe(bool subscribe);

    protected void CancelAllSubscriptions() {
      if (m_ResubscribeAdapter != null) {
        m_ResubscribeAdapter.Deactivate();
        m_ResubscribeAdapter = null; //so that we get a new, unattached subscriber sometime later
      }
    }

    /// <summary>
    /// Writes the field directly and skips the setter's side effects, so a nested EnsureCurrent
    /// during derivation does not derive recursively.
    /// </summary>
    virtual protected void HandleRecursiveDerive() {
      m_DeriverState = State.Current;
    }

    public void EnsureCurrent() {
      if (IsDeriving)
        HandleRecursiveDerive();
      else if (OutOfDate(DeriverState))
        Derive();
    }
    /// <summary>
    /// Setting a deriving state runs DoDeriveAndSubscribe inside the setter, subscribing only when
    /// subscriptions were out of date. If the state is no longer a deriving state when it returns,
    /// something changed it during derivation. Subscriptions are then cancelled and the loop
    /// derives again. Otherwise the deriver ends Current.
    /// </summary>
    private void Derive() {
      do {
        if (DeriverState == State.SubscriptionOutOfDate)
          DeriverState = State.DerivingAndSubscribing;
        else
          DeriverState = State.Deriving;
        if (!IsDeriving)
          CancelAllSubscriptions();
      } while (!IsDeriving);
      DeriverState = State.Current;
    }
    public bool IsDeriving { get {
      return DeriverState == State.Deriving
          || DeriverState == State.DerivingAndSubscribing;
    }}
  }
}
