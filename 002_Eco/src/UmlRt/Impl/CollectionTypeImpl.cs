/*
 * Represents the type of a collection of a given element type, used for type checks and value
 * conversion. Conformance, IsA and LeastCommonType delegate to the element types and accept only
 * other collection types. ConvertAsObject turns an ICollection value into a typed array of the
 * target element type, and ObjectType reports the matching array type. The type has no features,
 * subtypes or supertypes, and reports itself as a Sequence kind.
 */
using System;
using Eco.Interfaces;
using Eco.ObjectRepresentation;

namespace Eco.UmlRt.Impl
{
  public sealed class CollectionTypeImpl
    : SimpleUmlRtElementWithSystem, ICollectionType, IEcoClassifier
  {
    readonly ICollectionKinds
      m_CollectionKinds;
    readonly IClassifier
      m_ListElementTypeInfo;

    public CollectionTypeImpl(IClassifier ListElementTypeInfo,
      IEcoTypeSystem SystemTypeInfo)
      : base("Collection(" + (ListElementTypeInfo == null ? "" : ListElementTypeInfo.Name) + ")", SystemTypeInfo)
    {
      m_ListElementTypeInfo = ListElementTypeInfo;
      // The kinds object is built after the element type is stored and receives this instance as
      // its base type.
      m_CollectionKinds = new CollectionKinds(this);
    }

    public bool ConformsTo(IClassifier compareElement)
    {
      // Non-collection types never conform. A collection conforms when its element type conforms
      // to the target's element type.
      if (compareElement.ClassifierType == ClassifierType.Collection)
        return ElementType.ConformsTo(((ICollectionType)compareElement).ElementType);
      else
        return false;
    }

    public object ConvertAsObject(object value, IClassifier toType)
    {
      if (toType == null)
        throw new ArgumentNullException("toType");

      // The same type, or primitive elements, return the value unchanged without a conformance
      // check.
      if (IsSame(toType) || ElementType.ClassifierType == ClassifierType.Primitive)
      {
        return value;
      }

      if (!ConformsTo(toType))
        throw new ArgumentNonConformException(this.Name, toType.Name);

      System.Collections.ICollection ic = value as System.Collections.ICollection;
      IClassifier toElementType = ((ICollectionType)toType).ElementType;

      if (ic == null)
      {
        throw new ArgumentException(String.Format(InterfacesStringRes.sArgumentNotICollection, value), "value");
      }

      // Each element is converted individually into a new array of the target element's CLR type,
      // so a list of three items yields a three-element array.
      Array retValue = Array.CreateInstance(toElementType.ObjectType, ic.Count);
      int index = 0;

      foreach (Object o in ic)
      {
        retValue.SetValue(ElementType.ConvertAsObject(o, toElementType), index++);
      }

      return retValue;
    }

    public IClassifier ElementType
    {
      get { return m_ListElementTypeInfo; }
    }

    public IClassifier ListElementTypeInfo
    {
      get { return m_ListElementTypeInfo; }
    }

    public ClassifierType ClassifierType
    {
      get { return ClassifierType.Collection; }
    }

    public ICollectionKinds CollectionKinds
    {
      get { return m_CollectionKinds; }
    }

    public ICollectionType CollectionType
    {
      get { return null; }
    }

    public IEcoClassifier EcoClassifier
    {
      get { return this; }
    }

    public IFeatureCollection Features
    {
      get { return StructuralFeatureCollection.Empty; }
    }

    public bool IsAbstract
    {
      get { return false; }
    }

    public CollectionTypeKind Kind
    {
      get { return CollectionTypeKind.Sequence; }
    }

    public Type ObjectType
    {
      // An element CLR type T yields the array type T[], so int gives int[]. The result is null
      // when the element has no CLR type.
      get { return (m_ListElementTypeInfo.ObjectType == null) ? null : Array.CreateInstance(m_ListElementTypeInfo.ObjectType, 0).GetType(); }
    }

    public IClassifierCollection SubTypes
    {
      get { return ClassCollection.Empty; }
    }

    public IClassifierCollection SuperTypes
    {
      get { return ClassCollection.Empty; }
    }

    public bool IsA(IClassifier classifier)
    {
      if (classifier.ClassifierType == ClassifierType.Collection)
        return ElementType.IsA(((ICollectionType)classifier).ElementType);
      else
        return false;
    }

    public IClassifier LeastCommonType(IClassifier classifier)
    {
      // A null or non-collection argument gives null.
      if (classifier != null && classifier.ClassifierType == ClassifierType.Collection)
        return ElementType.LeastCommonType(((ICollectionType)classifier).ElementType);
      else
        return null;
    }
  }
}
