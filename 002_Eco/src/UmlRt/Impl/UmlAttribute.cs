/*
 * Represents a class attribute whose storage settings are computed from tagged values. The
 * constructor registers the attribute with its class. Ecoify later reads derivation, length,
 * precision, scale, default database value, nullability, fetch mode and persistence, and parses
 * the initial value. Getters of these values call EnsureEcoified first, and CollectCheckSumData
 * writes the results into a text summary.
 */
using System;
using Eco.Interfaces;
using Eco.Support;

namespace Eco.UmlRt.Impl
{
  public sealed class UmlAttribute
    : StructuralFeature, IEcoAttribute
  {
    IExpression
      m_Initialvalue = OclExpression.Empty;
    bool
      m_AllowNull,
      m_IsDelayedFetch,
      m_IsDerived,
      m_IsStateAttribute,
      m_MemberPersistent;
    string
      m_DefaultDbValue;
    object
      m_InitialValueAsObject;
    int
      m_Length,
      m_Precision,
      m_Scale;
    readonly IClassifier
      m_Type;

    public UmlAttribute(UmlClass umlClass, string name, IClassifier type)
      : base(umlClass, name)
    {
      m_Type = type;
      umlClass.AddFeature(this);
    }

    protected override string GetUmlClassName()
    {
      return "Attribute";
    }

    public IClassifier Type_
    {
      get { return m_Type; }
    }

    protected override Type DerivationType()
    {
      // Derivations are typed by the CLR type of the attribute's classifier.
      return Type_.ObjectType;
    }

    public IEcoStructuralFeature EcoStructuralFeature
    {
      get { return this; }
    }

    public IEcoAttribute EcoAttribute
    {
      get { return this; }
    }

    public IExpression InitialValue
    {
      get { return m_Initialvalue; }
      set { m_Initialvalue = value; }
    }

    public bool CanHaveOldValue
    {
      get { return Persistent; }
    }

    public bool EncouragesOptimisticLockingOnDeletedOnly
    {
      get { return false; }
    }

    public bool IsDelayedFetch
    {
      get { EnsureEcoified(); return m_IsDelayedFetch; }
    }

    public bool IsDerived
    {
      get { EnsureEcoified(); return m_IsDerived; }
    }

    public bool Persistent
    {
      get { EnsureEcoified(); return m_MemberPersistent; }
    }

    public bool IsStateAttribute
    {
      get { EnsureEcoified(); return m_IsStateAttribute; }
    }

    public bool IsStoredInObject
    {
      get { return true; }
    }

    public bool AllowNull
    {
      get { EnsureEcoified(); return m_AllowNull; }
    }

    public object InitialValueAsObject
    {
      get { EnsureEcoified(); return m_InitialValueAsObject; }
    }

    public  int Length
    {
      get { EnsureEcoified(); return m_Length; }
    }

    public int Scale
    {
      get { EnsureEcoified(); return m_Scale; }
    }

    public int Precision
    {
      get { EnsureEcoified(); return m_Precision; }
    }

    public string DefaultDbValue
    {
      get { EnsureEcoified(); return m_DefaultDbValue; }
    }

    public override FeatureType FeatureType
    {
      get { return FeatureType.Attribute; }
    }

    public override void Ecoify(int IndexInAllStructuralFeatures)
    {
      base.Ecoify(IndexInAllStructuralFeatures);

      m_IsDerived = UmlTaggedValues.Derived.GetValue(TaggedValues, false);
      // Length defaults to "255" when the tag is missing, and the conversion is given 255 as its
      // fallback too.
      m_Length = EcoSupport.StrToIntDef(
        EcoTaggedValues.Length.GetValue(TaggedValues, "255"), 255);
      m_Precision = EcoTaggedValues.Precision.GetValue(
        TaggedValues);
      m_Scale  = EcoTaggedValues.Scale.GetValue(
        TaggedValues);
      m_DefaultDbValue = EcoTaggedValues.DefaultDBValue.GetValue(
        TaggedValues, "");
      m_IsStateAttribute = EcoTaggedValues.IsStateAttribute.GetValue(TaggedValues, false);
      // Null is allowed when the AllowNULL tag is set, or when TypeSupport reports the attribute's
      // CLR type as nullable.
      m_AllowNull = EcoTaggedValues.AllowNULL.GetValue(TaggedValues) ||
        TypeSupport.IsNullable(this.Type_.ObjectType);
      m_IsDelayedFetch = EcoTaggedValues.DelayedFetch.GetValue(TaggedValues, false);
      // The attribute is persistent only if its persistence tag says so, it is not derived, and
      // its owning class is effectively persistent.
      m_MemberPersistent =
        UmlTaggedValues.Persistence.GetIsPersistent(TaggedValues)
        && !m_IsDerived 
        && UmlRtSupport.IsEffectivePersistent(this.Owner);
      
      try
      {
        // The initial value body is parsed by the attribute's simple type. Any failure, including
        // a type that is not an ISimpleType, is logged as an initialization error through the
        // owner's type system instead of propagating. In that case m_InitialValueAsObject is not
        // assigned here.
        m_InitialValueAsObject = ((ISimpleType)Type_).AsObjectFromString(InitialValue.Body);
      }
      catch (Exception E)
      {
        ((IErrorLogger)Owner.TypeSystem).InitializationError(true, InterfacesStringRes.sInvalidInitialValue(
          Owner.Name, Name, E.ToString()));
      }
    }

    public override void CollectCheckSumData(System.Text.StringBuilder sb)
    {
      // Reading AllowNull, DefaultDbValue and the other getters below ecoifies the attribute if
      // that has not happened yet.
      base.CollectCheckSumData (sb);
      sb.Append(" AllowNull=" + AllowNull.ToString());
      sb.Append(" DefaultDbValue=" + DefaultDbValue);
      sb.Append(" InitialValue=" + InitialValue.Body);
      sb.Append(" IsDelayedFetch=" + IsDelayedFetch.ToString());
      sb.Append(" IsDerived=" + IsDerived.ToString());
      sb.Append(" Length=" + Length.ToString());
      sb.Append(" Persistent=" + Persistent.ToString());
      sb.Append(" Type=" + Type_.Name);

    }
  }
}
