/*
 * Models the implicit single-valued end created opposite an existing association end. It takes its
 * name and visibility from that end, and copies the column-name and former-names tags from it.
 * Most of its behaviour is fixed: it is navigable, unordered, non-aggregating, stored in the
 * object and fetched eagerly. Only persistence varies, and it follows the association.
 */
using System;
using Eco.Interfaces;
namespace Eco.UmlRt.Impl
{
  public sealed class AssociationEndInnerLink
    : AssociationEndSpecialBase, IEcoAssociationEnd
  {
    readonly IAssociationEnd
      otherEnd;

    public override string Presentation
    {
      get
      {
        // The presentation tag is read from the other end, not from this one. An empty or missing
        // tag falls back to this end's Name, which the constructor copied from the other end.
        string PresentationInnerLink = EcoTaggedValues.PresentationInnerLink.GetValue(
          otherEnd.TaggedValues, "");
        if (string.IsNullOrEmpty(PresentationInnerLink))
          PresentationInnerLink = Name;
        return PresentationInnerLink;
      }
    }

    public AssociationEndInnerLink(UmlClass umlClass, IAssociation association,
      IAssociationEnd otherEnd)
      : base(umlClass,otherEnd.Name)
    {
      this.otherEnd = otherEnd;
      Association = association;
      Visibility = otherEnd.Visibility;
      // Multiplicity is fixed to single and changeability to Changeable, whatever the other end
      // has. Only the column name and former names tags are copied over below.
      Multiplicity = MultiplicityImpl.Single;
      Changeability = ChangeableKind.Changeable;
      TaggedValueImpl.SetValue(EcoTaggedValues.ColumnName.Tag,
        EcoTaggedValues.ColumnName.GetValue(otherEnd.TaggedValues));
      TaggedValueImpl.SetValue(EcoTaggedValues.FormerNames.Tag,
        EcoTaggedValues.FormerNames.GetValue(otherEnd.TaggedValues));
    }

    public bool IsNavigable
    {
      get { return true; }
    }

    public OrderingKind Ordering
    {
      get { return OrderingKind.Unordered; }
    }

    public AggregationKind Aggregation
    {
      get { return AggregationKind.None; }
    }

    public AssociationEndKind AssociationEndKind
    {
      get { return AssociationEndKind.InnerLink; }
    }

    public IAssociationEnd MainAssociationEnd
    {
      get { return this; }
    }

    public bool IsStoredInObject
    {
      get { return true; }
    }

    public bool IsDelayedFetch
    {
      get { return false; }
    }

    public bool Persistent
    {
      get 
      { 
        EnsureEcoified(); 
        // Persistence comes from the association alone and is read only after EnsureEcoified.
        return UmlRtSupport.IsEffectivePersistent(Association); 
      }
    }

    public DeleteAction DeleteAction
    {
      get { return DeleteAction.Allow; }
    }

    public AssociationEndDefaultRegionMode DefaultRegionMode
    {
      get { return AssociationEndDefaultRegionMode.Existence; }
    }

    public LinkFetchStrategy LinkFetchStrategy
    {
      get { return LinkFetchStrategy.Default; }
    }
  }
}
