/*
 * Wraps an existing collection type so it can be offered as a bag, set, ordered set or sequence.
 * Most classifier and collection queries go straight to the wrapped type, such as element type,
 * features, constraints, conformance and conversion. The adapter answers a few itself: collection
 * classifier type, not abstract, no subtypes or supertypes, and no further collection type. Each
 * sealed subclass supplies its Kind. It also passes the base constructor the wrapped name with
 * "Collection" replaced by its own kind word.
 */
using System;

namespace Eco.UmlRt.Impl
{
	abstract class CollectionTypeAdapter : SimpleUmlRtElement, IEcoClassifier, ICollectionType
    {
        /// <summary>
        /// The wrapped collection type, fixed at construction; every delegating member reads
        /// through it.
        /// </summary>
        readonly ICollectionType m_BaseType;

        protected CollectionTypeAdapter(ICollectionType baseType, string name)
            : base( name )
        {
            m_BaseType = baseType;
        }

        #region IClassifier Members

        public bool ConformsTo( IClassifier Classifier ) { return m_BaseType.ConformsTo( Classifier ); }

        public ClassifierType ClassifierType {
            get { return ClassifierType.Collection; }
        }

        public object ConvertAsObject( object value, IClassifier toType ) { return m_BaseType.ConvertAsObject( value, toType ); } 
        #endregion

        #region ICollectionType Members

        public ICollectionKinds CollectionKinds {
            get { return m_BaseType.CollectionKinds; }
        }

        /// <summary>
        /// Null means no collection type is built over an adapter, so callers asking for a
        /// collection of this collection must handle null.
        /// </summary>
        public ICollectionType CollectionType {
            get { return null; }
        }

        public override IConstraintCollection Constraints {
            get { return m_BaseType.Constraints; }
        }

        /// <summary>
        /// The adapter is its own IEcoClassifier view, so no separate object or cast is needed.
        /// </summary>
        public IEcoClassifier EcoClassifier {
            get { return this; }
        }

        public IClassifier ElementType {
            get { return m_BaseType.ElementType; }
        }

        public IFeatureCollection Features {
            get { return m_BaseType.Features; }
        }

        public bool IsAbstract {
            get { return false; }
        }

        public override string Name {
            get { return m_BaseType.Name; }
        }

        public Type ObjectType {
            get { return m_BaseType.ObjectType; }
        }

        /// <summary>
        /// Adapters take no part in generalisation, so both hierarchy directions are the shared
        /// empty collection.
        /// </summary>
        public IClassifierCollection SubTypes {
            get { return ClassCollection.Empty; }
        }

        public IClassifierCollection SuperTypes {
            get { return ClassCollection.Empty; }
        }

        public IEcoTypeSystem TypeSystem {
            get { return m_BaseType.TypeSystem; }
        }

	    /// <summary>
	    /// Each sealed subclass fixes this to its own kind, which callers can switch on instead of
	    /// type-testing the interfaces.
	    /// </summary>
	    public abstract CollectionTypeKind Kind { get; }

        #endregion

        #region IEcoClassifier Members

        public bool IsA( IClassifier classifier ) { return m_BaseType.IsA( classifier ); }

        public IClassifier LeastCommonType( IClassifier classifier ) { throw new NotImplementedException(); }
        #endregion
    }

	sealed class BagTypeAdapter : CollectionTypeAdapter, IBagType
    {
        /// <summary>
        /// Example: a wrapped name "Collection(Integer)" becomes "Bag(Integer)". Replace changes
        /// every occurrence and leaves a name without "Collection" unchanged. A null BaseType
        /// throws NullReferenceException here, before the base constructor runs.
        /// </summary>
        public BagTypeAdapter( ICollectionType BaseType )
            : base( BaseType, BaseType.Name.Replace( "Collection", "Bag" ) )
        {
        }

	    public override CollectionTypeKind Kind { get { return CollectionTypeKind.Bag; } }
    }

	sealed class SetTypeAdapter : CollectionTypeAdapter, ISetType
    {
        public SetTypeAdapter( ICollectionType BaseType )
            : base( BaseType, BaseType.Name.Replace( "Collection", "Set" ) )
        {
        }

	    public override CollectionTypeKind Kind { get { return CollectionTypeKind.Set; } }
    }

	sealed class OrderedSetTypeAdapter : CollectionTypeAdapter, IOrderedSetType
    {
        public OrderedSetTypeAdapter( ICollectionType BaseType )
            : base( BaseType, BaseType.Name.Replace( "Collection", "OrderedSet" ) )
        {
        }

	    public override CollectionTypeKind Kind { get { return CollectionTypeKind.OrderedSet; } }
    }

	sealed class SequenceTypeAdapter : CollectionTypeAdapter, ISequenceType
    {
        public SequenceTypeAdapter( ICollectionType BaseType )
            : base( BaseType, BaseType.Name.Replace( "Collection", "Sequence" ) )
        {
        }

	    public override CollectionTypeKind Kind { get { return CollectionTypeKind.Sequence; } }
    }
}
