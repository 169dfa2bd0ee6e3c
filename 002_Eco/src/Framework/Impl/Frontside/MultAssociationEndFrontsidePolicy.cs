/*
 * Handles many-valued association ends. Each read first calls EnsureContentsCurrent and then takes
 * the cache's current value, a list of locators. Values passed in or returned are front-end
 * objects, converted with FrontsideUtils or EnsuredLoopBack. Writes are left abstract for
 * subclasses. The member value exposed to callers is an adapter built by a FrontSideAdapterFactory
 * that is closed at runtime over the end's class object type.
 */
namespace Eco.Framework.Impl.Frontside
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Eco.Cache;
  using Eco.UmlRt;
  using Eco.ObjectRepresentation;

  public abstract class MultAssociationEndFrontsidePolicy : AssociationEndFrontsidePolicy
  {
    /// <summary>
    /// Built on first use by GetFactory and reused for the lifetime of this policy.
    /// </summary>
    private IFrontsideAdapterFactory m_Factory = null;
    
    public MultAssociationEndFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
      : base(assocEnd, owner)
    {
    }

    public override IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
    {
      return new ObjectListPropertyAdapter(locator, this);
    }

    public bool Contains(Locator locator, object value)
    {
      EnsureContentsCurrent(locator);
      IList IL = (IList)(IList)GetCache().GetCurrentValue(locator, Feature);
      // A value that is not an ILoopBack becomes null and is looked up as null.
      return IL.Contains(FrontsideUtils.GetLocatorFromFrontendObject(value));
    }

    private IFrontsideAdapterFactory GetFactory()
    {
      if (m_Factory == null)
      {
        // Closes FrontSideAdapterFactory<> over the class's ObjectType through reflection. When
        // ObjectType is not a Type, DefaultLoopback is used instead.
        Type t = AssociationEnd.Class_.ObjectType as Type;
        if (t == null)
          t = typeof(Eco.Framework.Impl.Frontside.DefaultLoopback);

        FrontSideAdapterFactory<IEcoObject> fact = new FrontSideAdapterFactory<IEcoObject>();
        Type d1 = fact.GetType().GetGenericTypeDefinition();
        Type[] typeArgs = { t };
        Type d3 = d1.MakeGenericType(typeArgs);
        m_Factory = (IFrontsideAdapterFactory)Activator.CreateInstance(d3);
      }
      return m_Factory;
    }

    protected IList GetEnsuredCurrentList(Locator locator)
    {
      EnsureContentsCurrent(locator);
      return (IList)GetCache().GetCurrentValue(locator, Feature);
    }

    public int GetCount(Locator locator)
    {
      return (GetEnsuredCurrentList(locator)).Count;
    }

    public object GetItem(Locator locator, int index)
    {
      // Returns the loop-back object, not the locator stored in the list.
      DefaultFrontsideLocator d = (DefaultFrontsideLocator)GetEnsuredCurrentList(locator)[index];
      return d.EnsuredLoopBack;
    }

    public int IndexOf(Locator locator, object value)
    {      
      IList TheList = GetEnsuredCurrentList(locator);
      return TheList.IndexOf(FrontsideUtils.GetLocatorFromFrontendObject(value));
    }

    public abstract int Add(Locator locator, object value);

    public abstract void Insert(Locator locator, int index, object value);

    public abstract void RemoveAt(Locator locator, int index);

    public abstract void Remove(Locator locator, object value);

    public abstract void Clear(Locator locator);

    public abstract void SetItem(Locator locator, int index, object value);

    /// <summary>
    /// Only for ordered ends: each locator's order number on the other end's feature is set to its
    /// list index. For example, [a,b,c] with b at 5 sets b to 1, and EndModify runs only for
    /// changed entries.
    /// </summary>
    protected void Reorder(IList<Locator> Locators, MemberFrontsidePolicy singleEndPolicy)
    {
      ICache cache = GetCache();
      if (AssociationEnd.Ordering == OrderingKind.Ordered)
      {
        for (int i = 0; i < Locators.Count; i++)
        {
          Locator locator = Locators[i];
          
          if (cache.GetCurrentOrderNo(locator, singleEndPolicy.Feature) != i)          
          {
            cache.SetCurrentOrderNo(locator, singleEndPolicy.Feature, i);
            singleEndPolicy.EndModify(locator);
          }
        }
      }
    }

    /// <summary>
    /// Replaces the list's contents with the objects of value (an enumerable of objects; null
    /// empties the list). The objects are copied first, so value may be the list itself.
    /// </summary>
    public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
    {
      // A non-null value that is not enumerable also leaves the list empty.
      List<object> newItems = new List<object>();
      IEnumerable items = value as IEnumerable;
      if (items != null)
        foreach (object item in items)
          newItems.Add(item);
      Clear(locator);
      foreach (object item in newItems)
        Add(locator, item);
    }

    public override object RetrieveMemberValue(DefaultFrontsideLocator locator)
    {
      return GetFactory().Make(locator, this);
    }
  }
}
