using System;
using Eco.Services;

namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// Paged fetching for object lists: reading an object that is not loaded yet fetches the page
    /// of objects around it in one round trip.
    /// </summary>
    internal static class ObjectListHelper
    {
        public const int PageSize = 20;

        public static void EnsureFetchedPage(IObjectList list, IObjectInstance obj, int index)
        {
            if (list == null || obj == null)
                return;
            IEcoServiceProvider serviceProvider = list.ServiceProvider;
            IPersistenceService persistenceService = serviceProvider == null ? null : serviceProvider.GetEcoService<IPersistenceService>();
            if (persistenceService == null || !persistenceService.IsPersistent || persistenceService.IsLoaded(obj))
                return;
            int count = list.Count;
            int from = index - index % PageSize;
            int to = Math.Min(count, from + PageSize) - 1;
            if (from <= to)
                persistenceService.EnsureRange(list, from, to);
        }
    }
}
