/*
 * Represents the end that leads from a class to the link object of an association class. It
 * mirrors a main end for navigability, ordering, aggregation, multiplicity, changeability, delete
 * and region rules. It is never persistent or stored in the object and is always fetched on
 * demand. The Embed tag is forced to false and the Ordered tag is copied from the main end.
 */
using Eco.Interfaces;
namespace Eco.UmlRt.Impl
{
  public sealed class AssociationEndToLinkObject
    : AssociationEndSpecialBase, IEcoAssociationEnd
  {
    readonly IAssociationEnd
     m_Mainend;

    public override string Presentation
    {
      get
      {
        // The PresentationLinkRole tag is read from the main end; an empty or missing tag falls
        // back to ModeledName.
        string PresentationLinkRole = EcoTaggedValues.PresentationLinkRole.GetValue(
          m_Mainend.TaggedValues, "");
        if (string.IsNullOrEmpty(PresentationLinkRole))
          PresentationLinkRole = ModeledName;
        return PresentationLinkRole;
      }
    }

    public AssociationEndToLinkObject(string name, IAssociationEnd mainEnd, UmlClass umlClass)
      : base(umlClass, name)
    {
      // m_Mainend and Association are assigned first because IsNavigable and
      // Association.AssociationClass are read further down in the constructor.
      m_Mainend = mainEnd;
      Association = mainEnd.Association;
      Visibility = mainEnd.Visibility;
      Multiplicity = mainEnd.Multiplicity;
      Changeability = mainEnd.Changeability;
      TaggedValueImpl.SetValue(EcoTaggedValues.Embed.Tag, "False");
      TaggedValueImpl.SetValue(EcoTaggedValues.Ordered.Tag,
        UmlTaggedValues.BoolAsString(EcoTaggedValues.Ordered.GetValue(mainEnd.TaggedValues)));
      // The loopback index is the main end's plus one, so 2 gives 3. It is -1 when the association
      // class is implicit, this end is not navigable, or the main end's index is -1.
      if (Association.AssociationClass.IsImplicit ||
        !IsNavigable || mainEnd.LoopbackIndex == -1)
        LoopbackIndex = -1;
      else
        LoopbackIndex = mainEnd.LoopbackIndex + 1;
    }

    public bool IsNavigable
    {
      get { return m_Mainend.IsNavigable; }
    }

    public OrderingKind Ordering
    {
      get { return m_Mainend.Ordering; }
    }

    public AggregationKind Aggregation
    {
      get { return m_Mainend.Aggregation; }
    }

    public AssociationEndKind AssociationEndKind
    {
      get { return AssociationEndKind.ToLinkObject; }
    }

    public IAssociationEnd MainAssociationEnd
    {
      get { return m_Mainend; }
    }

    public bool IsStoredInObject
    {
      get { return false; }
    }

    public bool IsDelayedFetch
    {
      get { return true; }
    }

    public bool Persistent
    {
      get { return false; }
    }

    public DeleteAction DeleteAction
    {
      get { return m_Mainend.DeleteAction; }
    }

    public AssociationEndDefaultRegionMode DefaultRegionMode
    {
      get { return m_Mainend.DefaultRegionMode; }
    }

    public LinkFetchStrategy LinkFetchStrategy
    {
      get { return m_Mainend.LinkFetchStrategy; }
    }
  }
}
