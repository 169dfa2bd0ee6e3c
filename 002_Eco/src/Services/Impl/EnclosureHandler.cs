using System.Collections.Generic;
using Eco.Cache;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
    /// <summary>
    /// Completes a list of objects to save with the objects it cannot be saved without: new objects
    /// that a listed object links to through a persistent single end stored in the object (the
    /// link is saved as a reference to them), followed from object to object.
    /// </summary>
    internal static class EnclosureHandler
    {
        /// <param name="cache">The cache that holds the objects.</param>
        /// <param name="locators">The objects to save; the enclosing objects are appended.</param>
        /// <param name="includeAllLinked">When true every linked object that is modified is added,
        /// not only new ones.</param>
        public static void EnsureEnclosure(ICache cache, IList<Locator> locators, bool includeAllLinked)
        {
            Dictionary<Locator, bool> included = new Dictionary<Locator, bool>();
            foreach (Locator locator in locators)
                included[locator] = true;
            for (int i = 0; i < locators.Count; i++)
            {
                Locator locator = locators[i];
                IClass umlClass = cache.GetUmlClass(locator);
                foreach (IStructuralFeature feature in umlClass.AllStructuralFeatures)
                {
                    IAssociationEnd end = feature as IAssociationEnd;
                    if (end == null || !end.Persistent || !end.IsStoredInObject || !end.Multiplicity.IsSingle)
                        continue;
                    Locator linked = cache.GetCurrentValue(locator, end) as Locator;
                    if (linked == null || included.ContainsKey(linked) || !cache.IsPersistent(linked))
                        continue;
                    bool isNew = cache.GetExistenceState(linked) == ExistenceState.NotCreated;
                    bool isModified = cache.GetPersistenceState(linked) == PersistenceState.Modified;
                    if (isModified && (isNew || includeAllLinked))
                    {
                        included[linked] = true;
                        locators.Add(linked);
                    }
                }
            }
        }
    }
}
