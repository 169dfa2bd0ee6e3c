/*
 * Backs a tuple part with the element passed to the constructor, which GetValue returns unchanged;
 * that element may be null.
 */
using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
  public class TuplePartImpl_Attr : TuplePartImpl
  {
    private readonly IElement m_Value;

    protected override IElement GetValue()
    {
      return m_Value;
    }

    public TuplePartImpl_Attr(IElement value, IStructuralFeature structuralFeature,
      TupleImpl owner, bool isReadOnly)
      : base(structuralFeature, owner, isReadOnly)
    {
      m_Value = value;
    }
  }
}
