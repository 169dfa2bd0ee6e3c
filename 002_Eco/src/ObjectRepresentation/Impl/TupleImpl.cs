/*
 * Represents a tuple as a fixed array of element parts, one per entry of the tuple type's
 * AllStructuralFeatures and in the same order. CreateTupleImpl reads a CLR object's members by
 * feature name through reflection and hands the raw values to the constructor, which validates
 * them and turns each into an element. The collection indexers build a new TuplePart adapter on
 * every access, carrying the tuple's read-only flag. Change notification is forwarded from the
 * parts: the tuple attaches to them only while it has ValueChanged handlers of its own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Eco.UmlRt;
using System.Collections;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// This class implements an Eco tuple, which is constant, and can either be read only or writable.
  /// </summary>
  public class TupleImpl : ITuple, IPropertyCollection
  {
    private readonly IElementImplContext m_ElementImplContext;
    private readonly ITupleType m_UmlTupleType;
    /// <summary>
    /// Indexed like AllStructuralFeatures; a slot stays null for a null value, or for a non-simple
    /// feature type when a read-only tuple is built without values.
    /// </summary>
    private readonly IElement[] m_Parts;
    /// <summary>
    /// Passed to every property adapter; it does not make the parts themselves read-only.
    /// </summary>
    private readonly bool m_IsReadOnly;
    /// <summary>
    /// Non-null exactly while the tuple is attached to its parts' ValueChanged events.
    /// </summary>
    private EventHandler m_ValueChanged;

    internal IElementImplContext ElementImplContext
    {
      get { return m_ElementImplContext; }
    }

    /// <summary>
    /// A null obj throws NullReferenceException at obj.GetType(), since every feature is looked up
    /// on its runtime type.
    /// </summary>
    public static TupleImpl CreateTupleImpl(IElementImplContext elementImplContext, ITupleType umlTupleType,
        object obj, bool isReadOnly)
    {
      object[] values = new object[umlTupleType.AllStructuralFeatures.Count];
      for (int i = 0; i <= umlTupleType.AllStructuralFeatures.Count - 1; i++)
      {
        IStructuralFeature structuralFeature = umlTupleType.AllStructuralFeatures[i];
        object value = null;

        //PROPERTY
        var pi = obj.GetType().GetProperty(structuralFeature.Name);
        // A public property wins over a public field of the same name; if neither exists, the
        // value stays null.
        if (pi != null)
          value = pi.GetValue(obj, new object[0]);
        else
        {
          //FIELD
          var fi = obj.GetType().GetField(structuralFeature.Name);
          if (fi != null)
            value = fi.GetValue(obj);
        }

        //AN ARRAY
        if (structuralFeature.Type_.ObjectType.IsArray && value != null && value is IEnumerable)
        {
          // Copies any enumerable into a new array of the feature's element type, e.g. a List<int>
          // holding 1, 2, 3 for an int[] feature becomes an int[3]; Array.SetValue throws
          // InvalidCastException if an item cannot be stored.
          List<object> list = new List<object>();
          foreach (object obj2 in value as IEnumerable)
            list.Add(obj2);
          Array arr = Array.CreateInstance(structuralFeature.Type_.ObjectType.GetElementType(), list.Count);
          for (int j = 0; j <= list.Count - 1; j++)
            arr.SetValue(list[j], j);
          value = arr;
        }
        values[i] = value;
      }

      // clone is false because these are raw values; the constructor then requires each non-null
      // value's runtime type to equal the feature's ObjectType exactly, so an int for a long
      // feature throws ArgumentException.
      return new TupleImpl(elementImplContext, umlTupleType, values, false, isReadOnly);
    }

    /// <summary>
    /// With values null, a read-only tuple gets default constants for simple types and null
    /// otherwise, and a writable one gets fresh variables. With values given, elements are cloned
    /// read-only when clone is set or shared as they are, raw values become constants even in a
    /// writable tuple, and null values leave the slot null.
    /// </summary>
    public TupleImpl(IElementImplContext elementImplContext, ITupleType umlTupleType,
        object[] values, bool clone, bool isReadOnly)
    {
      m_ElementImplContext = elementImplContext;
      m_UmlTupleType = umlTupleType;
      m_IsReadOnly = isReadOnly;

      int partCount = umlTupleType.AllStructuralFeatures.Count;

      // check values
      if (values != null)
      {
        // Validation runs over every value before any part is created, so a bad value throws
        // without leaving a half-built tuple.
        if (values.Length != partCount)
          throw new System.ArgumentException("number of values doesn't match the number of tuple parts");

        for (int i = 0; i < partCount; ++i)
        {
          if (values[i] != null)
          {
            IElement element = values[i] as IElement;
            if (element != null)
            {
              // Elements are checked with ConformsTo, so a subtype passes, while raw values must
              // match the type exactly.
              if (!element.UmlType.ConformsTo(umlTupleType.AllStructuralFeatures[i].Type_))
                throw new System.ArgumentException(String.Format(
                  "Value {0}, type {1} doesn't conform to {2}",
                  i, element.UmlType.Name, umlTupleType.AllStructuralFeatures[i].Type_.Name));
            }
            else if (values[i].GetType() != umlTupleType.AllStructuralFeatures[i].Type_.ObjectType)
            {
              throw new System.ArgumentException(String.Format(
                  "value {0}, type {1} doesn't conform to {2}",
                  i, values[i].GetType().Name, umlTupleType.AllStructuralFeatures[i].Type_.Name));
            }
          }
        }
      }

      // create elements
      m_Parts = new IElement[partCount];
      for (int i = 0; i < partCount; ++i)
      {
        if (values == null)
        {
          if (isReadOnly)
          {
            if (umlTupleType.AllStructuralFeatures[i].Type_ is ISimpleType)
              m_Parts[i] =
                elementImplContext.VariableFactoryService.CreateConstant(
                  (umlTupleType.AllStructuralFeatures[i].Type_ as ISimpleType).DefaultContent);
            else
              m_Parts[i] = null;
          }
          else
          {
            m_Parts[i] =
              elementImplContext.VariableFactoryService.CreateVariable(umlTupleType.AllStructuralFeatures[i].Type_);
          }
        }
        else if (clone && values[i] is IElement)
          m_Parts[i] = (values[i] as IElement).CloneValue(true);
        else if (values[i] is IElement)
          m_Parts[i] = values[i] as IElement;
        else if (values[i] != null)
          m_Parts[i] =
            elementImplContext.VariableFactoryService.CreateConstant(umlTupleType.AllStructuralFeatures[i].Type_,
                                                                     values[i]);
      }
    }

    public ITupleType UmlTupleType
    {
      get { return m_UmlTupleType; }
    }

    public IPropertyCollection Properties
    {
      get { return this; }
    }

    /// <summary>
    /// Passing m_Parts with clone set makes read-only copies of every element part; null parts stay
    /// null. readOnly only sets the new tuple's flag.
    /// </summary>
    public IElement CloneValue(bool readOnly)
    {
      return new TupleImpl(ElementImplContext, UmlTupleType, m_Parts, true, readOnly);
    }

    public override bool Equals(object o)
    {
      if (o is IElement)
        return IsEqual(o as IElement);
      else
        return false;
    }

    public override int GetHashCode()
    {
      return GetIsEqualHashCode();
    }

    /// <summary>
    /// Compares the UmlType by reference, then part by part through property adapters; for a null
    /// part, TuplePartImpl.IsEqual makes it equal only to another null part.
    /// </summary>
    public bool IsEqual(IElement element)
    {
      if (element.UmlType != UmlType)
        return false;

      ITuple tuple = element as ITuple;
      for (int i = 0; i < UmlTupleType.Features.Count; i++)
      {
        if (!Properties[i].IsEqual(tuple.Properties[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// XOR of the part hashes, with null parts adding nothing. It ignores order: parts hashing to 5
    /// and 3 give 6 whichever comes first. Equal parts give equal hashes, which keeps it in step
    /// with IsEqual.
    /// </summary>
    public int GetIsEqualHashCode()
    {
      int hash = 0;

      foreach (object o in m_Parts)
      {
        if (o is IElement)
          hash = hash ^ (o as IElement).GetIsEqualHashCode();
        else if (o != null)
          hash = hash ^ o.GetHashCode();
      }

      return hash;
    }

    public void Assign(IElement element)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The tuple holds no publisher of its own; the subscriber is registered on each non-null part.
    /// </summary>
    public void SubscribeToValue(Subscription.ISubscriber subscriber)
    {
      foreach (object o in m_Parts)
      {
        if (o is IElement)
          (o as IElement).SubscribeToValue(subscriber);
      }
    }

    event EventHandler IElement.ValueChanged
    {
      // The first handler attaches OnValueChanged to all parts, and later handlers only join the
      // delegate.
      add
      {
        if (m_ValueChanged == null)
        {
          foreach (object o in m_Parts)
          {
            if (o is IElement)
              (o as IElement).ValueChanged += OnValueChanged;
          }
        }
        m_ValueChanged += value;
      }

      remove
      {
        m_ValueChanged -= value;
        // Detaching once the last handler is gone stops the parts from keeping the tuple
        // reachable.
        if (m_ValueChanged == null)
        {
          foreach (object o in m_Parts)
          {
            if (o is IElement)
              (o as IElement).ValueChanged -= OnValueChanged;
          }
        }
      }
    }

    /// <summary>
    /// Relays with the changed part as sender, not the tuple.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs e)
    {
      if (m_ValueChanged != null)
        m_ValueChanged(sender, e);
    }

    public ContentType ContentType
    {
      get { return ContentType.Tuple; }
    }

    public IElementCollection GetAsCollection()
    {
      return new ElementCollectionConstantImpl(ElementImplContext, UmlTupleType.CollectionType, new object[] { this });
    }

    /// <summary>
    /// False even when ReadOnly is false: the set of parts is fixed, and any writing happens inside
    /// the parts through the adapters.
    /// </summary>
    public bool Mutable
    {
      get { return false; }
    }

    public bool ReadOnly
    {
      get { return m_IsReadOnly; }
    }

    public bool IsProperty
    {
      get { return false; }
    }

    public IClassifier UmlType
    {
      get { return UmlTupleType; }
    }

    /// <summary>
    /// Returns a new array in feature order on each read, with null for null parts.
    /// </summary>
    public object AsObject
    {
      get
      {
        object[] retVal = new object[m_Parts.Length];
        for (int i = 0; i < m_Parts.Length; i++)
          retVal[i] = m_Parts[i] != null ? m_Parts[i].AsObject : null;
        return retVal;
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public T GetValue<T>()
    {
      throw new NotSupportedException();
    }

    public void SetValue<T>(T value)
    {
      throw new NotSupportedException();
    }

    public IList<T> GetAsIList<T>()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Chooses the adapter by feature type. For a class feature a null part becomes a constant null
    /// object from the factory, a collection of class elements gets the collection adapter, and
    /// everything else gets the attribute adapter, which may hold null.
    /// </summary>
    private IProperty CreatePropertyAdapter(int index)
    {
      IStructuralFeature structuralFeature = UmlTupleType.AllStructuralFeatures[index];
      IElement element = m_Parts[index];

      if (structuralFeature.Type_.ClassifierType == ClassifierType.Class)
      {
        IObject obj = element as IObject;
        if (obj == null)
          obj = ServiceProvider.GetEcoService<Services.IVariableFactoryService>().CreateConstant(structuralFeature.Type_, null) as IObject;
        return new TuplePartImpl_Object(obj, structuralFeature, this, m_IsReadOnly);
      }
      else if (structuralFeature.Type_.ClassifierType == ClassifierType.Collection &&
        (structuralFeature.Type_ as ICollectionType).ElementType.ClassifierType == ClassifierType.Class)
        return new TuplePartImpl_ElementCollection(element as IElementCollection, structuralFeature, this, m_IsReadOnly);
      else
        return new TuplePartImpl_Attr(element, structuralFeature, this, m_IsReadOnly);
    }

    #region IPropertyCollection Members

    public int Count
    {
      get { return m_Parts.Length; }
    }

    public IProperty this[int index]
    {
      get { return CreatePropertyAdapter(index); }
    }

    public IProperty this[IStructuralFeature feature]
    {
      get
      {
        // Features are compared to the tuple type by reference, so a feature from a different
        // tuple type throws even if its name matches.
        if (feature.Owner != UmlTupleType)
          throw new ArgumentException("Feature does not belong to this tuple");
        return CreatePropertyAdapter(feature.IndexInAllStructuralFeatures);
      }
    }

    public IProperty this[string name]
    {

      get
      {
        // An unknown name throws ArgumentException rather than returning null.
        IStructuralFeature structuralFeature = UmlTupleType.AllStructuralFeatures.GetItemByName(name);
        if (structuralFeature == null)
          throw new ArgumentException("Tuple has no property with the name " + name, name);
        return this[structuralFeature];
      }
    }

    public IProperty GetByLoopbackIndex(int loopbackIndex)
    {
      throw new InvalidOperationException("Tuples don't have loopbackindices");
    }

    /// <summary>
    /// Property change subscriptions are the same as value subscriptions on the parts.
    /// </summary>
    public void SubscribeToPropertyChanged(Subscription.ISubscriber subscriber)
    {
      SubscribeToValue(subscriber);
    }

    #endregion

    #region IElementProvider Members

    IElement IElementProvider.Element
    {
      get { return this; }
    }

    #endregion

    #region IService Members

    public IEcoServiceProvider ServiceProvider
    {
      get { return ElementImplContext.ServiceProvider; }
    }

    #endregion
  }
}
