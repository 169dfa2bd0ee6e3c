/*
 * Builds the runtime model of a UML type system: associations, features and structural features,
 * on shared element base classes. Each level of the CollectCheckSumData chain appends its own data
 * after its base's, giving text that describes the model for version checks on stored data.
 * UmlAssociation adds itself to its type system when constructed and links its two ends to each
 * other once both are set. StructuralFeature values such as index, save action and reverse-derived
 * flag are read only after Ecoify has fixed them. Derivation methods are found lazily by
 * reflection on the owner's object type, and association end classes supply the type those methods
 * work with.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.Interfaces;
using Eco.Persistence;
using Eco.Services;
using Eco.Support;
using Eco.ObjectRepresentation;
using Eco.Services.Impl;
using Eco.UmlRt;

namespace Eco.UmlRt.Impl
{
    /// <summary>
    /// Identity is by reference: IsSame compares with ==, and GetIsSameHashCode pairs with it
    /// through GetHashCode.
    /// </summary>
    public abstract class UmlRtElementBase
    {
        private readonly string m_Name;

        protected UmlRtElementBase(string name)
        {
            m_Name = name;
        }

        public virtual string Name
        {
            get { return m_Name; }
        }

        public virtual string ModeledName
        {
            get { return Name; }
        }

        public bool IsSame(IModelElement value)
        {
            return this == value;
        }

        public int GetIsSameHashCode()
        {
            return GetHashCode();
        }

        /// <summary>
        /// Every element after the first starts on a new line, so the text holds one element per
        /// line.
        /// </summary>
        public virtual void CollectCheckSumData(StringBuilder sb)
        {
            if (sb.Length > 0)
                sb.AppendLine();
            sb.Append(Name);
        }
    }

    public abstract class UmlRtElement : UmlRtElementBase, IModelElement
    {
        /// <summary>
        /// Shares the ConstraintCollection.Empty instance until the first AddConstraint replaces it
        /// with this element's own collection, so the shared empty instance is never added to.
        /// </summary>
        private ConstraintCollection m_Constraints = ConstraintCollection.Empty;

        private readonly DefaultedTaggedValueImpl m_TaggedValueImpl;

        private IPackage m_Package;

        /// <summary>
        /// Starts as an empty string, which still shows up in checksum text as " Id:".
        /// </summary>
        private string m_Id = "";

        protected abstract string GetUmlClassName();

        public UmlRtElement(string name)
            : base(name)
        {
            // GetUmlClassName runs here, inside the base constructor and before any subclass
            // constructor body, so overrides must not rely on subclass fields. The shown overrides
            // return constants.
            m_TaggedValueImpl = new DefaultedTaggedValueImpl(DefaultTaggedValues.GetDefaultForUmlClassName(GetUmlClassName()));
        }

        /// <summary>
        /// The ModeledName tagged value, when present, takes precedence over Name.
        /// </summary>
        public override string ModeledName
        {
            get
            {
                ITaggedValue tv = TaggedValues.GetItemByTag(EcoTaggedValues.ModeledName.Tag);
                if (tv == null)
                    return Name;
                else
                    return tv.Value;
            }
        }

        public DefaultedTaggedValueImpl TaggedValueImpl
        {
            get { return m_TaggedValueImpl; }
        }

        public IConstraintCollection Constraints
        {
            get { return m_Constraints; }
        }

        public ITaggedValueCollection TaggedValues
        {
            get { return m_TaggedValueImpl; }
        }

        public IPackage Package
        {
            get { return m_Package; }
            set { m_Package = value; }
        }

        /// <summary>
        /// A second constraint with a name already present is not added; a non-browsable
        /// initialization error is logged instead, and the first one is kept.
        /// </summary>
        public void AddConstraint(IConstraint Constraint, IErrorLogger ErrorLogger)
        {
            if (m_Constraints == ConstraintCollection.Empty)
                m_Constraints = new ConstraintCollection();

            if (m_Constraints.GetItemByName(Constraint.Name) == null)
                m_Constraints.Add(Constraint);
            else
                ErrorLogger.InitializationError(false, "Element {0} contains multiple constraints named {1}", Name, Constraint.Name);
        }

        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Appends data about this element and all owned elements to the stringbuilder, to allow creation of
        /// version checking of stored data.
        /// </summary>
        /// <param name="sb"></param>
        public override void CollectCheckSumData(StringBuilder sb)
        {
            base.CollectCheckSumData(sb);
            // Example: an association named Foo with Id 7 appends "Foo:Association Id:7", then its
            // tagged value data.
            sb.Append(":" + GetUmlClassName());
            sb.Append(" Id:" + Id);
            m_TaggedValueImpl.CollectCheckSumData(sb);
        }
    }

    /// <summary>
    /// Hands initialization errors on to the type system, which must also implement IErrorLogger or
    /// the casts below throw InvalidCastException.
    /// </summary>
    public abstract class UmlRtElementWithSystem : UmlRtElement, IErrorLogger
    {
        private readonly IEcoTypeSystem m_typeSystem;

        protected UmlRtElementWithSystem(string name, IEcoTypeSystem typeSystem)
            : base(name)
        {
            m_typeSystem = typeSystem;
        }

        public IEcoTypeSystem TypeSystem
        {
            get { return m_typeSystem; }
        }

        public void InitializationError(bool Browsable, string Message, params object[] args)
        {
            ((IErrorLogger)TypeSystem).InitializationError(Browsable, Message, args);
        }

        public void InitializationError(bool Browsable, string Message)
        {
            ((IErrorLogger)TypeSystem).InitializationError(Browsable, Message);
        }
    }

    public sealed class UmlAssociation : UmlRtElementWithSystem, IEcoAssociation
    {
        private IClass m_AssociationClass;

        private readonly AssociationEndNormal[] m_Ends = new AssociationEndNormal[2];

        public UmlAssociation(string name, EcoTypeSystem typeSystem)
            : base(name, typeSystem)
        {
            // A name already registered logs a browsable error, and this association is then left
            // out of typeSystem.Associations, though the object still exists.
            if (typeSystem.Associations.GetItemByName(name) == null)
                typeSystem.Associations.Add(this);
            else
                InitializationError(true, InterfacesStringRes.sMultipleAssociationsSameName(Name));
        }

        public IClass AssociationClass
        {
            get { return m_AssociationClass; }
            set { m_AssociationClass = value; }
        }

        IAssociationEnd IAssociation.this[int index]
        {
            get { return m_Ends[index]; }
        }

        public AssociationEndNormal this[int index]
        {
            get { return m_Ends[index]; }
        }

        /// <summary>
        /// Always 2, matching the fixed two-slot m_Ends array.
        /// </summary>
        public int Count
        {
            get { return 2; }
        }

        public IEcoAssociation EcoAssociation
        {
            get { return this; }
        }

        public bool IsDerived
        {
            get { return UmlTaggedValues.Derived.GetValue(TaggedValues, false); }
        }

        protected override string GetUmlClassName()
        {
            return "Association";
        }

        /// <summary>
        /// Each slot can be set only once; a second attempt logs an error and keeps the first end.
        /// Once both slots are filled, each end is given this association and the other end.
        /// Example: SetEnd(1, b) then SetEnd(0, a) links a and b on the second call.
        /// </summary>
        public void SetEnd(int index, AssociationEndNormal associationEnd)
        {
            if (m_Ends[index] != null)
                InitializationError(false, InterfacesStringRes.sAssociationEndAlreadySet(Name, index));
            else
            {
                m_Ends[index] = associationEnd;
                if (m_Ends[0] != null && m_Ends[1] != null)
                {
                    m_Ends[0].SetAssociation(this, m_Ends[1]);
                    m_Ends[1].SetAssociation(this, m_Ends[0]);
                }
            }
        }

        /// <summary>
        /// Fills slot 0 if it is empty, otherwise slot 1. When both are already filled, SetEnd logs
        /// the already-set error for slot 1.
        /// </summary>
        public void SetFirstFreeEnd(AssociationEndNormal AssociationEnd)
        {
            if (m_Ends[0] == null)
                SetEnd(0, AssociationEnd);
            else
                SetEnd(1, AssociationEnd);
        }

        /// <summary>
        /// Reads both ends, so it needs both to be set first. It logs an error only when the
        /// association is not tagged transient, both end classes are persistent, the right end is
        /// not derived and both ends are stored in their objects.
        /// </summary>
        public void Validate()
        {
            IAssociationEnd lEnd = m_Ends[0];
            IAssociationEnd rEnd = m_Ends[1];

            // Persistence defaults to Persistent when the tag is missing, so an untagged
            // association is checked like a persistent one.
            bool isTransient = TaggedValues.ValueForTag(UmlTaggedValues.Persistence.Tag, UmlTaggedValues.PersistenceTV.Persistent) == UmlTaggedValues.PersistenceTV.Transient;
            // True as soon as either end's class is not persistent, which turns the check off.
            bool noPersistence = !lEnd.Class_.Persistent || !rEnd.Class_.Persistent;
            if (!isTransient && !noPersistence &&
                !rEnd.IsDerived && lEnd.IsStoredInObject && rEnd.IsStoredInObject)
            {
                InitializationError(false, InterfacesStringRes.sBothEndsEmbedded(Name, lEnd.Class_.Name, lEnd.Name, rEnd.Class_.Name, rEnd.Name));
            }
        }

    }

    public abstract class Feature : UmlRtElement, IEcoFeature
    {
        private readonly IClassifier m_Owner;

        private ScopeKind m_OwnerScope;

        private VisibilityKind m_Visibility;

        public Feature(IClassifier owner, string name)
            : base(name)
        {
            m_Owner = owner;
        }

        public ScopeKind OwnerScope
        {
            get { return m_OwnerScope; }
            set { m_OwnerScope = value; }
        }

        public VisibilityKind Visibility
        {
            get { return m_Visibility; }
            set { m_Visibility = value; }
        }

        public IClassifier Owner
        {
            get { return m_Owner; }
        }

        public IEcoFeature EcoFeature
        {
            get { return this; }
        }

        /// <summary>
        /// A missing or empty Presentation tagged value falls back to ModeledName, which itself
        /// falls back to Name.
        /// </summary>
        public virtual string Presentation
        {
            get
            {
                string s = EcoTaggedValues.Presentation.GetValue(TaggedValues, "");
                if (string.IsNullOrEmpty(s))
                    s = ModeledName;
                return s;
            }
        }

        /// <summary>
        /// Adds scope and visibility after the element data, for example " OwnerScope=...
        /// Visibility=...".
        /// </summary>
        public override void CollectCheckSumData(StringBuilder sb)
        {
            base.CollectCheckSumData(sb);
            sb.Append(" OwnerScope=" + OwnerScope.ToString());
            sb.Append(" Visibility=" + Visibility.ToString());
        }

        public abstract FeatureType FeatureType
        {
            get;
        }
    }

    public abstract class StructuralFeature : Feature, IStructuralFeatureCacheData
    {
        private ChangeableKind m_Changeability = ChangeableKind.Changeable;

        /// <summary>
        /// Stays -1 until a value is assigned.
        /// </summary>
        private int m_LoopbackIndex = -1;

        private IMultiplicity m_Multiplicity = MultiplicityImpl.Single;

        private MethodInfo m_DeriveAndSubscribeMethod;
        private bool m_AutoDerived = false;

        private bool m_HasUserCode = false;

        private int m_IndexInAllStructuralFeatures;

        /// <summary>
        /// Stays false until Ecoify runs. IndexInAllStructuralFeatures, SaveAction and
        /// IsReverseDerived check it and throw InvalidOperationException before then.
        /// </summary>
        private bool m_IsEcoified = false;

        private bool m_IsReverseDerived;

        private PropertyInfo m_PropertyInfo = null;

        private SaveAction m_SaveAction;

        private object m_MemberPolicy;
        public object MemberPolicy
        {
            get { return m_MemberPolicy; }
            set { m_MemberPolicy = value; }
        }

        protected StructuralFeature(UmlClass classImpl, string name)
            : base(classImpl, name)
        { }

        private void EcoifiedError()
        {
            throw new InvalidOperationException(InterfacesStringRes.sModelNotEcoified);
        }

        protected void EnsureEcoified()
        {
            if (!m_IsEcoified)
                EcoifiedError();
        }

        /// <summary>
        /// The save action and reverse-derived flag are read from tagged values once, here. Tag
        /// changes after this call do not reach the getters.
        /// </summary>
        public virtual void Ecoify(int idexInAllStructuralFeatures)
        {
            m_SaveAction = EcoTaggedValues.SaveAction.GetValue(TaggedValues);
            m_IsReverseDerived = EcoTaggedValues.DerivedSettable.GetValue(TaggedValues, false);
            m_IndexInAllStructuralFeatures = idexInAllStructuralFeatures;
            m_IsEcoified = true;
        }

        public virtual IMultiplicity Multiplicity
        {
            get { return m_Multiplicity; }
            set { m_Multiplicity = value; }
        }

        public ChangeableKind Changeability
        {
            get
            {
                return m_Changeability;
            }
            set { m_Changeability = value; }
        }

        public int IndexInAllStructuralFeatures
        {
            get
            {
                EnsureEcoified();
                return m_IndexInAllStructuralFeatures;
            }
        }

        public int LoopbackIndex
        {
            get { return m_LoopbackIndex; }
            set { m_LoopbackIndex = value; }
        }

        public SaveAction SaveAction
        {
            get
            {
                EnsureEcoified();
                return m_SaveAction;
            }
        }

        public bool IsReverseDerived
        {
            get
            {
                EnsureEcoified();
                return m_IsReverseDerived;
            }
        }

        public bool HasUserCode
        {
            get { return m_HasUserCode; }
            set { m_HasUserCode = value; }
        }

        /// <summary>
        /// Looks on the owner's object type for NameDerive(), NameDerive(ref T) and
        /// NameDeriveAndSubscribe(ISubscriber, ISubscriber), where T comes from DerivationType. A
        /// Derive form marks the feature auto-derived, and the ref form wins over the parameterless
        /// one. Having both a Derive form and DeriveAndSubscribe throws. Example: a feature Total
        /// looks for TotalDerive and TotalDeriveAndSubscribe. When nothing is found, the field
        /// stays null and the search repeats on the next access. With no ObjectType, IsAutoDerived
        /// reads false.
        /// </summary>
        private void EnsureDerivationMethod()
        {
            if (m_DeriveAndSubscribeMethod == null && Owner.ObjectType != null)
            {
                MethodInfo deriveMethod = EcoSupport.GetMethod(Owner.ObjectType, Name + "Derive", new Type[0]);
                MethodInfo deriveRefParameterMethod = EcoSupport.GetMethod(Owner.ObjectType, Name + "Derive", new Type[] { DerivationType().MakeByRefType() });
                MethodInfo deriveAndSubscribeMethod = EcoSupport.GetMethod(Owner.ObjectType, Name + "DeriveAndSubscribe", new Type[] { typeof(Subscription.ISubscriber), typeof(Subscription.ISubscriber) });

                if (deriveMethod != null || deriveRefParameterMethod != null)
                {
                    if (deriveAndSubscribeMethod != null)
                        throw new InvalidOperationException(string.Format("Both {0}Derive and {0}DeriveAndSubscribe found", Name));
                    if (deriveRefParameterMethod != null)
                        m_DeriveAndSubscribeMethod = deriveRefParameterMethod;
                    else
                        m_DeriveAndSubscribeMethod = deriveMethod;
                    m_AutoDerived = true;
                }
                else
                {
                    m_DeriveAndSubscribeMethod = deriveAndSubscribeMethod;
                    m_AutoDerived = false;
                }
            }
        }

        public MethodInfo DeriveAndSubscribeMethod
        {
            get
            {
                EnsureDerivationMethod();
                return m_DeriveAndSubscribeMethod;
            }
        }

        public bool IsAutoDerived
        {
            get
            {
                EnsureDerivationMethod();
                return m_AutoDerived;
            }
        }

        protected abstract Type DerivationType();

        public PropertyInfo PropertyInfo
        {
            get
            {
                return m_PropertyInfo;
            }
            set
            {
                m_PropertyInfo = value;
            }
        }

        /// <summary>
        /// Reads SaveAction and IsReverseDerived, so building the checksum throws for a feature
        /// that has not been through Ecoify.
        /// </summary>
        public override void CollectCheckSumData(StringBuilder sb)
        {
            base.CollectCheckSumData(sb);
            sb.Append(" Changeability=" + Changeability.ToString());
            sb.Append(" IsReverseDerived=" + IsReverseDerived.ToString());
            sb.Append(" MultiplicityUpper=" + Multiplicity.Upper.ToString());
            sb.Append(" MultiplicityLower=" + Multiplicity.Lower.ToString());
            sb.Append(" SaveAction=" + this.SaveAction.ToString());
        }

        private System.ComponentModel.PropertyDescriptor m_PropertyDescriptor = null;

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            get { return m_PropertyDescriptor; }
        }
    }

    public abstract class AssociationEndBase : StructuralFeature
    {
        private IAssociation m_Association;

        private IAssociationEnd m_OppositeEnd;

        protected AssociationEndBase(UmlClass umlClass, string name)
            : base(umlClass, name)
        {
        }

        /// <summary>
        /// Reads through Association, so the association must be set first.
        /// </summary>
        public IClass AssociationClass
        {
            get { return m_Association.AssociationClass; }
        }

        public IClass Class_
        {
            get
            {
                return Type_ as IClass;
            }
        }

        public abstract IClassifier Type_
        {
            get;
        }

        public IEcoAssociationEnd EcoAssociationEnd
        {
            get { return (IEcoAssociationEnd)this; }
        }

        public IEcoStructuralFeature EcoStructuralFeature
        {
            get { return (IEcoStructuralFeature)this; }
        }

        /// <summary>
        /// A single-valued end derives its target's object type; any other multiplicity derives
        /// List&lt;T&gt; of it. Example: a many-valued end to a class whose ObjectType is Order
        /// makes the ref form TotalDerive(ref List&lt;Order&gt;).
        /// </summary>
        protected override Type DerivationType()
        {
            Type objectType = Type_.ObjectType;
            if (Multiplicity.IsSingle)
                return objectType;
            else
                return typeof(List<>).MakeGenericType(objectType);
        }

        protected override string GetUmlClassName()
        {
            return "AssociationEnd";
        }

        public IAssociation Association
        {
            get { return m_Association; }
            set { m_Association = value; }
        }

        public IAssociationEnd OppositeEnd
        {
            get { return m_OppositeEnd; }
            set { m_OppositeEnd = value; }
        }

        public override FeatureType FeatureType
        {
            get
            {
                return FeatureType.AssociationEnd;
            }
        }
    }

    /// <summary>
    /// Checked only in debug builds: the owner must be exactly UmlClass, not a subclass. Every
    /// association-class end reads null, and the related flags read false.
    /// </summary>
    public abstract class AssociationEndSpecialBase : AssociationEndBase
    {
        protected AssociationEndSpecialBase(UmlClass umlClass, string name)
            : base(umlClass, name)
        {
            System.Diagnostics.Debug.Assert(umlClass.GetType() == typeof(UmlClass));
        }

        public IAssociationEnd AssociationClassEndPointingAway
        {
            get { return null; }
        }

        public IAssociationEnd AssociationClassEndPointingHere
        {
            get { return null; }
        }

        public bool CanHaveOldValue
        {
            get { return false; }
        }

        public bool EncouragesOptimisticLockingOnDeletedOnly
        {
            get { return false; }
        }

        public IAssociationEnd EndPointingToAssociationClass
        {
            get { return null; }
        }

        public bool IsDerived
        {
            get { return false; }
        }

        /// <summary>
        /// The type is the class owning the opposite end, so OppositeEnd must be set before this is
        /// read.
        /// </summary>
        public override IClassifier Type_
        {
            get { return OppositeEnd.Owner; }
        }
    }
}
