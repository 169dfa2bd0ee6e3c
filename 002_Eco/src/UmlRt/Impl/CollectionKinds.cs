/*
 * Holds the bag, set, sequence and ordered set views of one collection type. Each adapter wraps
 * the same base type and is created once in the constructor, so each property returns the same
 * instance on every call.
 */
using Eco.Interfaces;

namespace Eco.UmlRt.Impl
{

  internal sealed class CollectionKinds
    : ICollectionKinds
  {
    private IBagType
      m_BagType;
    private ICollectionType
      m_BaseType;
    private IOrderedSetType
      m_OrderedSetType;
    private ISequenceType
      m_SequenceType;
    private ISetType
      m_SetType;

    public CollectionKinds(ICollectionType baseType)
    {
      m_BaseType = baseType;
      m_BagType = new BagTypeAdapter(baseType);
      m_SetType = new SetTypeAdapter(baseType);
      m_SequenceType = new SequenceTypeAdapter(baseType);
      m_OrderedSetType = new OrderedSetTypeAdapter(baseType);
    }

    public ICollectionType CollectionType
    {
      get { return m_BaseType; }
    }

    public IBagType BagType
    {
      get { return m_BagType; }
    }

    public ISetType SetType
    {
      get { return m_SetType; }
    }

    public ISequenceType SequenceType
    {
      get { return m_SequenceType; }
    }

    public IOrderedSetType OrderedSetType
    {
      get { return m_OrderedSetType; }
    }
  }

}
