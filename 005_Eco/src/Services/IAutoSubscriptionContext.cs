namespace Eco.Services {
	using Eco.Subscription;
	using System;

	/// <summary>
	/// A disposable handle carrying a subscriber; IAutoSubscriptionService.StartSubscribe hands one
	/// out.
	/// </summary>
	public interface IAutoSubscriptionContext : IDisposable {
		ISubscriber Subscriber {
			get;
		}
	}
}
