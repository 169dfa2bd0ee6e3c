/*
 * Connects the object cache to front-end .NET objects. Activation checks that the required
 * services are set, subscribes to cache and derived-member change events, and builds one
 * ClassFrontsidePolicy per model class, stored by the class's InternalIndex. Object and link
 * creation is passed to the class policy, while CreateContent registers content for an existing
 * .NET object by walking up its base types to find a model class. Locators are object instances,
 * so converting between them is a cast. The helper classes check that two locators can be linked
 * and supply a loop-back wrapper around an IContent.
 */
namespace Eco.Framework.Impl.Frontside
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Reflection;
  using Eco.ObjectImplementation;
  using Eco.Cache;
  using Eco.ObjectRepresentation;
  using Eco.Services;
  using Eco.UmlRt;
  using System.Globalization;

  public class DefaultFrontsidePolicy : EcoSpacePart, IInternalObjectContentFactory, IObjectRepresentationProvider, IObjectFactoryService
  {
    public event RecreateFrontEndObjectDelegate RecreateFrontEndObject;
    public event CreateFrontEndObjectDelegate CreateFrontEndObject;

    /// <summary>
    /// Uses the subscribed handler if there is one; otherwise the constructor must take exactly one
    /// parameter that accepts the content.
    /// </summary>
    internal object DoRecreateFrontEndObject(IClass umlClass, ConstructorInfo constructorInfo, IContent content)
    {
      if (RecreateFrontEndObject != null)
      {
        return RecreateFrontEndObject(umlClass, constructorInfo, content);
      }
      else
      {
        return constructorInfo.Invoke(new object[] { content });
      }
    }

    /// <summary>
    /// Same pattern for brand-new objects, except the constructor receives the service provider.
    /// </summary>
    internal object DoCreateFrontEndObject(IClass umlClass, ConstructorInfo constructorInfo, IEcoServiceProvider sp)
    {
      if (CreateFrontEndObject != null)
        return CreateFrontEndObject(umlClass, constructorInfo, sp);
      else
        return constructorInfo.Invoke(new object[] { sp });
    }

    public const int C_ExistenceQualifier = -1;
    public const int C_PropertyValueChangeQualifier = -2;

    /// <summary>
    /// Indexed by IClass.InternalIndex and filled in DoActivate with one entry per
    /// TypeSystem.AllClasses. It is null before the first activation and empty after deactivation.
    /// </summary>
    private ClassFrontsidePolicy[] fClasses;

    /// <summary>
    /// Both cache handlers cast the locator, so any locator in the cache that is not a
    /// DefaultFrontsideLocator throws InvalidCastException here.
    /// </summary>
    private void CacheExistenceChanged(object sender, LocatorEventArgs args)
    {
      ((DefaultFrontsideLocator)args.Locator).ExistenceChanged();
    }

    private void CacheValueChanged(Locator locator, IStructuralFeature feature)
    {
      ((DefaultFrontsideLocator)locator).MemberChanged(feature);
    }

    /// <summary>
    /// Gets the OCL service used by this policy
    /// </summary>
    public IOclService OclService
    {
      get 
      {
        // Looked up once and reused; a null result is requested again on the next access.
        if (m_OclService == null)
          m_OclService = ServiceProvider.GetEcoService<IOclService>();

        return m_OclService;
      }
    }

    private IOclService m_OclService = null;

    /// <summary>
    /// Gets the action language service used by this policy
    /// </summary>
    public IActionLanguageService ActionLanguageService
    {
      get
      {
        if (m_ActionLanguageService == null)
          m_ActionLanguageService = (IActionLanguageService) ServiceProvider.GetEcoService(typeof(IActionLanguageService));
        
        return m_ActionLanguageService;
      }
    }

    private IActionLanguageService m_ActionLanguageService = null;

    /// <summary>
    /// Gets and setsthe value of the (object) cache used by the policy
    /// </summary>
    public ICache Cache { get; set; }
    /// <summary>
    /// Created in DoActivate and set back to null in DoDeactivate.
    /// </summary>
    public IDerivedMemberManager DerivedMemberManager { get; private set; }
    public IUndoService UndoService { get; set; }
    public IEcoServiceProvider ServiceProvider { get; set; }
    /// <summary>
    /// The policy's type system.
    /// </summary>
    public IEcoTypeSystem TypeSystem { get; set; }
    public IVariableFactoryService VariableFactory { get; set; }
    public IAutoSubscriptionService AutoSubscriptionService { get; set; }
    public IPersistenceHandler PersistenceHandler { get; set; }
    public bool EnforceStringLength { get; set; }
    public FetchStrategy FetchStrategy { get; set; }

    /// <summary>
    /// The policy itself serves as both providers and as the owner of its locators.
    /// </summary>
    public IObjectRepresentationProvider ObjectRepresentationProvider { get { return this; } }
    public IObjectFactoryService ObjectFactoryService { get { return this; } }
    public object LocatorOwner { get { return this; } }

    public DefaultFrontsidePolicy()
    {
      EnforceStringLength = false;
      FetchStrategy = FetchStrategy.IdsOnly;
    }

    /// <inheritdoc />
    /// <exception cref="InvalidOperationException">if the represented class cannot be found in the model</exception>
    public IContent CreateContent(ILoopBack dotNetObject)
    {
      EnsureActive();
      // Walks up the base types. For example, if Foo derives from Bar and only Bar is in the
      // model, Bar's class is used. If nothing up to the root type matches, an exception is
      // thrown.
      Type t = dotNetObject.GetType();
      IClass uClass = (IClass)TypeSystem.GetClassifierByType(t);
      while (uClass == null && t.BaseType != null)
      {
        t = t.BaseType;
        uClass = (IClass)TypeSystem.GetClassifierByType(t);
      }
      if (uClass == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
          "Class {0} is not a part of the runtime model. Check your packages",
          dotNetObject.GetType()));

      // The new locator is marked Existing and Modified before it is returned.
      DefaultFrontsideLocator obj = (DefaultFrontsideLocator) Cache.CreateNewObject(uClass, dotNetObject);

      Cache.SetExistenceState(obj, ExistenceState.Existing);
      Cache.SetPersistenceState(obj, PersistenceState.Modified);
      return obj;
    }

    /// <summary>
    /// Deletes the locator that CreateContent made, for when building the .NET object fails.
    /// </summary>
    public void CreateContentFailed(IContent obj, object dotNetObject)
    {
      ((DefaultFrontsideLocator)obj).Delete();
    }

    /// <inheritdoc cref="IServerObjectContentFactory" />
    /// <exception cref="ArgumentNullException">if the specified class is null</exception>
    /// <exception cref="InvalidOperationException">if the specified class is not part of the runtime model used by this policy</exception>
    public IObjectInstance CreateNewObject(IClass c)
    {
      EnsureActive();
      if (c == null)
        throw new ArgumentNullException("c");
      ClassFrontsidePolicy cp = GetClassPolicy(c);
      if (cp == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
          "Class {0} is not a part of the runtime model. Check your packages", c.Name));

      return cp.CreateNewObject();
    }

    public IObjectInstance CreateNewObject(Type t)
    {
      if (t == null)
      {
        throw new ArgumentNullException("t");
      }
      // A type that is not a model class gives null from the `as` cast, so the overload above
      // throws ArgumentNullException rather than a model error.
      return this.CreateNewObject(TypeSystem.GetClassifierByType(t) as IClass);
    }

    public IObjectInstance CreateNewObject(String className)
    {
      // An unknown name gives null and the ArgumentException below.
      IClass c = (IClass)TypeSystem.GetClassifierByName(className);

      if (c == null)
      {
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, 
          "Class {0} is not a part of the runtime model. Check your packages", className));
      }
      return CreateNewObject(c);
    }

    /// <summary>
    /// Creates a new link object (of the link class of association) linking two objects.
    /// </summary>
    /// <exception cref="Exception"> </exception>
    public IObjectInstance CreateNewLinkObject(IEcoObject end1, IEcoObject end2)
    {
      throw new Exception("not implemented yet, use an overload with 3 parameters");
    }

    public IObjectInstance CreateNewLinkObject(IEcoObject end1, IEcoObject end2, IAssociation assoc)
    {
      IAssociationEnd _end1 = null, _end2 = null;
      // Collects the InnerLink ends of the association class. The first one found becomes _end1
      // and any later one becomes _end2.
      foreach (IStructuralFeature f in assoc.AssociationClass.AllStructuralFeatures)
      {
        IAssociationEnd roe = f as IAssociationEnd;
        if (roe != null && roe.AssociationEndKind == AssociationEndKind.InnerLink)
        {
          if (_end1 == null) _end1 = roe; else _end2 = roe;
        }
      }
      // the owned ends can be defined in any order, this takes care of it:
      if (!end1.AsIObject().UmlClass.ConformsTo(_end1.Type_))
      {
        IAssociationEnd temp = _end1;
        _end1 = _end2;
        _end2 = temp;
      }

      if (!end2.AsIObject().UmlClass.ConformsTo(_end2.Type_))
      {
        IAssociationEnd temp = _end1;
        _end1 = _end2;
        _end2 = temp;
      }
      // check if the policy for the rest of the member operation really can find the ends:
      if (!end1.AsIObject().UmlClass.ConformsTo(_end1.Type_) ||
          !end2.AsIObject().UmlClass.ConformsTo(_end2.Type_))
        throw new Exception("objects don't conform to association ends");
      
      // The association class's policy builds the link from the two locators and the matched ends.
      Locator l = GetClassPolicy(assoc.AssociationClass).CreateNewLinkObject(LocatorForIObject(end1.AsIObject().ObjectInstance), _end1, LocatorForIObject(end2.AsIObject().ObjectInstance), _end2);
      return IObjectForLocator(l);
    }

    public object CreateNewLinkObject(IEcoObject end1, IEcoObject end2, Type assocClass)
    {
      // The type must map to an association class; its association is then passed to the overload
      // above.
      IClass c = TypeSystem.GetClassByType(assocClass);
      if (c == null)
      {
        throw new Exception("class is not a class in the model");
      }
      if (!c.IsAssociationClass)
      {
        throw new Exception("class is not a link-class");
      }
      return CreateNewLinkObject(end1.AsIObject(), end2.AsIObject(), c.Association).AsObject;
    }

    /// <inheritdoc/>
    public void DeleteObjects(IEnumerable<IEcoObject> list)
    {
      // Snapshots the input before deleting anything, since deleting can change a list that is
      // being enumerated. Objects that are already deleted are skipped, so duplicates do no harm.
      List<IEcoObject> todelete = new List<IEcoObject>();
      IEcoObject ieo;
      foreach (IEcoObject o in list)
      {
        ieo = o;
        todelete.Add(ieo);
      }
      foreach (IEcoObject o in todelete)
      {
        ieo = (IEcoObject)o;
        if (!ieo.AsIObject().Deleted) ieo.AsIObject().Delete();
      }
    }

    /// <summary>
    /// Forwards derived-member changes to the owning locator, in the same way as cache value
    /// changes.
    /// </summary>
    private void DerivedMemberValueChanged(IProperty prop, EventArgs args)
    {
      if (prop == null)
      {
        throw new ArgumentNullException("prop");
      }
      ((DefaultFrontsideLocator)prop.Owner).MemberChanged(prop.StructuralFeature);
    }

    public ClassFrontsidePolicy GetClassPolicy(IClass class_)
    {
      if (class_ == null)
      {
        throw new ArgumentNullException("class_");
      }
      // A null fClasses before activation throws NullReferenceException. The empty array after
      // deactivation throws IndexOutOfRangeException.
      return fClasses[class_.InternalIndex];
    }

    public IObjectInstance IObjectForLocator(Locator locator)
    {
      return (IObjectInstance)locator;
    }

    public Locator LocatorForIObject(IObjectInstance obj)
    {
      if (obj == null)
      {
        throw new ArgumentNullException("obj");
      }
      // Returns null for an instance that is not a Locator.
      return obj as Locator;
    }

    public IObjectList LocatorCollectionToIObjectList(IEnumerable<Locator> locators, IClass umlClass)
    {
      IObjectList result;
      // Uses the service provider's variable factory, not the VariableFactory property. The list
      // is typed when a class is given and untyped otherwise.
      IVariableFactoryService vf = ServiceProvider.GetEcoService<IVariableFactoryService>();
      if (umlClass != null)
      {
        result = vf.CreateTypedObjectList(umlClass, true);
      }
      else
      {
        result = vf.CreateUntypedObjectList(true);
      }
      // Deleted locators are kept, so the result matches the input one for one.
      result.RemoveDeletedObjects = false;
      foreach (Locator locator in locators)
        result.Add(IObjectForLocator(locator));
      return result;
    }

    public IList<Locator> IObjectListToLocatorList<T>(IEnumerable<T> objectList)
      where T : IEcoObject
    {
      List<Locator> locators = new List<Locator>();
      IObjectInstance io;
      foreach (IEcoObject o in objectList)
      {
        io = o.AsIObject();
        // Null and null-instance entries are skipped, so the result can be shorter than the input.
        if (io != null && !io.IsNullInstance)
          locators.Add(LocatorForIObject(o.AsIObject()));
      }
      return locators;
    }

    protected override void DoActivate()
    {
      // VariableFactory is not among the checked properties. The class policies are built last,
      // after the checks, the event subscriptions and the DerivedMemberManager.
      EnsurePropertySet(Cache, "Cache");
      EnsurePropertySet(UndoService, "UndoService");
      EnsurePropertySet(TypeSystem, "TypeSystem");
      EnsurePropertySet(ServiceProvider, "ServiceProvider");
      EnsurePropertySet(PersistenceHandler, "PersistenceHandler");
      EnsurePropertySet(AutoSubscriptionService, "AutoSubscriptionService");
      Cache.ValueChanged += CacheValueChanged;
      Cache.ExistenceChanged += CacheExistenceChanged;
      DerivedMemberManager = new DerivedMemberManager(AutoSubscriptionService);
      DerivedMemberManager.ValueChanged += DerivedMemberValueChanged;
      fClasses = new ClassFrontsidePolicy[TypeSystem.AllClasses.Count];
      for (int i = 0; i < TypeSystem.AllClasses.Count; i++)
      {
        fClasses[i] = new ClassFrontsidePolicy(TypeSystem.AllClasses[i], this);
      }

    }

    /// <summary>
    /// Undoes the subscriptions made in DoActivate; GetClassPolicy fails until the next activation.
    /// </summary>
    protected override void DoDeactivate()
    {
      Cache.ValueChanged -= CacheValueChanged;
      Cache.ExistenceChanged -= CacheExistenceChanged;
      fClasses = new ClassFrontsidePolicy[0];
      DerivedMemberManager.ValueChanged -= DerivedMemberValueChanged;
      DerivedMemberManager = null;
    }

  }
  public class FrontsideUtils
  {
    /// <summary>
    /// Returns null for anything that is not an ILoopBack. The cast throws if the object's instance
    /// is not a DefaultFrontsideLocator.
    /// </summary>
    public static DefaultFrontsideLocator GetLocatorFromFrontendObject(object obj)
    {
      ILoopBack o = obj as ILoopBack;
      if (o == null)
        return null;
      else
        return (DefaultFrontsideLocator)o.AsIObject();
    }

    public static void EnsureLocatorsCanBeLinked(Locator locator1, Locator locator2, ICache cache)
    {
      // When both locators are given, they must be DefaultFrontsideLocators of the same policy. A
      // null locator skips this test.
      if (locator1 != null && locator2 != null)
      {
        DefaultFrontsideLocator d1 = locator1 as DefaultFrontsideLocator;
        DefaultFrontsideLocator d2 = locator2 as DefaultFrontsideLocator;
        if (d1 == null || d2 == null || d1.FrontsidePolicy != d2.FrontsidePolicy)
          throw new ArgumentException("Objects belong to different EcoSpaces");
      }
      // `&&` binds tighter than `||`, so each locator is checked for deletion only when it is
      // non-null.
      if (locator1 != null && cache.GetExistenceState(locator1) == ExistenceState.Deleted ||
          locator2 != null && cache.GetExistenceState(locator2) == ExistenceState.Deleted)
        throw new ArgumentException("Object is already deleted");
    }
  }

  #region DefaultLookback
  /// <summary>
  /// Wraps an IContent and forwards member access, change events and AsIObject to it. It serves as
  /// the loop-back type for classes without their own object type.
  /// </summary>
  public class DefaultLoopback : Eco.ObjectImplementation.ILoopBack
  {
    private readonly IContent m_Content = null;

    public DefaultLoopback(IContent content)
    {
      m_Content = content;
    }

    public object get_MemberByIndex(int index)
    {
      return m_Content.get_MemberByIndex(index);
    }

    public void set_MemberByIndex(int index, object value)
    {
      m_Content.set_MemberByIndex(index, value);
    }

    #region INotifyPropertyChanged Members

    /// <summary>
    /// The content must implement INotifyPropertyChanged, or the cast throws when a handler is
    /// added or removed.
    /// </summary>
    event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
    {
      // Explicit interface definition
      add{((System.ComponentModel.INotifyPropertyChanged)m_Content).PropertyChanged += value;}
      remove{((System.ComponentModel.INotifyPropertyChanged)m_Content).PropertyChanged -= value;}
    }

    #endregion //INotifyPropertyChanged Members
    #region IEcoObject Members

    Eco.ObjectRepresentation.IObjectInstance Eco.ObjectRepresentation.IEcoObject.AsIObject()
    {
      return m_Content.AsIObject();
    } 

    #endregion

    #region IObjectProvider Members

    public IObject AsIObject()
    {
      return m_Content.AsIObject();
    }

    #endregion
  }

  #endregion DefaultLookback

}
