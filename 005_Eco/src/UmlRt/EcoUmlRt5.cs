/*
 * Declares model-metadata contracts: enums for kinds and modes, and interfaces for packages,
 * classes, features, associations, state machines and their typed collections. The interfaces form
 * an inheritance graph rooted at IModelElement, which gives every element a name, constraints,
 * tagged values and an owning package. Most collection interfaces extend the non-generic
 * ICollection and add a typed int indexer, with a name lookup where one is declared. Navigation
 * runs from IPackage to classes, associations and subpackages, from IClassifier to its features,
 * from IClass to its state machine, and from IRegion to states and transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.ComponentModel;

namespace Eco.UmlRt
{
    /// <summary>
    /// Without explicit values the members number from 0 in declaration order (None 0, Aggregate 1,
    /// Composite 2); ComVisible with a fixed Guid gives COM clients a stable identity, so
    /// reordering members would change the numbers those clients see.
    /// </summary>
    [GuidAttribute("ECE62455-57F7-434F-8B05-8E2AA46C8F73")]
    [ComVisible(true)]
    public enum AggregationKind
    {
        None,
        Aggregate,
        Composite,
    }

    /// <summary>
    /// Not marked ComVisible, unlike most enums here; because Default is 0, an unassigned field of
    /// this type reads as Default.
    /// </summary>
    public enum AssociationEndDefaultRegionMode
    {
        Default,
        None,
        Cascade,
        IndependentCascade,
        Existence,
    }

    /// <summary>
    /// Normal is 0, so a zero-initialised value of this type reads as Normal.
    /// </summary>
    [GuidAttribute("D47FEB77-7DD7-4D4A-BA83-95BBCE6D7498")]
    [ComVisible(true)]
    public enum AssociationEndKind
    {
        Normal,
        ToLinkObject,
        InnerLink,
    }

    /// <summary>
    /// Frozen is 0, so default(ChangeableKind) is Frozen rather than Changeable.
    /// </summary>
    [GuidAttribute("CC170120-0F83-404E-99D0-5FAE75C71CC8")]
    [ComVisible(true)]
    public enum ChangeableKind
    {
        Frozen,
        Changeable
    }

    /// <summary>
    /// A mutable value type with two public fields; assigning it copies both references, and
    /// default(ClassifierNamePair) has both Classifier and Name null.
    /// </summary>
    public struct ClassifierNamePair
    {
        public IClassifier Classifier;
        public string Name;
    }

    /// <summary>
    /// Classifier types
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("16EC33D6-D18E-4E9B-9B00-679A7451FDA9")]
    public enum ClassifierType
    {
        /// <summary> Class/Structure element. </summary>
        Class,
        /// <summary> Collection element (e.g. bag, sequence, set). </summary>
        Collection,
        /// <summary> Primitive element (e.g. double, string). </summary>
        Primitive,
        /// <summary> Enumeration element. </summary>
        Enumeration,
        /// <summary> Tuple element. </summary>
        Tuple
    }

    /// <summary>
    /// Numbered Collection 0, Bag 1, Set 2, Sequence 3, OrderedSet 4; this is the type returned by
    /// ICollectionType.Kind.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("BBC0C0E9-D248-4A08-9D3E-65363C741045")]
    public enum CollectionTypeKind
    {
        Collection,
        Bag,
        Set,
        Sequence,
        OrderedSet,
    }

    /// <summary>
    /// Cascade is 0, so an unset DeleteAction reads as Cascade.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("675F211F-2ECC-498A-83D6-83F8EF6C0DD4")]
    public enum DeleteAction
    {
        Cascade,
        Allow,
        Prohibit
    }

    /// <summary>
    /// Returned by IFeature.FeatureType; values run 0 to 3, with Attribute as the default.
    /// </summary>
    [GuidAttribute("50F08967-5CD6-4B2E-B040-D041225E4477")]
    [ComVisible(true)]
    public enum FeatureType
    {
        Attribute,
        AssociationEnd,
        Method,
        TuplePart
    }

    /// <summary>
    /// Same two string members as IExpression but a separate, non-COM type; IMethod.Implementation
    /// returns it.
    /// </summary>
    public interface IActivity
    {
        string Language { get; }
        string Body { get; }
    }

    /// <summary>
    /// Ends are reached only through the int indexer and Count, since no enumerator is declared
    /// here, so callers loop from 0 to Count - 1.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("0F7702F5-F938-4939-965B-370F710F7E41")]
    public interface IAssociation
        : IModelElement
    {
        IAssociationEnd this[int index] { get; }

        int Count { get; }

        IClass AssociationClass { get; }

        /// <summary>
        /// Obsolete without the error flag, so each use still compiles with a warning; the other
        /// Obsolete properties below follow the same pattern.
        /// </summary>
        [Obsolete("All properties moved to IAssociation")]
        IEcoAssociation EcoAssociation { get; }

        bool IsDerived { get; }

        string Id { get; }
    }

    /// <summary>
    /// Count, CopyTo and enumeration come from ICollection; this interface adds the typed indexer
    /// and the lookup by name.
    /// </summary>
    public interface IAssociationCollection : System.Collections.ICollection
    {
        IAssociation GetItemByName(string name);

        IAssociation this[int index] { get; }
    }

    [ComVisible(true)]
    [GuidAttribute("054700C7-C58E-46E3-9C4F-4962E984C1CE")]
    public interface IAttribute
       : IStructuralFeature, IFeature, global::Eco.UmlRt.IModelElement
    {
        IExpression InitialValue { get; }

        [Obsolete("All properties moved to IAttribute")]
        IEcoAttribute EcoAttribute { get; }

        bool AllowNull { get; }

        string DefaultDbValue { get; }

        int Length { get; }

        int Precision { get; }

        int Scale { get; }

        /// <summary>
        /// InitialValue gives the initial value as an IExpression (language plus body text), while
        /// this returns it untyped, so callers must cast the result.
        /// </summary>
        object InitialValueAsObject { get; }

        bool IsStateAttribute { get; }

    }

    /// <summary>
    /// Both base collections declare their own GetItemByName and indexer with other return types;
    /// these declarations hide them, so calls through an IAttributeCollection reference get
    /// IAttribute results, and an implementer must supply all three versions, at most one of them
    /// implicitly.
    /// </summary>
    public interface IAttributeCollection : IStructuralFeatureCollection, IFeatureCollection, System.Collections.ICollection
    {
        IAttribute GetItemByName(string name);

        IAttribute this[int index] { get; }
    }

    /// <summary>
    /// Joins the classifier contract with IFeaturedType, so one reference gives both Features and
    /// AllStructuralFeatures.
    /// </summary>
    [GuidAttribute("9B9109AB-BF74-4A76-AA58-D131D7FD00CD")]
    [ComVisible(true)]
    public interface IClass
        : IClassifier, IModelElement, IFeaturedType
    {
        [Obsolete("All properties moved to IClass")]
        IEcoClass EcoClass { get; }

        bool IsAssociationClass { get; }

        IAssociation Association { get; }

        IStateMachine StateMachine { get; }

        string DefaultStringRepresentation { get; }

        bool Versioned { get; }

        IMethodCollection AllMethods { get; }

        int FirstOwnStructuralFeatureIndex { get; }

        int GetStructuralFeatureIndexByLoopbackIndex(int loopbackIndex);

        /// <summary>
        /// A single IClass, whereas the inherited SuperTypes is a collection of classifiers.
        /// </summary>
        IClass SuperClass { get; }

        bool Persistent { get; }

        bool IsLinkClass { get; }

        bool IsImplicit { get; }

        int InternalIndex { get; }

        bool GenerateDefaultRegion { get; }

        /// <summary>
        /// The property shares its name with the enum type, which C# allows; member access on it
        /// resolves against the property's value.
        /// </summary>
        OptimisticLockingMode OptimisticLockingMode { get; }

        string GetDerivationOcl(IStructuralFeature feature);
        string Id { get; }
        string Presentation { get; }
    }

    public interface IClassCollection : System.Collections.ICollection
    {
        IClass GetItemByName(string name);

        IClass this[int index] { get; }
    }

    /// <summary>
    /// IsA, ConformsTo and LeastCommonType each compare this classifier with another, and
    /// ClassifierType tells which kind of classifier it is.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("09C06CCF-BB13-4FD0-AB1E-B8D417538109")]
    public interface IClassifier
        : global::Eco.UmlRt.IModelElement
    {
        /// <summary>
        /// Links the model classifier to a CLR Type.
        /// </summary>
        Type ObjectType { get; }

        IClassifierCollection SubTypes { get; }

        IClassifierCollection SuperTypes { get; }

        IFeatureCollection Features { get; }

        ClassifierType ClassifierType { get; }

        [Obsolete("All properties moved to IClassifier")]
        IEcoClassifier EcoClassifier { get; }

        ICollectionType CollectionType { get; }

        bool IsA(IClassifier classifier);

        IClassifier LeastCommonType(global::Eco.UmlRt.IClassifier classifier);
        bool ConformsTo(global::Eco.UmlRt.IClassifier classifier);

        Object ConvertAsObject(Object value, IClassifier toType);

        IEcoTypeSystem TypeSystem { get; }
        bool IsAbstract { get; }
    }

    /// <summary>
    /// Describes a collection classifier by its element classifier, its CollectionTypeKind and a
    /// CollectionKinds object.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("E3F71A8B-9702-4789-8F01-9B4B6976BE62")]
    public interface ICollectionType
        : IDataType, IClassifier, global::Eco.UmlRt.IModelElement
    {
        IClassifier ElementType { get; }

        CollectionTypeKind Kind { get; }

        ICollectionKinds CollectionKinds { get; }
    }

    public interface IClassifierCollection : System.Collections.ICollection
    {
        IClassifier GetItemByName(string name);

        IClassifier this[int index] { get; }
    }

    /// <summary>
    /// Body is an IExpression, so a constraint's text carries its language alongside it.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("41EC6B81-14FA-4826-85F8-4EC2AEA925EF")]
    public interface IConstraint
        : IModelElement
    {
        IExpression Body { get; }

        [Obsolete("All properties moved to IEcoConstraint")]
        IEcoConstraint EcoConstraint { get; }

        bool IsAutoGenerated { get; }

        string Description { get; }
    }

    public interface IConstraintCollection : System.Collections.ICollection
    {
        IConstraint GetItemByName(string name);

        IConstraint this[int index] { get; }
    }

    /// <summary>
    /// Gives each literal both an int value and an untyped object value, so callers choose between
    /// numeric and boxed access.
    /// </summary>
    [GuidAttribute("3C1CFAC7-A419-4A41-BA08-3134EF72951F")]
    [ComVisible(true)]
    public interface IEnumerationLiteral : IModelElement
    {
        [Obsolete("All properties moved to IEnumerationLiteral")]
        IEcoEnumerationLiteral EcoEnumerationLiteral { get; }

        int IntegerValue { get; }

        object EnumValue { get; }
    }

    /// <summary>
    /// The only collection here that also extends IEnumerable of its element type, so foreach
    /// yields typed literals; an implementer must provide both the generic and the non-generic
    /// GetEnumerator, and no lookup by name is declared.
    /// </summary>
    public interface IEnumerationLiteralCollection : System.Collections.ICollection, IEnumerable<IEnumerationLiteral>
    {
        IEnumerationLiteral this[int index] { get; }
    }

    /// <summary>
    /// Literals returns the collection above, so literals can be enumerated with foreach without
    /// casting.
    /// </summary>
    [GuidAttribute("99D7FAC9-20CC-49BA-8F81-AF99108D4789")]
    [ComVisible(true)]
    public interface IEnumerationType
        : ISimpleType, IDataType, IClassifier, IModelElement
    {
        IEnumerationLiteralCollection Literals { get; }
    }

    [ComVisible(true)]
    [GuidAttribute("4EA8A2D1-4FA1-47D0-84A3-B2A7C06A264D")]
    public interface IExpression
    {
        string Language { get; }

        string Body { get; }
    }

    /// <summary>
    /// OwnerScope uses ScopeKind, Visibility uses VisibilityKind, and Owner points back to the
    /// classifier that holds the feature.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("7A1A8018-EF24-489D-A1BA-8ABA0D719936")]
    public interface IFeature
       : IModelElement
    {
        ScopeKind OwnerScope { get; }

        VisibilityKind Visibility { get; }

        IClassifier Owner { get; }

        FeatureType FeatureType { get; }

        [Obsolete("All properties moved to IFeature")]
        IEcoFeature EcoFeature { get; }

        string Id { get; }
        string Presentation { get; }
    }

    public interface IFeatureCollection : System.Collections.ICollection
    {
        IFeature GetItemByName(string name);

        IFeature this[int index] { get; }
    }

    /// <summary>
    /// Not derived from IModelElement; it declares only AllStructuralFeatures.
    /// </summary>
    public interface IFeaturedType
    {
        IStructuralFeatureCollection AllStructuralFeatures { get; }
    }

    /// <summary>
    /// Pairs model data with a reflection MethodInfo; Implementation and Precondition are both
    /// text-with-language objects, and Overloads returns other IMethod entries as a collection.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("0586A8DE-76D6-4455-8FD7-91209ABCD6AC")]
    public interface IMethod
       : IFeature, IModelElement
    {
        IParameterCollection Parameters { get; }

        IClassifier ReturnType { get; }

        bool IsQuery { get; }

        [Obsolete("All properties moved to IMethod")]
        IEcoMethod EcoMethod { get; }

        System.Reflection.MethodInfo MethodInfo { get; }

        bool IsTrigger { get; }

        bool IsEcoCallable { get; }

        bool IsImplementedAsActivity { get; }

        IActivity Implementation { get; }

        IExpression Precondition { get; }

        ITriggerCollection Triggers { get; }

        IMethodCollection Overloads { get; }
    }

    /// <summary>
    /// Hides IFeatureCollection's GetItemByName and indexer with IMethod-returning versions, so
    /// implementers must supply both sets.
    /// </summary>
    public interface IMethodCollection : IFeatureCollection, System.Collections.ICollection
    {
        IMethod GetItemByName(string name);

        IMethod this[int index] { get; }
    }

    /// <summary>
    /// Connects a trigger name, inherited from ITrigger, to the IMethod it refers to.
    /// </summary>
    public interface IMethodTrigger : ITrigger
    {
        IMethod Method { get; }
    }

    /// <summary>
    /// IsSame and GetIsSameHashCode act as an equality pair: a comparer built on them only works in
    /// hash tables if elements for which IsSame is true return equal hash codes.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("7CBF3AE8-1CD3-40BC-865A-963196FF10E4")]
    public interface IModelElement
    {
        bool IsSame(global::Eco.UmlRt.IModelElement value);
        int GetIsSameHashCode();

        string Name { get; }

        string ModeledName { get; }

        IConstraintCollection Constraints { get; }

        ITaggedValueCollection TaggedValues { get; }

        IPackage Package { get; }
    }

    /// <summary>
    /// Adds Contains to the indexer and name lookup, which is not declared on the other
    /// collections.
    /// </summary>
    public interface IModelElementCollection : System.Collections.ICollection
    {
        IModelElement GetItemByName(string name);

        IModelElement this[int index] { get; }

        bool Contains(IModelElement value);
    }

    /// <summary>
    /// Unboundedness has its own flag, so callers test IsUnbounded rather than reading a particular
    /// Upper value.
    /// </summary>
    [GuidAttribute("79B7B064-CDD4-4F90-BA0F-A3764341F94C")]
    [ComVisible(true)]
    public interface IMultiplicity
    {

        int Lower { get; }

        int Upper { get; }

        bool IsUnbounded { get; }

        bool IsSingle { get; }
    }

    /// <summary>
    /// Packages returns further IPackage items, so packages nest into a tree; OwnedElements gives
    /// the untyped view, while Classes and Associations give typed ones.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("1AB1174C-9C83-4CD1-87FF-E6A7EEE66F94")]
    public interface IPackage
       : IModelElement
    {
        IModelElementCollection OwnedElements { get; }

        [Obsolete("All properties moved to IPackage")]
        IEcoPackage EcoPackage { get; }

        IClassCollection Classes { get; }

        IAssociationCollection Associations { get; }

        IPackageCollection Packages { get; }

        string Id { get; }
    }

    public interface IPackageCollection : System.Collections.ICollection
    {
        IPackage GetItemByName(string name);

        IPackage this[int index] { get; }
    }

    /// <summary>
    /// Kind uses ParameterDirectionKind (In 0, Out 1, InOut 2), and Type is the parameter's
    /// classifier.
    /// </summary>
    [GuidAttribute("2040F440-8A63-4894-9426-DE54747B5467")]
    [ComVisible(true)]
    public interface IParameter : IModelElement
    {
        ParameterDirectionKind Kind { get; }

        IClassifier Type { get; }
    }

    public interface IParameterCollection : System.Collections.ICollection
    {
        IParameter GetItemByName(string name);

        IParameter this[int index] { get; }
    }

    /// <summary>
    /// AssignConvertAsObject has the same signature as the inherited ConvertAsObject, so callers
    /// pick between the two conversions by name.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("C5D4F18E-C91D-41CE-A355-8798F4F9B054")]
    public interface IPrimitiveType
        : ISimpleType, IDataType, IClassifier, IModelElement
    {
        [Obsolete("All properties moved to IPrimitiveType")]
        IEcoPrimitiveType EcoPrimitiveType { get; }

        Object AssignConvertAsObject(Object value, IClassifier toType);
    }

    /// <summary>
    /// PseudostateKind has only Initial, so Kind can hold no other named value;
    /// IRegion.InitialState returns this type.
    /// </summary>
    public interface IPseudostate : IVertex, IModelElement
    {
        PseudostateKind Kind { get; }
    }

    /// <summary>
    /// States is a name-searchable collection, while AllStates offers only the indexer and
    /// Contains; Container and StateMachine lead outward from the region.
    /// </summary>
    public interface IRegion : IModelElement
    {
        ITransitionCollection Transitions { get; }

        IVertexCollection Vertexes { get; }

        IRegionContainer Container { get; }


        [Obsolete("All properties moved to IRegion")]
        IEcoRegion EcoRegion { get; }

        string FullStatemachineName { get; }

        IAttribute StateAttribute { get; }

        IStateNamedCollection States { get; }

        IPseudostate InitialState { get; }

        IStateCollection AllStates { get; }

        bool IsTopLevel { get; }

        IStateMachine StateMachine { get; }
    }

    public interface IRegionCollection : System.Collections.ICollection
    {
        IRegion GetItemByName(string name);

        IRegion this[int index] { get; }
    }

    /// <summary>
    /// Contains takes an IState, letting callers test membership across this container's regions.
    /// </summary>
    public interface IRegionContainer
    {
        IRegionCollection Regions { get; }

        string FullStatemachineName { get; }

        Boolean Contains(global::Eco.UmlRt.IState state);

        [Obsolete("All properties moved to IRegionContainer")]
        IEcoRegionContainer EcoRegionContainer { get; }
    }

    /// <summary>
    /// Both parsing methods map a string to an untyped object and differ only by name;
    /// DefaultContent is also untyped.
    /// </summary>
    [GuidAttribute("B68B9163-811D-423C-9452-CEEEEEA89489")]
    [ComVisible(true)]
    public interface ISimpleType :
        IDataType, IClassifier, IModelElement
    {
        [Obsolete("All properties moved to ISimpleType")]
        IEcoSimpleType EcoSimpleType { get; }

        Object DefaultContent { get; }

        Object AsObjectFromString(String value);

        Object AsObjectFromStringNotNull(String value);
    }
    public interface ISimpleTypeCollection : System.Collections.ICollection
    {
        ISimpleType GetItemByName(String name);

        ISimpleType this[Int32 index] {get;}
    }

    /// <summary>
    /// Offers index access and Contains only; IStateNamedCollection extends it with a lookup by
    /// name.
    /// </summary>
    public interface IStateCollection : System.Collections.ICollection
    {
        IState this[int index] { get; }
        bool Contains(IState value);
    }

    public interface IStateName
    {
        String Name { get; }
    }

    public interface IStateNamedCollection : IStateCollection
    {
        IState GetItemByName(String name);

    }

    /// <summary>
    /// Pairs a state attribute with an untyped value.
    /// </summary>
    public interface IStateRepresentationPart
    {
        IAttribute Attribute { get; }

        Object Value { get; }
    }

    public interface IStateRepresentationPartCollection : System.Collections.ICollection
    {
        IStateRepresentationPart this[int index] { get; }
    }

    public interface IStereotypeCollection : System.Collections.ICollection
    {
        IStereotype GetItemByName(string name);

        IStereotype this[int index] { get; }
    }

    /// <summary>
    /// Hides IFeatureCollection's lookup and indexer with IStructuralFeature-returning versions;
    /// IAttributeCollection in turn hides these.
    /// </summary>
    public interface IStructuralFeatureCollection : IFeatureCollection, System.Collections.ICollection
    {
        IStructuralFeature GetItemByName(string name);

        IStructuralFeature this[int index] { get; }
    }

    /// <summary>
    /// Both parts are plain strings; elements expose them through IModelElement.TaggedValues.
    /// </summary>
    [GuidAttribute("1778E5F3-10C6-48D0-8893-73958EA32351")]
    [ComVisible(true)]
    public interface ITaggedValue
    {
        string Tag { get; }

        string Value { get; }
    }

    public interface ITransitionCollection : System.Collections.ICollection
    {
        ITransition this[int index] { get; }
    }

    /// <summary>
    /// Holds only a name; IMethodTrigger adds the method link.
    /// </summary>
    public interface ITrigger
    {
        String Name { get; }
    }

    public interface ITriggerCollection : System.Collections.ICollection
    {
        ITrigger this[int index] { get; }

        bool Contains(ITrigger value);
    }

    /// <summary>
    /// A single untyped conversion step, with no source or target types declared.
    /// </summary>
    public interface ITypeConverter
    {
        Object Convert(Object value);
    }

    public interface IVertexCollection : System.Collections.ICollection
    {
        IVertex GetItemByName(String name);

        IVertex this[Int32 index] { get; }
    }

    /// <summary>
    /// Default is 0, so an unset strategy reads as Default.
    /// </summary>
    [GuidAttribute("92F5DE0B-6CAD-4AE0-A61D-A5960D8E0DBE")]
    [ComVisible(true)]
    public enum LinkFetchStrategy
    {
        Default,
        IdsOnly,
        FetchObjects,
    }

    /// <summary>
    /// Off is 0, so an IClass whose OptimisticLockingMode is never set reads as Off.
    /// </summary>
    [GuidAttribute("BB92D723-88FD-4A8D-968B-0DBBFA56B667")]
    [ComVisible(true)]
    public enum OptimisticLockingMode
    {
        Off,
        ModifiedMembers,
        AllMembers,
        TimeStamp
    }

    [ComVisible(true)]
    [GuidAttribute("D6BD972F-832D-4CB9-92A8-6BCF8E14F898")]
    public enum OrderingKind
    {
        Ordered,
        Unordered
    }

    [GuidAttribute("3F9A1381-9D56-4442-B966-F8B730F15855")]
    [ComVisible(true)]
    public enum ParameterDirectionKind
    {
        In,
        Out,
        InOut
    }

    /// <summary>
    /// With Initial as the only member at 0, default(PseudostateKind) is Initial.
    /// </summary>
    public enum PseudostateKind
    {
        Initial
    }

    /// <summary>
    /// None is 0 and is the default value.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("680C5806-203C-49C6-BAED-5AECE52048A0")]
    public enum SaveAction
    {
        None,
        Freeze,
        DbAssign,
    }

    /// <summary>
    /// Returned by IFeature.OwnerScope, with Instance as 0.
    /// </summary>
    [GuidAttribute("52E2C1F2-45F2-4057-A50E-05C6EA85FF38")]
    [ComVisible(true)]
    public enum ScopeKind
    {
        Instance,
        Classifier
    }

    /// <summary>
    /// The explicit numbers stay fixed even if members are reordered; since enums are not
    /// range-checked, casting 4 to TableMapping compiles and yields an unnamed value.
    /// </summary>
    [GuidAttribute("05083741-C2DE-4558-8ADB-94091B0FAE0D")]
    [ComVisible(true)]
    public enum TableMapping
    {
        Own = 0,
        Parent = 1,
        Children = 2,
        Imported = 3
    }

    /// <summary>
    /// Returned by IFeature.Visibility; numbered Private_ 0, Protected_ 1, Public_ 2, Package 3.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("54183B64-0584-4DFA-BBCA-DAF36AC29FFE")]
    public enum VisibilityKind
    {
        Private_,
        Protected_,
        Public_,
        Package
    }
}
