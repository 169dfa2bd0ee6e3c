/*
 * Presents a many-valued association end of one object as an IObjectList and IElementCollection.
 * Reads and writes go through the IList returned by GetAsObject. Its raw items are turned into
 * locators by FrontsideUtils on the way out, and incoming objects are unwrapped with
 * AsIObject().AsObject on the way in. Readers call AutoSubscribe before returning data, and
 * enumeration walks a snapshot array. The fetch helpers gather locators from the list and hand
 * them to the persistence handler in one call, to load linked objects or the objects themselves.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

using Eco.ObjectRepresentation;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Services;
using Eco.ObjectImplementation;

namespace Eco.Framework.Impl.Frontside
{
    public class ObjectListPropertyAdapter: MemberPropertyAdapter, IObjectList
	{
        public ObjectListPropertyAdapter(Locator Locator, MemberFrontsidePolicy memberPolicy) : base(Locator, memberPolicy)
        {
        }

        public void Add(IEcoObject value)
        {
            GetAdaptedList().Add(value.AsIObject().AsObject);
        }

        /// <summary>
        /// Takes a snapshot of the items, so an enumerator keeps returning the items that were
        /// present when iteration began, even if the list changes afterwards.
        /// </summary>
        private IObjectInstance[] GetAsArray()
        {
            IObjectInstance[] result = new IObjectInstance[Count];
            for (int i = 0; i < Count; i++)
                result[i] = InternalGet(i);
            return result;
        }

        public IEnumerator GetEnumerator()
        {
            AutoSubscribe();
            foreach (IObjectInstance loc in GetAsArray())
            {
                yield return loc;
            }
        }

        /// <summary>
        /// The generic enumerator uses the same snapshot approach as the non-generic one.
        /// </summary>
        IEnumerator<IObjectInstance> IEnumerable<IObjectInstance>.GetEnumerator()
        {
            AutoSubscribe();
            foreach (IObjectInstance loc in GetAsArray())
                yield return loc;
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// The lock object offered to callers is the underlying list itself.
        /// </summary>
        public object SyncRoot
        {
            get { return GetAdaptedList(); }
        }

        /// <summary>
        /// Copies item j to array position index + j. For a list of 3 items and index 2, positions
        /// 2, 3 and 4 are written.
        /// </summary>
        public void CopyTo(Array array_, int index)
        {
            for (int i = GetAdaptedList().Count, j = 0; j < i; j++)
            {
                array_.SetValue((object)GetItem(j), index + j);
            }
        }

        public override ContentType ContentType
        {
            get { return ContentType.ObjectList; }
        }

        public override IElementCollection GetAsCollection()
        {
            return this;
        }

        /// <summary>
        /// Builds a typed view over the list returned by GetAsObject. Unlike GetAsEcoList, it does
        /// not call AutoSubscribe.
        /// </summary>
        public override IList<T> GetAsIList<T>()
        {
            IList il = GetAsObject() as IList;
            return new ObjectListAdapterX<T>(il);
        }

        public IEcoList<T> GetAsEcoList<T>() where T : class, IEcoObject
        {
            AutoSubscribe();
            return new EcoObjectListAdapter<T>(this);
        }

        /// <summary>
        /// XOR of the item hashes does not depend on order, which matches IsEqual. Items with
        /// hashes 5 and 3 give 6 in either order, while two items with equal hashes cancel to 0.
        /// </summary>
        public override int GetIsEqualHashCode()
        {
            int count = GetAdaptedList().Count;
            int hashCode = 0;
            for (int i = 0; i < count; i++) {
                hashCode ^= GetItem(i).GetIsEqualHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// Equal when the other element is a collection holding the same objects, in any order (the
        /// same rule as GetIsEqualHashCode).
        /// </summary>
        public override bool IsEqual(IElement element)
        {
            AutoSubscribe();
            IElementCollection other = element as IElementCollection;
            if (other == null)
                return false;
            int count = GetAdaptedList().Count;
            if (other.Count != count)
                return false;
            // Marks the other collection's items once they are paired, so each can match only
            // once. For example, [A, A] against [A, B] fails, because the second A cannot reuse
            // the first match.
            bool[] matched = new bool[count];
            for (int i = 0; i < count; i++) {
                IElement item = GetItem(i);
                bool found = false;
                for (int j = 0; j < count && !found; j++) {
                    if (!matched[j] && item.IsEqual(other[j])) {
                        matched[j] = true;
                        found = true;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }

        public override IClassifier UmlType
        {
            get { return UmlCollectionType; }
        }

        public override T GetValue<T>()
        {
            // The whole list has no single typed value, so typed reads are refused.
            throw new NotSupportedException("ObjectListPropertyAdapter");
        }

        public override void Assign(IElement Element)
        {
        }

        public void Clear()
        {
            GetAdaptedList().Clear();
        }

        /// <summary>
        /// Null counts as never present; likewise IndexOf returns -1 for null, and Insert and
        /// Remove ignore it.
        /// </summary>
        public bool Contains(IEcoObject value)
        {
            if (value == null)
                return false;
            else
                return GetAdaptedList().Contains(value.AsIObject().AsObject);
        }

        public IClass UmlClass
        {
            get { return (IClass) UmlCollectionType.ElementType; }
        }


        public int Count
        {
            get { return GetAdaptedList().Count; }
        }

        public IObjectInstance this[int index]
        {
            get
            {
                AutoSubscribe();
                return GetItem(index);
            }
            set
            {
                GetAdaptedList()[index] = value.AsObject;
            }
        }

        /// <summary>
        /// Raw list items are frontend objects; converting one gives the locator that serves as its
        /// IObjectInstance.
        /// </summary>
        private IObjectInstance GetItem(int index)
        {
            return FrontsideUtils.GetLocatorFromFrontendObject(GetAdaptedList()[index]);
        }

        public int IndexOf(IEcoObject value)
        {
            if (value == null)
                return -1;
            else
                return GetAdaptedList().IndexOf(value.AsIObject().AsObject);
        }

        public void Insert(int index, IEcoObject value)
        {
            if (value == null) return;
            GetAdaptedList().Insert(index, value.AsIObject().AsObject);
        }

        public void Move(int fromPos, int toPos)
        {
            object o = GetAdaptedList()[fromPos];
            GetAdaptedList().Insert(toPos, o);
        }

        public bool SupportsMove
        {
            // Move is offered only when the association end is ordered.
            get { return ((IAssociationEnd) StructuralFeature).Ordering == OrderingKind.Ordered; }
        }

        public void Remove(IEcoObject value)
        {
            if (value == null)
                return;
            GetAdaptedList().Remove(value.AsIObject().AsObject);
        }

        public void RemoveAt(int index)
        {
            GetAdaptedList().RemoveAt(index);
        }

        /// <summary>
        /// For all objects in the list, fetches the named role's links together with their objects
        /// in one call, and returns them as a list typed by the role's type. An empty list returns
        /// an empty untyped list without fetching. A name that is not a structural feature of the
        /// element class raises InvalidOperationException.
        /// </summary>
        public IObjectList EnsureRelatedObjects(string MemberName)
        {
            int count = GetAdaptedList().Count;
            if (count == 0)
                return FrontsidePolicy.VariableFactory.CreateUntypedObjectList(false);
            // The range is inclusive, so count - 1 is the last index.
            Locator[] locators = GetLocatorArray(0, count - 1);
            IAssociationEnd end = (IAssociationEnd) UmlClass.AllStructuralFeatures.GetItemByName(MemberName);
            if (end == null)
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    "FetchLinksWithObjects: class {0} has no role called {1}", 
                    UmlClass.Name, MemberName);
                throw new InvalidOperationException(message);
            }
            return FrontsidePolicy.LocatorCollectionToIObjectList(
                FrontsidePolicy.PersistenceHandler.FetchLinksWithObjects(locators, end), (IClass) end.Type_);
        }

        private void InternalEnsure(FetchStrategy strategy)
        {
            MemberPolicy.EnsureContentsCurrent(Locator, strategy);
        }

        public void EnsureIdsOnly()
        {
            InternalEnsure(FetchStrategy.IdsOnly);
        }

        /// <summary>
        /// When the element class has no subtypes, the end is brought current with objects fetched.
        /// Otherwise only ids are fetched at this point. In both cases EnsureRange then loads every
        /// item's object.
        /// </summary>
        public void EnsureObjects()
        {
            if (UmlClass.SubTypes.Count == 0)
            {
                InternalEnsure(FetchStrategy.FetchObjects);
            }
            else
            {
                InternalEnsure(FetchStrategy.IdsOnly);
            }
            // For an empty list this asks for range 0 to -1, which yields an empty locator array.
            EnsureRange(0, GetAdaptedList().Count - 1);
        }

        /// <summary>
        /// Deleted objects are always removed. Setting this to false raises
        /// InvalidOperationException, and setting it to true does nothing.
        /// </summary>
        public bool RemoveDeletedObjects
        {
            get
            {
                return true;
            }
            set
            {
                if (!value)
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Unlike the typed indexer, this one passes the item and its index to
        /// ObjectListHelper.EnsureFetchedPage before returning it.
        /// </summary>
        IElement IElementCollection.this[int index]
        {
            get
            {
                AutoSubscribe();
                IObjectInstance ii = GetItem(index);
                ObjectListHelper.EnsureFetchedPage(this, ii, index);
                return ii;
            }
            set
            {
                // AssertedIObject rejects non-object elements with ArgumentException before the
                // typed setter runs.
                this[index] = AssertedIObject(value).ObjectInstance;
            }
        }

        public IObjectInstance InternalGet(int index)
        {
            AutoSubscribe();
            return GetItem(index);
        }

        public bool SupportsAddNew
        {
            // New items can be added only when the list is writable and its element type is not
            // abstract.
            get { return !ReadOnly && !UmlCollectionType.ElementType.IsAbstract; }
        }

        public IElement AddNew()
        {
            // The object is created first and then appended through Add, which makes it both a new
            // object and a list member.
            IObjectInstance obj = FrontsidePolicy.CreateNewObject(UmlClass);
            Add(obj);
            return obj;
        }
        void IElementCollection.Add(IElement value) {
            Add(AssertedIObject(value));
        }

        /// <summary>
        /// A non-object element is reported as absent rather than raising an error.
        /// </summary>
        bool IElementCollection.Contains(IElement value)
        {
            return value.ContentType == ContentType.Object
                   && Contains((IObject) value);
        }

        int IElementCollection.IndexOf(IElement value)
        {
            if (value != null && value.ContentType == ContentType.Object)
                return IndexOf((IObject) value);
            else
                return -1;
        }

        void IElementCollection.Insert(int index, IElement value)
        {
            Insert(index, AssertedIObject(value));
        }

        /// <summary>
        /// Non-object elements are ignored.
        /// </summary>
        void IElementCollection.Remove(IElement value)
        {
            if (value.ContentType == ContentType.Object) {
                Remove((IObject) value);
            }
        }

        public ICollectionType UmlCollectionType
        {
			get { return MemberPolicy.Feature.Type_.CollectionType; }
        }

        /// <summary>
        /// Builds locators for indexes FromIndex through ToIndex inclusive; 2 to 4 gives three
        /// locators. The list is read through MemberPolicy.RetrieveMemberValue for the owning
        /// locator.
        /// </summary>
        private Locator[] GetLocatorArray(int FromIndex, int ToIndex)
        {
            Locator[] result = new Locator[ToIndex - FromIndex + 1];
            IList adapted = (IList) MemberPolicy.RetrieveMemberValue(Locator);
            for (int i = FromIndex; i <= ToIndex; i++)
            {
                result[i - FromIndex] = FrontsideUtils.GetLocatorFromFrontendObject(adapted[i]);
            }
            return result;
        }

        /// <summary>
        /// Loads the items at positions FromIndex through ToIndex in a single persistence call
        /// using the FetchObjects strategy.
        /// </summary>
        public void EnsureRange(int FromIndex, int ToIndex)
        {
            Locator[] locators = GetLocatorArray(FromIndex, ToIndex);
            FrontsidePolicy.PersistenceHandler.Fetch(locators, new int[0], FetchStrategy.FetchObjects);
        }

        private IList GetAdaptedList()
        {
            return (IList) GetAsObject();
        }

        /// <summary>
        /// A read-only clone is a constant of the collection type, built from the list returned by
        /// GetAsObject. Otherwise a new variable of that type has the list assigned as its AsObject
        /// value.
        /// </summary>
        public override IElement CloneValue(bool readOnly)
        {
            if (readOnly)
            {
                return FrontsidePolicy.VariableFactory.CreateConstant(UmlCollectionType, GetAsObject());
            }
            else
            {
                IElement result = FrontsidePolicy.VariableFactory.CreateVariable(UmlCollectionType);
                result.AsObject = GetAsObject();
                return result;
            }
        }

        public bool SupportsRemoveAt
        {
            get { return !ReadOnly; }
        }

        /// <summary>
        /// The content-type check guards the cast; an element of any other content type raises
        /// ArgumentException.
        /// </summary>
        public static IObject AssertedIObject(IElement value)
        {
            if (value.ContentType != ContentType.Object)
            {
                throw new ArgumentException("Element is not an object");
            }
            return (IObject) value;
        }

        public IObjectList GetAsList()
        {
            return (IObjectList) this;
        }
	}
}
