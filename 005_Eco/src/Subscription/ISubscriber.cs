/*
 * Declares a subscriber contract with a boolean Receive callback, taking a sender and EventArgs,
 * and a liveness check.
 */
using System;

namespace Eco.Subscription
{
    public interface ISubscriber
    {
          bool Receive(Object sender, EventArgs e);
          bool IsAlive();
    }
}
