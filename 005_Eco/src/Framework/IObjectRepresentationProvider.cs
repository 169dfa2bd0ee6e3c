using System.Collections;
using System.Collections.Generic;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.Framework
{
	/// <summary>
	/// Used by the cache to serve a cache object with IObjects.
	/// </summary>
	public interface IObjectRepresentationProvider
    {
        /// <summary>
        /// Converts between cache locators and object instances, in both directions, for single
        /// objects and for lists. The umlClass argument gives the element class of the list that is
        /// built.
        /// </summary>
        Locator LocatorForIObject(IObjectInstance obj);
        IObjectInstance IObjectForLocator(Locator locator);
        IList<Locator> IObjectListToLocatorList<T>(IEnumerable<T> objectList) where T : IEcoObject;
        IObjectList LocatorCollectionToIObjectList(IEnumerable<Locator> locators, IClass umlClass);
	}
}
