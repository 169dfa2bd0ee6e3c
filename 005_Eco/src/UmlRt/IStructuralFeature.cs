using System;
using System.ComponentModel;
using System.Reflection;

namespace Eco.UmlRt
{
    /// <summary>
    /// A feature that holds a value in an object: an attribute, an association end or a tuple part.
    /// IndexInAllStructuralFeatures is the feature's place in its class's AllStructuralFeatures.
    /// </summary>
    public interface IStructuralFeature : IFeature, IModelElement
    {
        IClassifier Type_ { get; }

        IMultiplicity Multiplicity { get; }

        ChangeableKind Changeability { get; }

        [Obsolete("All properties moved to IStructuralFeature")]
        IEcoStructuralFeature EcoStructuralFeature { get; }

        int IndexInAllStructuralFeatures { get; }

        /// <summary>Index among the features that need a loopback; -1 when the feature has none.</summary>
        int LoopbackIndex { get; }

        bool IsStoredInObject { get; }

        bool Persistent { get; }

        bool IsDerived { get; }

        bool IsReverseDerived { get; }

        bool IsAutoDerived { get; }

        bool IsDelayedFetch { get; }

        bool CanHaveOldValue { get; }

        bool HasUserCode { get; }

        bool EncouragesOptimisticLockingOnDeletedOnly { get; }

        SaveAction SaveAction { get; }

        MethodInfo DeriveAndSubscribeMethod { get; }

        PropertyInfo PropertyInfo { get; }

        PropertyDescriptor PropertyDescriptor { get; }
    }

    /// <summary>
    /// One end of an association, seen from the class that owns it (Owner); Type_ is the class at the
    /// other side.
    /// </summary>
    public interface IAssociationEnd : IStructuralFeature, IFeature, IModelElement
    {
        IAssociation Association { get; }

        IAssociationEnd OppositeEnd { get; }

        IClass AssociationClass { get; }

        IClass Class_ { get; }

        bool IsNavigable { get; }

        OrderingKind Ordering { get; }

        AggregationKind Aggregation { get; }

        AssociationEndKind AssociationEndKind { get; }

        /// <summary>For an end to or from a link object, the normal end it belongs to; else the end itself.</summary>
        IAssociationEnd MainAssociationEnd { get; }

        IAssociationEnd AssociationClassEndPointingAway { get; }

        IAssociationEnd AssociationClassEndPointingHere { get; }

        IAssociationEnd EndPointingToAssociationClass { get; }

        DeleteAction DeleteAction { get; }

        AssociationEndDefaultRegionMode DefaultRegionMode { get; }

        LinkFetchStrategy LinkFetchStrategy { get; }

        [Obsolete("All properties moved to IAssociationEnd")]
        IEcoAssociationEnd EcoAssociationEnd { get; }
    }
}
