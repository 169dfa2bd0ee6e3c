/*
 * Abstract base for collections of object instances, exposed through IObjectList,
 * IElementCollection and generic and non-generic enumerators. Read paths call AutoSubscribe, and
 * indexed access and generic enumeration also call ObjectListHelper.EnsureFetchedPage with the
 * position, so objects can be loaded on demand. Enumeration runs over a snapshot array, so changes
 * made to the collection during iteration do not disturb the loop. The IEcoObject and IElement
 * entry points unwrap values to their ObjectInstance before calling the base collection methods.
 * Change notification uses a lazily created Publisher, and cloning yields the constant or variable
 * autoremove subclasses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Eco.UmlRt;
using Eco.Handles;
using Eco.Services;
using Eco.Subscription;
using Eco.ObjectImplementation;
using Eco.Interfaces;

namespace Eco.ObjectRepresentation.Impl
{
	/// <summary>
	/// Handle for a collection of elements.
	/// </summary>
	/// <preliminary/>
	public abstract class ObjectCollectionImpl : ElementCollectionImpl<IObjectInstance>, IObjectList
	{
		#region Members
		/// <summary>
		/// Created on demand by EnsuredPublisher; null while there are no listeners.
		/// </summary>
		private Publisher m_Publisher;
		#endregion


		/// <summary>
		/// Takes a snapshot of the current content and the returns the result as an array. 
		/// </summary>
		private IObjectInstance[] SnapshotAsArray()
		{
			// Snapshot the current content
			IObjectInstance[] objArr = new IObjectInstance[Count];
			// The array is sized from Count at the start, so it holds exactly the elements present
			// when the snapshot began.
			for (int i = 0; i < Count; i++)
				objArr[i] = InternalGetByIndex(i);
			return objArr;
		}

		#region Creation
		protected IObjectFactoryService ObjectFactoryService
		{
			get
			{
				return ElementImplContext.ObjectFactoryService;
			}
		}

		/// <summary>
		/// Implemented by the autoremove subclass, which holds the flag and the deletion
		/// subscription.
		/// </summary>
		public abstract bool RemoveDeletedObjects
		{
			get;
			set;
		}
		#endregion

		#region IEnumerable, IEnumerator
		/// <summary>
		/// Takes a snapshot of the current content and then enumerate over the elements in the snapshot. 
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			AutoSubscribe();
			// Unlike the generic enumerator below, this one does not call EnsureFetchedPage for
			// each element.
			foreach (IObjectInstance obj in SnapshotAsArray())
         yield return obj;
		}

		/// <summary>
		/// Takes a snapshot of the current content and then enumerate over the elements in the snapshot. 
		/// </summary>
		IEnumerator<IObjectInstance> IEnumerable<IObjectInstance>.GetEnumerator()
		{
			AutoSubscribe();
			int index = 0;
			foreach (IObjectInstance obj in SnapshotAsArray())
			{
				// The index is the element's position in the snapshot; for example, the third
				// element yielded passes index 2.
				ObjectListHelper.EnsureFetchedPage(this, obj, index);
				index++;
				yield return obj;
			}
		}
		#endregion

		#region Construction/Destruction
		protected ObjectCollectionImpl(IElementImplContext elementImplContext, ICollectionType umlCollectionType, object initialValue)
      : base(elementImplContext, umlCollectionType, initialValue)
		{
      // A null collection type is allowed and gives an untyped collection; otherwise the element
      // type must be a class.
      if (umlCollectionType != null && umlCollectionType.ElementType.ClassifierType != ClassifierType.Class)
        throw new ArgumentException(InterfacesStringRes.sMustBeACollectionType);
		}

		protected ObjectCollectionImpl(IElementImplContext elementImplContext, ObjectCollectionImpl value)
      : base(elementImplContext, value)
		{
		}
		#endregion

		#region Region Publishing requirements from Element
		private Publisher EnsuredPublisher
		{
			get
			{
				if (m_Publisher == null)
					m_Publisher = new Publisher();
				return m_Publisher;
			}
		}

		public override void SubscribeToValue(ISubscriber subscriber)
		{
			EnsuredPublisher.AddSubscription(subscriber);
		}

		// This is a hack needed since both ElementCollectionImpl<T> and IElement has a member named ValueChanged
		event EventHandler IElement.ValueChanged
		{
			add
			{
				EnsuredPublisher.Event += value;
			}
			remove
			{
				EnsuredPublisher.Event -= value;
				// Drops the publisher after the last handler is removed, so OnValueChanged can
				// skip sending.
				if (!m_Publisher.HasSubscribers)
					m_Publisher = null;
			}
		}

		protected override void OnValueChanged()
    {
			if (m_Publisher != null)
				m_Publisher.Send(this, new ElementChangedEventArgs(this));
    }
		#endregion

    #region Privata
		protected override IElement CloneToConstantImpl()
    {
      return new ObjectCollectionConstantImpl(ElementImplContext, this);
    }

		protected override IElement CloneToVariableImpl()
		{
      return new ObjectCollectionVariableImpl(ElementImplContext, this);
		}
    #endregion

    #region IValue<IObjectCollection> Members
    public IClass UmlClass
  	{
  		get
  		{
        if (UmlCollectionType == null)
          return null;
				// Null when the collection is untyped or its element type is not a class.
				return UmlCollectionType.ElementType as IClass;
      }
  	}
    #endregion

    #region IValue Members
    public override ContentType ContentType
    {
      get
      {
        return ContentType.ObjectList;
      }
    }

    public override IElement AddNew()
    {
      // The new object comes from the factory; this method does not insert it into the collection
      // itself.
      if (SupportsAddNew)
        return ObjectFactoryService.CreateNewObject(UmlClass);
      else
        throw new NotSupportedException();
    }

    #endregion

    #region IObjectList Members
    void IObjectList.Add(IEcoObject value)
    {
      // Add, IndexOf and Insert reject null, while Contains answers false and Remove does nothing.
      if (value == null)
        throw new ArgumentNullException("value");
      Add(value.AsIObject().ObjectInstance);
    }

    bool IObjectList.Contains(IEcoObject value)
    {
      if (value == null)
        return false;
      return Contains(value.AsIObject().ObjectInstance);
    }

    int IObjectList.IndexOf(IEcoObject value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      return IndexOf(value.AsIObject().ObjectInstance);
    }

    void IObjectList.Insert(int index, IEcoObject value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      Insert(index, value.AsIObject().ObjectInstance);
    }

    void IObjectList.Remove(IEcoObject value)
    {
      if (value == null)
        return; // Do nothing
      Remove(value.AsIObject().ObjectInstance);
    }

		void IObjectList.EnsureIdsOnly()
		{
			// Do nothing, since get ensures we only have id.
		}

		void IObjectList.EnsureObjects()
		{
			// On an empty collection this passes (0, -1), and EnsureRange then does nothing
			// because Count is 0.
			EnsureRange(0, Count - 1);
		}

		IObjectList IObjectList.EnsureRelatedObjects(string memberName)
		{
			// The persistence service is taken from the first element's service provider, because
			// the collection holds no provider of its own.
			if (Count > 0)
			{
				IObjectInstance obj = InternalGetByIndex(0);
				IPersistenceService persistenceService = obj.ServiceProvider.GetEcoService(typeof(IPersistenceService)) as IPersistenceService;
				return persistenceService.EnsureRelatedObjects<IObjectInstance>(this, memberName);
			}
			else
			{
				// With no elements, an empty list is built instead. It is typed from the
				// association end named memberName; if the name is unknown or not an association
				// end, the list is untyped.
				IAssociationEnd associationEnd = UmlClass == null ? null : UmlClass.AllStructuralFeatures.GetItemByName(memberName) as IAssociationEnd;
				if (associationEnd != null)
					return ElementImplContext.VariableFactoryService.CreateTypedObjectList(associationEnd.Type_ as IClass, false);
				else
					return ElementImplContext.VariableFactoryService.CreateUntypedObjectList(false);
			}
		}

		public override void EnsureRange(int fromIndex, int toIndex)
		{
			if (Count > 0)
			{
				IObjectInstance obj = InternalGetByIndex(0);
				IPersistenceService persistenceService = obj.ServiceProvider.GetEcoService(typeof(IPersistenceService)) as IPersistenceService;
				// Fetching is handed to the persistence service found through the first element;
				// with no elements there is nothing to fetch.
				persistenceService.EnsureRange(this, fromIndex, toIndex);
			}
		} 
    #endregion

    #region IObjectCollection<IObjectInstance> Members
    IObjectList IObjectContainer.GetAsList()
		{
			AutoSubscribe();
			return this;
		}

		protected override IElement GetByIndex(int index)
		{
			AutoSubscribe();
			IObjectInstance obj = base.GetByIndex(index) as IObjectInstance;
			// Makes sure the page holding this index is fetched before the object is returned.
			ObjectListHelper.EnsureFetchedPage(this, obj.ObjectInstance, index);
			return obj;
		}

		IObjectInstance IObjectList.InternalGet(int index)
		{
			AutoSubscribe();
			return InternalGetByIndex(index);
		}

    IObjectInstance IObjectList.this[int index]
		{
			get
			{
				return GetByIndex(index) as IObjectInstance;
			}
			set
			{
        if (value == null)
          throw new ArgumentNullException("value");
        IObjectInstance obj = value.ObjectInstance;
        if (value == null)
          throw new ArgumentOutOfRangeException("value");
        // Stores the unwrapped instance through the base indexer.
        this[index] = value.ObjectInstance;
			}
		}
		#endregion

		#region IObjectCollection Members
		public IEcoList<T> GetAsEcoList<T>() where T : class, IEcoObject
		{
			AutoSubscribe();
			return new EcoObjectListAdapter<T>(this);
		}

    IElement IElementProvider.Element
    {
      get
      {
        return this;
      }
    }
    #endregion

    #region IElementCollection Members
    void IElementCollection.Add(IElement value)
    {
      // Unlike Contains, IndexOf, Insert and Remove below, which ignore non-object values, this
      // casts directly and so throws InvalidCastException for them.
      Add(((IObject)value).ObjectInstance);
    }

    bool IElementCollection.Contains(IElement value)
    {
      IObject obj = value as IObject;
			if (obj == null)
        return false;
      return Contains(((IObject)value).ObjectInstance);
    }

    int IElementCollection.IndexOf(IElement value)
    {
      IObject objValue = value as IObject;
      // -1 follows the IList convention for a value that is not present.
      if (objValue == null)
        return -1;
      return IndexOf(((IObject)value).ObjectInstance);
    }

    void IElementCollection.Insert(int index, IElement value)
    {
			// No object collection can contain values other than IObject, so if it isn't,
			// The insert will be a no-op, forcing us to return
			IObject objValue = value as IObject;
			if (objValue == null)
				return;
      Insert(index, (value as IObject).ObjectInstance);
    }

    void IElementCollection.Remove(IElement value)
    {
      IObject objValue = value as IObject;
      if (objValue == null)
        return;
      Remove(((IObject)value).ObjectInstance);
    }

    IElement IElementCollection.this[int index]
    {
      get
      {
        return GetByIndex(index);
      }
      set
      {
        IObject objValue = value as IObject;
        // A non-object value is reported as ArgumentNullException, and an object without an
        // instance as ArgumentOutOfRangeException.
        if (objValue == null)
          throw new ArgumentNullException("value");
        IObjectInstance objInst = objValue.ObjectInstance;
        if (objInst == null)
          throw new ArgumentOutOfRangeException("value");
        this[index] = objInst;
      }
    }
    #endregion
  }
}
