/*
 * Base classes for runtime model elements that have no constraints, tagged values or package. Each
 * of these reports an empty collection or null. The second class also keeps the type system
 * supplied at construction and exposes it through TypeSystem.
 */
using Eco.Interfaces;
namespace Eco.UmlRt.Impl
{
  public abstract class SimpleUmlRtElement
    : UmlRtElementBase
  {
    public SimpleUmlRtElement(string name)
      : base(name)
    {
    }

    public virtual IConstraintCollection Constraints
    {
      get { return ConstraintCollection.Empty; }
    }

    public ITaggedValueCollection TaggedValues
    {
      get { return TaggedValueCollectionImpl.Empty; }
    }

    public IPackage Package
    {
      get { return null; }
    }
  }

  public abstract class SimpleUmlRtElementWithSystem
    : SimpleUmlRtElement
  {
    readonly IEcoTypeSystem m_typeSystem;

    protected SimpleUmlRtElementWithSystem(string name, IEcoTypeSystem typeSystem)
      : base(name)
    {
      this.m_typeSystem = typeSystem;
    }

    public IEcoTypeSystem TypeSystem
    {
      get { return this.m_typeSystem; }
    }
  }
}
