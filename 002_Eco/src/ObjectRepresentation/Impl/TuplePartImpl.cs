/*
 * Adapts one part of a TupleImpl to IProperty: subclasses supply the element through GetValue, and
 * the members delegate to it. A null element is handled in CloneValue, IsEqual,
 * GetIsEqualHashCode, subscription and ReadOnly, while ContentType, Mutable and AsObject use it
 * directly. Writing through AsObject is allowed only when neither the tuple flag nor the element
 * is read-only; Assign and the generic accessors throw.
 */
using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.ObjectRepresentation.Impl
{
  public abstract class TuplePartImpl : IProperty
  {
    #region Datamembers

    private IStructuralFeature m_StructuralFeature;
    private TupleImpl m_Owner;
    private readonly bool m_IsReadOnly;

    #endregion

    protected abstract IElement GetValue();

    protected IElement Value
    {
      get { return GetValue(); }
    }

    #region Construction

    public TuplePartImpl(IStructuralFeature structuralFeature, TupleImpl owner, bool isReadOnly)
    {
      m_Owner = owner;
      m_IsReadOnly = isReadOnly;
      m_StructuralFeature = structuralFeature;
    }

    #endregion

    public IStructuralFeature StructuralFeature
    {
      get { return m_StructuralFeature; }
    }

    #region IProperty Members

    public IFeatured Owner
    {
      get { return m_Owner; }
    }

    #endregion

    #region IElement Members

    /// <summary>
    /// A null part is cloned as a constant made from a null object by the owner's variable factory.
    /// </summary>
    public IElement CloneValue(bool readOnly)
    {
      if (Value != null)
        return Value.CloneValue(readOnly);
      else
        return m_Owner.ElementImplContext.VariableFactoryService.CreateConstant((object)Value);
    }

    /// <summary>
    /// With a null part, another adapter is equal only if its part is also null, and any other
    /// element is equal only if it is itself null.
    /// </summary>
    public bool IsEqual(IElement element)
    {
      if (Value == null)
      {
        if (element is TuplePartImpl)
          return ((element as TuplePartImpl).Value == null);
        else
          return element == null;
      }
      else
        return Value.IsEqual(element);
    }

    public int GetIsEqualHashCode()
    {
      if (Value == null)
        return 0;
      else
        return Value.GetIsEqualHashCode();
    }

    public void Assign(IElement element)
    {
      throw new NotSupportedException("Assign");
    }

    /// <summary>
    /// A null part takes no subscription, so nothing is notified if that slot is later filled.
    /// </summary>
    public void SubscribeToValue(Subscription.ISubscriber subscriber)
    {
      if (Value != null)
        Value.SubscribeToValue(subscriber);
    }

    event EventHandler IElement.ValueChanged
    {
      add { if (Value != null) Value.ValueChanged += value; }
      remove { if (Value != null) Value.ValueChanged -= value; }
    }

    public ContentType ContentType
    {
      get { return Value.ContentType; }
    }

    /// <summary>
    /// For a collection-typed feature the adapter itself is wrapped in a constant collection
    /// instead of asking the part.
    /// </summary>
    public IElementCollection GetAsCollection()
    {
      if (UmlType is ICollectionType)
        return new ElementCollectionConstantImpl(m_Owner.ElementImplContext, UmlType as ICollectionType, this);
      else
        return Value.GetAsCollection();
    }

    public bool Mutable
    {
      get { return Value.Mutable; }
    }

    public bool ReadOnly
    {
      // A writable tuple still gives a read-only part when the part is null or is itself
      // read-only, such as a constant made from a raw value.
      get { return ((m_IsReadOnly) || Value == null || Value.ReadOnly); }
    }

    public bool IsProperty
    {
      get { return true; }
    }

    public IClassifier UmlType
    {
      get { return m_StructuralFeature.Type_; }
    }

    public object AsObject
    {
      get { return Value.AsObject; }
      set
      {
        if (ReadOnly)
          throw new InvalidOperationException("ReadOnly");
        else
          Value.AsObject = value;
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
      get { return ((IElement)Owner).ServiceProvider; }
    }

    #endregion
  }
}
