/*
 * Wraps a primitive value fixed at construction; ReadOnly returns true, so the base AsObject
 * setter throws NotSupportedException.
 */
using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// A readonly primitive value.
  /// </summary>
  public sealed class PrimitiveConstantImpl : PrimitiveImpl
  {
    public PrimitiveConstantImpl(IElementImplContext elementImplContext,
      IDataType umlType, object initialValue)
      : base(elementImplContext, umlType, initialValue)
    { }

    public override bool ReadOnly
    {
      get { return true; }
    }
  }
}
