/*
 * Declares where a collection's element content comes from, for element type T (a reference type
 * implementing IElement), obtained in two ways.
 */
using Eco.Subscription;
using Eco.Ocl;
using Eco.Services;
using Eco.Cache;
using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
    interface ICollectionContentImplProvider<T> where T : class, IElement
    {
        ElementCollectionContentImpl<T> GetContent();
        ElementCollectionContentImpl<T> ShareContent();
    }
}
