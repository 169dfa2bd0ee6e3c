/*
 * Writes values into the cache for callers who identify objects as IObject, converting each object
 * to a Locator through the object representation provider. Each value is then passed to the fetch
 * handler, or to the cache directly. Each setter comes in three overloads: by member name, by
 * loopback index, or by the member itself. The first two resolve the structural feature and funnel
 * into the third. The class also finds objects by key and class, and reads the key of an object
 * whose id is a DefaultId. ObjectRepresentationProvider, FetchHandler and Cache are not set by the
 * constructor and must be assigned before any of these members are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.Interfaces;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
  public class CacheContentServiceImpl : EcoSpacePartWithTypeSystem, ICacheContentService 
    {
    IObjectRepresentationProvider m_ObjRepProv;
    IFetchHandler m_FetchHandler; 
    ICache m_Cache;

    public IObjectRepresentationProvider ObjectRepresentationProvider
    {
      get { return m_ObjRepProv; }
      set { m_ObjRepProv = value;  }
    }
    public IFetchHandler FetchHandler
    {
      get { return m_FetchHandler; }
      set { m_FetchHandler = value;  }
    }

    public ICache Cache
    {
      get { return m_Cache; }
      set { m_Cache = value; }
    }
   
    public CacheContentServiceImpl(IEcoTypeSystem typeSystem)
      : base(typeSystem)
    {
    }
   
    /// <summary>
    /// Throws ArgumentException both for an unknown name and for a classifier that is not a class.
    /// </summary>
    IClass GetClassByName(string className)
    {
      IClassifier classifier = TypeSystem.GetClassifierByName(className);
      if (classifier == null) throw new ArgumentException(InterfacesStringRes.sUnknownClassifier(className));
      if (!(classifier is IClass)) throw new ArgumentException(InterfacesStringRes.sClassifierIsNotAClass(className));
      return classifier as IClass;
    }
    /// <summary>
    /// Throws ArgumentException when the object's class has no structural feature of that name.
    /// </summary>
    IStructuralFeature GetStructuralFeatureByName(IObject obj, string name)
    {
      IStructuralFeature sf = ((IFeaturedType)obj.UmlClass).AllStructuralFeatures.GetItemByName(name);
      if (sf == null) throw new ArgumentException(InterfacesStringRes.sUnknownMember(((IModelElement)obj.UmlClass).Name, name)); 
      return sf;
    }
    /// <summary>
    /// The class maps the loopback index to a position in AllStructuralFeatures; no range check is
    /// done here.
    /// </summary>
    IStructuralFeature GetStructuralFeatureByLoopbackIndex(IObject obj, int loopbackIndex)
    {
      int index = obj.UmlClass.GetStructuralFeatureIndexByLoopbackIndex(loopbackIndex);
      return ((IFeaturedType)obj.UmlClass).AllStructuralFeatures[index];
    }
    #region API reads from cache

    public void SetAttribute(IObject obj, string attributeName, object value)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, attributeName);
      // The as cast yields null when the named feature is not an attribute, and that null is
      // passed on.
      SetAttribute(obj, sf as IAttribute, value);
    }

    public void SetAttribute(IObject obj, int loopbackIndex, object value)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetAttribute(obj, sf as IAttribute, value);
    }

    public void SetAttribute(IObject obj, IAttribute attribute, object value)
    {
      // The value goes through the fetch handler rather than being written straight into the
      // cache.
      m_FetchHandler.ApplyAttributeValue(GetLocator(obj), attribute, value);
    }

    public void SetSinglelink(IObject obj, string attributeName, IObject value, int orderNo)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, attributeName);
      SetSinglelink(obj, sf as IAssociationEnd, value, orderNo);
    }

    public void SetSinglelink(IObject obj, IAssociationEnd assocEnd, IObject value, int orderNo)
    {
      // A null value becomes a null locator through GetLocator.
      m_FetchHandler.ApplySinglelink(GetLocator(obj), assocEnd, GetLocator(value), orderNo);
    }

    public void SetSinglelink(IObject obj, int loopbackIndex, IObject value, int orderNo)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetSinglelink(obj, sf as IAssociationEnd, value, orderNo);
    }

    public void SetMultilink(IObject obj, string assocEndName, IEnumerable value)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, assocEndName);
      SetMultilink(obj, sf as IAssociationEnd, value);
    }

    public void SetMultilink(IObject obj, IAssociationEnd assocEnd, IEnumerable value)
    {
      List<Locator> values = new List<Locator>();
      // Each element is cast to IObject, so a non-IObject element throws InvalidCastException;
      // order is preserved.
      foreach (IObject o in value) values.Add(GetLocator(o));
      m_FetchHandler.ApplyMultilink(GetLocator(obj), assocEnd, values);
    }

    public void SetMultilink(IObject obj, int loopbackIndex, IEnumerable value)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetMultilink(obj, sf as IAssociationEnd, value);
    }

    public void SetIndirectMultilink(IObject obj, string assocEndName, IEnumerable value)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, assocEndName);
      SetIndirectMultilink(obj, sf as IAssociationEnd, value);
    }

    public void SetIndirectMultilink(IObject obj, IAssociationEnd assocEnd, IEnumerable value)
    {
      List<LocatorPair> values = new List<LocatorPair>();
      // Both objects of each pair are converted to locators, and a null object in a pair becomes a
      // null locator.
      foreach (IObjectPair objPair in value) values.Add(new LocatorPair(GetLocator(objPair.Obj1), GetLocator(objPair.Obj2)));
      m_FetchHandler.ApplyIndirectMultilink(GetLocator(obj), assocEnd, values);
    }

    public void SetIndirectMultilink(IObject obj, int loopbackIndex, IEnumerable value)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetIndirectMultilink(obj, sf as IAssociationEnd, value);
    }

    public void SetIndirectSinglelink(IObject obj, string assocEndName, IObjectPair value)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, assocEndName);
      SetIndirectSinglelink(obj, sf as IAssociationEnd, value);
    }

    public void SetIndirectSinglelink(IObject obj, IAssociationEnd assocEnd, IObjectPair value)
    {
      // value itself must not be null, since Obj1 and Obj2 are read from it.
      m_FetchHandler.ApplyIndirectSinglelink(GetLocator(obj), assocEnd, new LocatorPair(GetLocator(value.Obj1), GetLocator(value.Obj2)));
    }

    public void SetIndirectSinglelink(IObject obj, int loopbackIndex, IObjectPair value)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetIndirectSinglelink(obj, sf as IAssociationEnd, value);
    }

    public void SetMultilinkCurrent(IObject obj, string assocEndName)
    {
      IStructuralFeature sf = GetStructuralFeatureByName(obj, assocEndName);
      SetMultilinkCurrent(obj, sf as IAssociationEnd);
    }

    public void SetMultilinkCurrent(IObject obj, IAssociationEnd assocEnd)
    {
      // Marks the member current directly in the cache, bypassing the fetch handler.
      m_Cache.SetMemberPersistenceState(GetLocator(obj), assocEnd, PersistenceState.Current);
    }

    public void SetMultilinkCurrent(IObject obj, int loopbackIndex)
    {
      IStructuralFeature sf = GetStructuralFeatureByLoopbackIndex(obj, loopbackIndex);
      SetMultilinkCurrent(obj, sf as IAssociationEnd);
    }


    public void SetExtentCurrent(IClass c)
    {
      m_Cache.SetExtentCurrent(c);
    }



              
    public IObjectInstance GetObject(object key, IClass c)
    {
      // Builds a DefaultId from the key and the class's internal index, then asks the cache for a
      // locator for that id.
      Locator loc = m_Cache.GetEnsuredLocatorById(new DefaultId(key, c.InternalIndex));
      return GetObject(loc);
    }

    public IObjectInstance GetObject(object key, Type t) 
    {
      return GetObject(key, TypeSystem.GetClassByType(t));
    }

    public IObjectInstance GetObject(object key, string className) 
    {
      return GetObject(key, GetClassByName(className));
    }

    IObjectInstance GetObject(Locator loc)
    {
      return m_ObjRepProv.IObjectForLocator(loc);
    }

    public T GetObject<T>(object key) where T : class
    {
      IObjectInstance obj = (GetObject(key, typeof(T)));
      // Yields null when the object is not a T.
      return obj.AsObject as T;
    }

    #endregion

    Locator GetLocator(IObject obj)
    {
      // Null maps to a null locator, so callers can pass an empty link target.
      if (obj == null) return null;
      return m_ObjRepProv.LocatorForIObject(obj.ObjectInstance);
    }

    public object GetKey(IObject obj)
    {   
      Locator loc = GetLocator(obj);
      ObjectId id = Cache.GetIdByLocator(loc);
      // Only DefaultId ids expose a key; any other id type leads to the exception below.
      if (id is DefaultId) return id.Key;
      throw new InvalidOperationException(InterfacesStringRes.sGetKeyNotValidForUnsavedObjects);
    }

    #region IDataBlockApplicator Members
    public void SetExtentCurrent(Type t)
    {
      SetExtentCurrent(TypeSystem.GetClassByType(t));
    }

    public void SetExtentCurrent(string className)
    {
      SetExtentCurrent(GetClassByName(className));
    }


    /// <summary>
    /// Hands the whole block to the fetch handler.
    /// </summary>
    public void ApplyDatablock(Datablock datablock)
    {
      FetchHandler.ApplyDataBlock(datablock);
    }
    #endregion
  }
}
