/*
 * Starts a subscription context for a subscriber and exposes the currently active context and its
 * subscriber.
 */
namespace Eco.Services {
	using Eco.Subscription;

	public interface IAutoSubscriptionService {
		IAutoSubscriptionContext StartSubscribe(ISubscriber subscriber);
		IAutoSubscriptionContext ActiveContext {
			get;
		}
		ISubscriber ActiveSubscriber {
			get;
		}
	}
}
