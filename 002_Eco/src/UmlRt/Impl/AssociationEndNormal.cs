/*
 * Represents an ordinary modeled association end whose storage and loading settings are worked out
 * lazily. The constructor registers the end with its owning class, and SetAssociation links it to
 * the association and the opposite end. Ecoify then computes delete action, region mode, fetch
 * strategy, persistence and whether the link lives in the object's own storage. The getters for
 * those values call EnsureEcoified first, so SetAssociation must have run before any of them is
 * read.
 */
using System;
using System.Text;
using Eco.Interfaces;
using Eco.Support;
namespace Eco.UmlRt.Impl
{
  public sealed class AssociationEndNormal
    : AssociationEndBase, IEcoAssociationEnd
  {
    AggregationKind
      m_Aggregation;
    IAssociationEnd
      m_AssociationClassEndPointingAway,
      m_AssociationClassEndPointingHere;
    IClassifier
      m_ClassOfOppositeEnd;
    AssociationEndDefaultRegionMode
      m_DefaultRegionMode;
    DeleteAction
      m_DeleteAction;
    IAssociationEnd
      m_EndPointingToAssociationClass;
    bool
      m_IsDelayedFetch,
      m_IsDerived,
      m_IsNavigable,
      m_IsStoredInObject;
    LinkFetchStrategy
      m_LinkFetchStrategy;
    bool
      m_MemberPersistent;
    OrderingKind
      m_Ordering = OrderingKind.Unordered;

    public AssociationEndNormal(UmlClass umlClass, string name)
      : base(umlClass, name)
    {
      umlClass.AddFeature(this);
    }

    public override IClassifier Type_
    {
      get { return m_ClassOfOppositeEnd; }
    }

    public IClassifier ClassOfOppositeEnd
    {
      get { return m_ClassOfOppositeEnd; }
      set { m_ClassOfOppositeEnd = value; }
    }

    public bool CanHaveOldValue
    {
      get { return Persistent; }
    }

    public bool IsNavigable
    {
      get { return m_IsNavigable; }
      set { m_IsNavigable = value; }
    }

    public OrderingKind Ordering
    {
      get { return m_Ordering; }
      set { m_Ordering = value; }
    }

    public AggregationKind Aggregation
    {
      get { return m_Aggregation; }
      set { m_Aggregation = value; }
    }

    public AssociationEndKind AssociationEndKind
    {
      get { return AssociationEndKind.Normal; }
    }

    public bool EncouragesOptimisticLockingOnDeletedOnly
    {
      // True for navigable ends whose link is not kept in this object, for example a many-valued
      // navigable end or a single end without the Embed tag.
      get { return !IsStoredInObject && IsNavigable; }
    }

    public IAssociationEnd MainAssociationEnd
    {
      get { return this; }
    }

    public bool IsStoredInObject
    {
      get { EnsureEcoified(); return m_IsStoredInObject; }
    }

    public IAssociationEnd AssociationClassEndPointingAway
    {
      get { EnsureEcoified(); return m_AssociationClassEndPointingAway; }
    }

    public IAssociationEnd AssociationClassEndPointingHere
    {
      get { EnsureEcoified(); return m_AssociationClassEndPointingHere; }
    }

    public IAssociationEnd EndPointingToAssociationClass
    {
      get { EnsureEcoified(); return m_EndPointingToAssociationClass; }
    }

    public bool IsDelayedFetch
    {
      get { EnsureEcoified(); return m_IsDelayedFetch; }
    }

    public bool Persistent
    {
      get { EnsureEcoified(); return m_MemberPersistent; }
    }

    public bool IsDerived
    {
      get { EnsureEcoified(); return m_IsDerived; }
    }

    public DeleteAction DeleteAction
    {
      get { EnsureEcoified(); return m_DeleteAction; }
    }

    public AssociationEndDefaultRegionMode DefaultRegionMode
    {
      get { EnsureEcoified(); return m_DefaultRegionMode; }
    }

    public LinkFetchStrategy LinkFetchStrategy
    {
      get { EnsureEcoified(); return m_LinkFetchStrategy; }
    }

    public void SetAssociation(IAssociation association, IAssociationEnd otherEndRole)
    {
      Association = association;
      // If a class for the opposite end was already set, it must be the owner of the given other
      // end, or an exception naming both classes is thrown. The cast below throws if that owner is
      // not an IClass.
      if (m_ClassOfOppositeEnd != null && ClassOfOppositeEnd != otherEndRole.Owner)
        throw new Exception(InterfacesStringRes.sAssociationEndTypeMismatch(
          Name, m_ClassOfOppositeEnd.Name, otherEndRole.Owner.Name));
      m_ClassOfOppositeEnd = (IClass)otherEndRole.Owner;
      // The opposite end is linked unless the other end is non-navigable and the association is
      // derived. In that case OppositeEnd keeps whatever value it had.
      if (otherEndRole.IsNavigable || !association.IsDerived)
        OppositeEnd = otherEndRole;
    }

    public override void Ecoify(int IndexInAllStructuralFeatures)
    {
      base.Ecoify(IndexInAllStructuralFeatures);

      // Default delete rule from aggregation: none gives Allow, aggregation and composition give
      // Cascade (a delete follows the rule of composite ends, so deleting a whole deletes its
      // parts). A tag may replace it below.
      if (Aggregation == AggregationKind.None)
        m_DeleteAction = DeleteAction.Allow;
      else if (Aggregation == AggregationKind.Aggregate)
        m_DeleteAction = DeleteAction.Cascade;
      else if (Aggregation == AggregationKind.Composite)
        m_DeleteAction = DeleteAction.Cascade;
      else
        m_DeleteAction = DeleteAction.Allow;

      // A DeleteAction tag on this end wins, with the aggregation-based default passed as the
      // fallback.
      m_DeleteAction = EcoTaggedValues.DeleteAction.GetValue(
        TaggedValues, m_DeleteAction);          // overwrite 
      // Aggregate and composite ends default to the Cascade region mode, and every other end
      // defaults to Existence. A DefaultRegionMode tag can override the result.
      if (Aggregation == AggregationKind.Aggregate || 
          Aggregation == AggregationKind.Composite)
        m_DefaultRegionMode = AssociationEndDefaultRegionMode.Cascade;
      else if (Multiplicity.IsSingle)
        m_DefaultRegionMode = AssociationEndDefaultRegionMode.Existence;
      else
        m_DefaultRegionMode = AssociationEndDefaultRegionMode.Existence;
      m_DefaultRegionMode = EcoTaggedValues.DefaultRegionMode.GetValue(
        TaggedValues, m_DefaultRegionMode);
      m_LinkFetchStrategy = EcoTaggedValues.LinkFetchStrategy.GetValue(TaggedValues);
      m_IsDerived = Association.IsDerived;
      // Ends of a derived association are never persistent, even when the association itself is
      // effectively persistent.
      m_MemberPersistent =
        UmlRtSupport.IsEffectivePersistent(Association) && !m_IsDerived;

      // Three storage layouts follow: ends of a non-derived association with an association class,
      // single-valued ends, and many-valued ends.
      if (Association.AssociationClass != null && !Association.IsDerived)
      {
        // Set id IsStoredInObject to false to make the outer association
        // lookup the implicit links in blocks
        m_IsStoredInObject = false;
        m_IsDelayedFetch = true;
        // Both ends on the association class are looked up by name: one named like this end and
        // one named like the opposite end. OppositeEnd must therefore already be set by
        // SetAssociation.
        IAssociationEnd AssociationClassEndPointingAway = Association.AssociationClass.AllStructuralFeatures.
          GetItemByName(Name) as IAssociationEnd;
        IAssociationEnd AssociationClassEndPointingHere = Association.AssociationClass.AllStructuralFeatures.
          GetItemByName(OppositeEnd.Name) as IAssociationEnd;
        // The end pointing to the association class is taken by position, so it must be the
        // feature directly after this one in the owner's AllStructuralFeatures. The two ends are
        // then made each other's opposite.
        IAssociationEnd EndPointingToAssociationClass = ((IClass)Owner).AllStructuralFeatures[IndexInAllStructuralFeatures + 1] as IAssociationEnd;
        m_EndPointingToAssociationClass = EndPointingToAssociationClass;
        m_AssociationClassEndPointingHere = AssociationClassEndPointingHere;
        m_AssociationClassEndPointingAway = AssociationClassEndPointingAway;
        ((AssociationEndBase)AssociationClassEndPointingHere).OppositeEnd = EndPointingToAssociationClass;
        ((AssociationEndBase)EndPointingToAssociationClass).OppositeEnd = AssociationClassEndPointingHere;
      }
      else if (Multiplicity.IsSingle)
      {
        // The Embed tag alone keeps a single link in this object. One combination stores the link
        // on the other side instead: both single ends embed, this end is non-derived and not
        // aggregating, and the opposite end aggregates.
        if (EcoTaggedValues.Embed.GetValue(TaggedValues))
        {
          if (!m_IsDerived && Aggregation == AggregationKind.None
            && OppositeEnd.Multiplicity.IsSingle
            && EcoTaggedValues.Embed.GetValue(OppositeEnd.TaggedValues)
            && OppositeEnd.Aggregation != AggregationKind.None)
            // both ends embed
            m_IsStoredInObject = false;
          else
            m_IsStoredInObject = true;
        }
        else
          m_IsStoredInObject = false;
        // Example: an end stored in the object with no DelayedFetch tag gives false. Any end not
        // stored in the object is always delayed.
        m_IsDelayedFetch =
          EcoTaggedValues.DelayedFetch.GetValue(TaggedValues) || !m_IsStoredInObject;
      }
      else
      {
        // Many-valued ends are never stored in the object and are always fetched on demand.
        m_IsStoredInObject = false;
        m_IsDelayedFetch = true;
      }
    }

    public override void CollectCheckSumData(StringBuilder sb)
    {
      // Each getter read below calls EnsureEcoified, so building the checksum ecoifies the end if
      // needed.
      base.CollectCheckSumData(sb);
      sb.Append(" Class=" + Class_.Name);
      sb.Append(" Aggregation=" + Aggregation.ToString());
      sb.Append(" DefaultRegionMode=" + DefaultRegionMode.ToString());
      sb.Append(" IsDelayedFetch=" + IsDelayedFetch.ToString());
      sb.Append(" IsDerivd=" + IsDerived.ToString());
      sb.Append(" IsNavigable=" + IsNavigable.ToString());
      sb.Append(" IsStoredInObject=" + IsStoredInObject.ToString());
      sb.Append(" LinkFetchStrategy=" + LinkFetchStrategy.ToString());
      sb.Append(" Persistent=" + Persistent.ToString());
      sb.Append(" Ordering=" + Ordering.ToString());
      sb.Append(" DeleteAction=" + DeleteAction.ToString());
    }
  }
}
