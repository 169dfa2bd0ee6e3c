using System;
using System.Collections.Generic;

namespace Eco.UmlRt
{
    /// <summary>
    /// The model as the runtime sees it: every class, data type, association and package, looked up
    /// by name, by .NET type or by id.
    /// </summary>
    public interface IEcoTypeSystem : IModelElement
    {
        IClassCollection AllClasses { get; }

        IClassifierCollection AllDatatypes { get; }

        IAssociationCollection AllAssociations { get; }

        IPackageCollection AllPackages { get; }

        IPackageCollection Packages { get; }

        IEcoPredefinedTypes PredefinedTypes { get; }

        IClassifier GetClassifierByName(string name);

        IClassifier GetClassifierByType(Type t);

        IClass GetClassByType(Type t);

        IClass GetClassById(string id);

        ITupleType GetTupleType(string name, IList<ClassifierNamePair> parts);

        ITupleType GetTupleType(IList<ClassifierNamePair> parts);

        /// <summary>False when the model has errors; NonRunnableReason and Errors tell which.</summary>
        bool IsRunnable { get; }

        bool IsBrowsable { get; }

        string NonRunnableReason { get; }

        string[] Errors { get; }

        bool GenerateDefaultRegions { get; }

        string RegionDefinitions { get; }

        /// <summary>Changes whenever the model changes; stored with persisted data to detect a model change.</summary>
        int CheckSum { get; }
    }

    /// <summary>
    /// The types every model has, independent of the classes declared in it.
    /// </summary>
    public interface IEcoPredefinedTypes
    {
        ICollectionType GenericCollectionType { get; }
        IClass RootClassType { get; }
        IClass NullType { get; }
        IEnumerationType OclSortDirection { get; }
        IDataType Boolean { get; }
        IDataType Byte { get; }
        IDataType Char { get; }
        IDataType DateTime { get; }
        IDataType Decimal { get; }
        IDataType Double { get; }
        IDataType Int16 { get; }
        IDataType Int32 { get; }
        IDataType Int64 { get; }
        IDataType SByte { get; }
        IDataType Single { get; }
        IDataType String_ { get; }
        IDataType TimeSpan { get; }
        IDataType UInt16 { get; }
        IDataType UInt32 { get; }
        IDataType UInt64 { get; }
        IDataType Guid { get; }
    }

    /// <summary>A classifier without identity: simple types, enumerations and collections.</summary>
    public interface IDataType : IClassifier, IModelElement
    {
    }

    /// <summary>A classifier made of named parts, e.g. the result of an OCL tuple expression.</summary>
    public interface ITupleType : IDataType, IClassifier, IModelElement, IFeaturedType
    {
    }

    /// <summary>The collection types over one element type, one per collection kind.</summary>
    public interface ICollectionKinds
    {
        ICollectionType CollectionType { get; }
        IBagType BagType { get; }
        ISetType SetType { get; }
        ISequenceType SequenceType { get; }
        IOrderedSetType OrderedSetType { get; }
    }

    public interface IBagType : ICollectionType { }

    public interface ISetType : ICollectionType { }

    public interface ISequenceType : ICollectionType { }

    public interface IOrderedSetType : ICollectionType { }

    /// <summary>A stereotype applied to a model element.</summary>
    public interface IStereotype : IModelElement
    {
    }

    /// <summary>
    /// The tagged values of a model element; ValueForTag gives the default (or "" without one) for a
    /// tag that is not set.
    /// </summary>
    public interface ITaggedValueCollection : System.Collections.ICollection
    {
        ITaggedValue GetItemByTag(string tag);

        ITaggedValue this[int index] { get; }

        string ValueForTag(string tag);

        string ValueForTag(string tag, string defaultValue);
    }
}
