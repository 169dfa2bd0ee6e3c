#region Using directives

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Eco.ObjectImplementation;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// This interface defines object lists, which are instrumental in context evaluation, where multi-valued properties are encountered. 
    /// Also, most association ends are multi-valued and the methods defined here are used to compose queries for retrieving related objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("CDF87CD2-BB49-44D4-A380-FAB01213F000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectList : IObjectContainer, IElementCollection, IEnumerable<IObjectInstance>
    {
        /// <summary>
        /// Methods that take IEcoObject accept either generated objects or framework instances.
        /// </summary>
        // Count and Clear come from both IObjectContainer and IElementCollection; one member each.
        new int Count { get; }
        new void Clear();

        void Add(IEcoObject value);
        bool Contains(IEcoObject value);
        bool SupportsAddNew { get; }
        bool SupportsRemoveAt { get; }
        IElement AddNew();
        int IndexOf(IEcoObject value);
        void Insert(int index, IEcoObject value);
        void Remove(IEcoObject value);
        void RemoveAt(int index);

        /// <summary>
        /// EnsureIdsOnly fetches only identities, while EnsureObjects also loads object content,
        /// matching FetchStrategy.
        /// </summary>
        void EnsureIdsOnly();
        void EnsureObjects();

        /// <summary>
        /// Ensures that the TargetObject is fetched for the links in this list.
        /// </summary>
        /// <param name="memberName">Name of a reference end in the linked objects to fetch together with this set.</param>
        IObjectList EnsureRelatedObjects(string memberName);
        
        /// <summary>
        /// Access to the objecttreated list. The TargetObject elements are created automatically. 
        /// </summary>
        /// <param name="index">The index to the list.</param>
        IObjectInstance InternalGet(int index);

        /// <summary>
        /// Access to the list, which only contains the links. To get a list of objecttreated links,
        /// use TargetObjectList. 
        /// </summary>
        /// <param name="index">The index to the list.</param>
        IObjectInstance this[int index] { get; set;}


        /// <summary>
        /// Controls if deleted object are removed from the list. Set it to false if you want to scan the changes after a save to identify the deleted objects.
		/// If it is false, dereferencing a deleted object from the list will result in a nullpointer exception.
        /// The default is true.
        /// </summary>
        bool RemoveDeletedObjects { get; set; }

        /// <summary>
        /// Wraps this list as a typed list of T.
        /// </summary>
        IEcoList<T> GetAsEcoList<T>() where T : class, IEcoObject;
    }

    /// <summary>
    /// Implemented by anything that can give an IObjectList.
    /// </summary>
    public interface IObjectListProvider
    { 
        IObjectList AsIObjectList { get; }
    }
}
