/*
 * Receiver for fetched data: callers hand it attribute values, single links with an order number,
 * multilinks, indirect links given as locator pairs, or a whole Datablock, each tied to a locator
 * and a model member.
 */
using System.Collections.Generic;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.UmlRt;

namespace Eco.Framework
{
	public interface IFetchHandler
	{
		void ApplyAttributeValue(Locator locator, IAttribute attribute, object sourceValue);
		void ApplyMultilink(Locator locator, IAssociationEnd assocEnd, IEnumerable<Locator> sourceValue);
		void ApplyIndirectMultilink(Locator locator, IAssociationEnd assocEnd, IEnumerable<LocatorPair> sourceValue);
		void ApplyIndirectSinglelink(Locator locator, IAssociationEnd assocEnd, LocatorPair sourceValue);
		void ApplySinglelink(Locator locator, IAssociationEnd assocEnd, Locator sourceValue, int orderNo);
		void ApplyDataBlock(Datablock datablock);
	}
}
