/*
 * Element provider that also lets a subscriber register for its element.
 */
using Eco.Subscription;

namespace Eco.ObjectRepresentation
{
	public interface ISubscribableElementProvider : IElementProvider
	{
		void SubscribeToElement(ISubscriber subscriber);
	}
}
