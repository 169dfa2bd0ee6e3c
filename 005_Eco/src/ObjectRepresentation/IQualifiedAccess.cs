/*
 * Looks up a single object instance from an array of qualifier elements, taking a subscriber pair
 * to subscribe along with the lookup.
 */
using System;
using System.Runtime.InteropServices;
using Eco.Subscription;

namespace Eco.ObjectRepresentation
{
	[ComVisible(true)]
	[Guid("E5B7E2B1-A8C4-4FA1-B40F-88E36C0FF517")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IQualifiedAccess
	{
		IObjectInstance GetByQualifierAndSubscribe(IElement[] Qualifiers, SubscriberPair Subscribers);
	}
}
