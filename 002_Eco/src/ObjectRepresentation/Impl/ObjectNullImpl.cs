/*
 * Represents a null object reference as an IObjectInstance typed with a UML class, so code can
 * treat "no object" like any other object value. It behaves as an empty, read-only, non-mutable
 * element: Count is 0, AsObject is null, and collection and list views are empty. Subscriptions
 * and change handlers are accepted but discarded, since the value never changes. Operations that
 * need a real object, such as properties, fetching, deletion and invocation, throw
 * InvalidOperationException, while writes throw NotSupportedException. Any IObject whose Count is
 * 0 is treated as equal to it.
 */
using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Handles;
using Eco.Subscription;
using Eco.Interfaces;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
	/// <summary>
	/// Implementation of IObjectIml used for NullInstance instances.
	/// </summary>
	internal sealed class ObjectNullImpl : IObjectInstance
	{
		/// <summary>
		/// UML class for this null instance.
		/// </summary>
		private readonly IClass m_UmlClass;
    /// <summary>
    /// Supplies the type system used for the root class and null type, and the service provider.
    /// </summary>
    private IElementImplContext m_ElementImplContext;
    
    /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="elementImplContext">The context used by this instance.</param>
		/// <param name="umlClass">The UML class for the NullInstance.</param>
    public ObjectNullImpl(IElementImplContext elementImplContext, IClass umlClass)
		{
      m_ElementImplContext = elementImplContext;
			m_UmlClass = umlClass;
    }

    /// <summary>
    /// Without an explicit class, the type system's predefined NullType is used.
    /// </summary>
    public ObjectNullImpl(IElementImplContext elementImplContext)
      : this(elementImplContext, elementImplContext.TypeSystem.PredefinedTypes.NullType)
    {
    }

    #region IValue Members

    int IElement.GetIsEqualHashCode()
    {
      // Every null instance gives 0, which keeps hashing consistent with IsEqual, where all empty
      // objects are equal.
      return 0;
    }

    IElement IElement.CloneValue(bool readOnly)
    {
      // A read-only clone can be this immutable instance itself. A writable one is a variable
      // object reference holding this null, typed as the root class so that any object can later
      // be assigned.
      if (readOnly)
        return this;
      else
        return new ObjectRefVariableImpl(m_ElementImplContext, m_ElementImplContext.TypeSystem.PredefinedTypes.RootClassType, this);
    }
    #endregion

    #region IElement Members

    #region Privat

    bool IElement.IsEqual(IElement element)
    {
      IObject objElement = element as IObject;
      if (objElement == null)
        return false;
			// A null instance of any class counts as equal, while a real object, or a non-object
			// element, does not.
			return objElement.Count == 0;
    }

    void IElement.Assign(IElement element)
    {
      throw new NotSupportedException(Eco.Interfaces.InterfacesStringRes.sElementIsReadOnly);
    }
    #endregion
    #region Publishing requirements from Element
    /// <summary>
    /// Nothing is recorded, since a null reference never changes and never sends notifications.
    /// </summary>
    public void SubscribeToValue(ISubscriber subscriber)
    {
    }

    event EventHandler IElement.ValueChanged
    {
      add
      {
      }
      remove
      {
      }
    }
    #endregion
    #region IValue Members

    ContentType IElement.ContentType
    {
      get
      {
        return ContentType.Object;
      }
    }
  

    IElementCollection IElement.GetAsCollection()
    {
      // Each call builds a new empty constant collection of the root class.
      return new ObjectCollectionConstantImpl(m_ElementImplContext, m_ElementImplContext.TypeSystem.PredefinedTypes.RootClassType.CollectionType, new IObjectInstance[] { }); // could return a null collection instead.
    }
    #endregion
    #region Mutable modifiers
    bool IElement.Mutable
    {
      get
      {
        return false;
      }
    }

    bool IElement.ReadOnly
    {
      get
      {
        return true;
      }
    }

    bool IElement.IsProperty
    {
      get
      {
        return false;
      }
    }
    #endregion
    #endregion
    #region IObjectCollection<IObjectInstance> Members

    public IClass UmlClass
		{
			get
			{
				return m_UmlClass;
			}
		}

    public IClassifier UmlType
    {
      get
      {
        return UmlClass;
      }
    }

    public object AsObject
		{
			get
			{
				return null; 
			}
			set
			{
				throw new NotSupportedException(Eco.Interfaces.InterfacesStringRes.sElementIsReadOnly);
			}
		}

		T IElement.GetValue<T>()
		{
			// AsObject is null, so reference types get null; for a non-nullable value type,
			// unboxing null throws NullReferenceException.
			return (T)AsObject;
		}

		void IElement.SetValue<T>(T value)
		{	
			// Always ends in NotSupportedException from the AsObject setter.
			AsObject = value;
		}

		System.Collections.Generic.IList<T> IElement.GetAsIList<T>()
		{
			List<T> list = new List<T>();
			// A new empty, read-only list is returned on each call.
			return list.AsReadOnly();
		}

		int IObjectContainer.Count
		{
			get
			{	
				// A Count of 0 is how other code recognises a null reference, for example when
				// deciding what to subscribe for deletions.
				return 0;	
			}
		}

		void IObjectContainer.Clear()
		{
			throw new NotSupportedException(Eco.Interfaces.InterfacesStringRes.sElementIsReadOnly);
		}

		public IObjectList GetAsList()
		{
      // Same as GetAsCollection: a new empty constant root-class collection each time.
      return new ObjectCollectionConstantImpl(m_ElementImplContext, m_ElementImplContext.TypeSystem.PredefinedTypes.RootClassType.CollectionType, new IObjectInstance[] { } ); // could return a null collection instead.
		}

    #endregion
    #region IFeatured Members

    IPropertyCollection IFeatured.Properties
		{
			get
			{
				// A null reference has no properties to expose.
				throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); 
			}
		}

    #endregion

    #region IExtensionProvider Members

    public IEcoServiceProvider ServiceProvider
    {
      get
      {
        return m_ElementImplContext.ServiceProvider;
      }
    }
    #endregion

    #region IObject Members

    void IObject.EnsureFetched()
		{
			throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); 
		}

		bool IObject.Deleted
		{
			get
			{
				throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); 
			}
		}

		bool IObject.IsDeletable
		{
			get
			{
				throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); 
			}
		}

	  public INonDeletableReason NonDeletableReason
	  {
	  	get { throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); }
	  }

	  void IObject.Delete()
		{
			throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull); 
		}

		IObjectInstance IObject.ObjectInstance
		{
			get
			{
				return this;
			}
		}
		#endregion
    #region IObjectInstance Members

		IObjectStateMachine IObjectInstance.StateMachine
		{
			get
			{
				// Returns null rather than throwing, unlike the other members that need a real
				// object.
				return null;
			}
		}

    object IObjectInstance.Invoke(IMethod method, object[] parameters)
		{
			throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull);
		}

		object IObjectInstance.Invoke(string methodName, object[] parameters)
		{
			throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull);
		}

    object IObjectInstance.Invoke(IMethod method, IElement[] parameters)
    {
      throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull);
    }

    object IObjectInstance.InvokeQuery(IMethod method, IElement[] parameters, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
		{
			throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sObjectRefIsNull);
		}
		#endregion

    #region IObject Members


    string IObject.DefaultStringRepresentation
    {
      // Displays as an empty string rather than throwing.
      get { return ""; }
    }

    #endregion

    #region IElementProvider Members

    IElement IElementProvider.Element
    {
      get
      {
        return this;
      }
    }

    #endregion

    #region IEcoObject Members

    IObjectInstance IEcoObject.AsIObject()
    {
      // The null instance is its own object instance, as IObject.ObjectInstance also returns this.
      return this;
    }

    #endregion

    #region IPropertyMember Members


    public bool IsNullInstance
    {
      get
      {
        return true;
      }
    }
    #endregion

    #region IElement Members

    IEcoServiceProvider IElement.ServiceProvider
    {
      get { return m_ElementImplContext.ServiceProvider; }
    }

    #endregion
  }
}
