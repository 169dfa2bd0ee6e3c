/*
 * Builds the element objects that the type system works with: variables, constants, object lists,
 * element collections, variable lists and constraint checks. The concrete class is chosen from the
 * classifier kind, and for collections from the element classifier's kind. Overloads taking a CLR
 * type or a type name first resolve a classifier and throw ArgumentException when none exists. The
 * factory passes itself as the IElementImplContext to the elements it constructs, so they reach
 * the type system, the current auto-subscriber and this factory through it. Activation requires
 * AutoSubscriptionService and ServiceProvider to be set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Eco.Framework;
using Eco.Interfaces;
using Eco.Services;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.Subscription;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
    /* To be initializable, VariableFactoryServiceImpl must have
     * AutoSubscriptionService and ServiceProvider set. */
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public sealed class VariableFactoryServiceImpl : EcoSpacePartWithTypeSystem, IVariableFactoryService, IElementImplContext
    {
        #region Private variables

        /// <summary>
        /// Untyped null object reference created once in the constructor and returned by
        /// NullReference on every call; typed nulls are built fresh elsewhere.
        /// </summary>
        private readonly IObjectInstance m_NullReference;

        #endregion

        #region Public properties

        public IObjectFactoryService ObjectFactoryService { get; set; }

        public IAutoSubscriptionService AutoSubscriptionService { get; set; }

        public IEcoServiceProvider ServiceProvider { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Resolves a CLR type to its classifier and throws ArgumentException naming the type's
        /// full name when the type system does not know it; the two helpers below follow the same
        /// pattern.
        /// </summary>
        private IClassifier GetEnsuredClassifier(Type type)
        {
            IClassifier classifier = TypeSystem.GetClassifierByType(type);
            if (classifier == null) throw new ArgumentException(InterfacesStringRes.sNotEcoType(type.FullName), "type");
            return classifier;
        }

        private IClass GetEnsuredClass(Type type)
        {
            IClass umlClass = TypeSystem.GetClassByType(type);
            if (umlClass == null) throw new ArgumentException(InterfacesStringRes.sNotEcoType(type.FullName), "type");
            return umlClass;
        }

        private IClassifier GetEnsuredClassifier(string typeName)
        {
	        IClassifier classifier = TypeSystem.GetClassifierByName(typeName);
	        if (classifier == null) throw new ArgumentException(InterfacesStringRes.sNotEcoType(typeName), "typeName");
	        return classifier;
        }

        #endregion
        
        #region Constructors

        public VariableFactoryServiceImpl(IEcoTypeSystem typeSystem)
            : base(typeSystem)
        {
            m_NullReference = new ObjectNullImpl(this);
        }

        #endregion
        
        #region IVariableFactoryService Members

        IElement IVariableFactoryService.CreateVariable(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            return CreateVariable(GetEnsuredClassifier(type));
        }

        IElement IVariableFactoryService.CreateVariable(string typeName)
        {
            return CreateVariable(GetEnsuredClassifier(typeName));
        }

        /// <summary>
        /// The classifier comes from the value's runtime type, which is why null is rejected here;
        /// a typed null constant needs CreateConstant with an explicit classifier.
        /// </summary>
        IElement IVariableFactoryService.CreateConstant(object asObject)
        {
            if (asObject == null) throw new ArgumentNullException("asObject");
            return CreateConstant(GetEnsuredClassifier(asObject.GetType()), asObject);
        }

        #endregion

        #region IElementFactory Members

        /// <summary>
        /// Chooses the variable class from the classifier kind. A class gives an object reference,
        /// primitives and enumerations share one kind, and a tuple gives an empty tuple.
        /// Collections dispatch again on their element kind: a Sequence of a class gives
        /// ObjectCollectionVariableImpl and a Set of Integer gives ElementCollectionVariableImpl. A
        /// collection of collections throws ArgumentException.
        /// </summary>
        public IElement CreateVariable(IClassifier classifier)
        {
            if (classifier == null) throw new ArgumentNullException("classifier");

            switch (classifier.ClassifierType)
            {
                case ClassifierType.Class:
                    return new ObjectRefVariableImpl(this, (IClass)classifier);
                case ClassifierType.Primitive:
                case ClassifierType.Enumeration:
                    return new PrimitiveVariableImpl(this, (IDataType)classifier);
                case ClassifierType.Tuple:
                    return new TupleImpl(this, (ITupleType)classifier, null, false, false);
                case ClassifierType.Collection:
                    ICollectionType collectionType = (ICollectionType)classifier;
                    switch (collectionType.ElementType.ClassifierType)
                    {
                        case ClassifierType.Class:
                            return new ObjectCollectionVariableImpl(this, collectionType);
                        case ClassifierType.Primitive:
                        case ClassifierType.Enumeration:
                        case ClassifierType.Tuple:
                            return new ElementCollectionVariableImpl(this, collectionType);
                        default:
                            // Compositional types as collections aren't considered valid in UML 2.
                            throw new ArgumentException(InterfacesStringRes.sUnknownClassifierTypeForElement);
                    }
                default:
                    throw new ArgumentException(InterfacesStringRes.sUnknownClassifierType);
            }
        }

        /// <summary>
        /// Collections and primitives are wrapped, but a class constant is the object's own
        /// IObjectInstance with no wrapper. A null value gives a typed null. A value that is not an
        /// IEcoObject, or whose type does not conform to the classifier, raises
        /// ArgumentTypeException. A top-level tuple classifier has no case here and falls to the
        /// default ArgumentException.
        /// </summary>
        public IElement CreateConstant(IClassifier classifier, object asObject)
        {
            if (classifier == null) throw new ArgumentNullException("classifier");

            switch (classifier.ClassifierType)
            {
                case ClassifierType.Class:
                    if (asObject == null) 
                        return new ObjectNullImpl(this, classifier as IClass);

                    IEcoObject ecoObject = asObject as IEcoObject;
                    if (ecoObject == null) throw new ArgumentTypeException(typeof(IEcoObject));

                    IObjectInstance instance = ecoObject.AsIObject().ObjectInstance;
                    if (!instance.UmlType.ConformsTo(classifier))
                        throw new ArgumentTypeException(instance.UmlType.ObjectType, classifier.ObjectType);
                    return instance;
                case ClassifierType.Primitive:
                case ClassifierType.Enumeration:
                    return new PrimitiveConstantImpl(this, (IDataType)classifier, asObject);
                case ClassifierType.Collection:
                    ICollectionType collectionType = (ICollectionType)classifier;
                    switch (collectionType.ElementType.ClassifierType)
                    {
                        case ClassifierType.Class:
                            return new ObjectCollectionConstantImpl(this, collectionType, asObject);
                        case ClassifierType.Primitive:
                        case ClassifierType.Enumeration:
                        case ClassifierType.Tuple:
                            return new ElementCollectionConstantImpl(this, collectionType, asObject);
                        default:
                            // Compositional types as collections aren't considered valid in UML 2.
                            throw new ArgumentException(InterfacesStringRes.sUnknownClassifierTypeForElement);
                    }
                default:
                    throw new ArgumentException(InterfacesStringRes.sUnknownClassifierType);
            }
        }

        /// <summary>
        /// Untyped means typed by the root class, so any object can be added.
        /// </summary>
        public IObjectList CreateUntypedObjectList(bool allowDuplicates)
        {
            return CreateTypedObjectList(TypeSystem.PredefinedTypes.RootClassType, allowDuplicates);
        }

        /// <summary>
        /// allowDuplicates true selects the class's Sequence type and false its OrderedSet type;
        /// both keep insertion order.
        /// </summary>
        public IObjectList CreateTypedObjectList(IClass umlClass, bool allowDuplicates)
        {
            if (umlClass == null) throw new ArgumentNullException("umlClass");

            ICollectionType collectionType;
            if (allowDuplicates)
                collectionType = umlClass.CollectionType.CollectionKinds.SequenceType;
            else // ordered
                collectionType = umlClass.CollectionType.CollectionKinds.OrderedSetType;
            
            return new ObjectCollectionVariableImpl(this, collectionType, null);
        }

        public IObjectList CreateTypedObjectList(Type type, bool allowDuplicates)
        {
            if (type == null) throw new ArgumentNullException("type");
            return CreateTypedObjectList(GetEnsuredClass(type), allowDuplicates);
        }
        
        /// <summary>
        /// Element type is the predefined generic collection type, so values of any classifier can
        /// be held.
        /// </summary>
        public IElementCollection CreateUntypedElementCollection(bool allowDuplicates)
        {
            return new ElementCollectionVariableImpl(this, TypeSystem.PredefinedTypes.GenericCollectionType, null);
        }

        #endregion

        #region IVariableFactoryService Members

        IModifiableVariableList IVariableFactoryService.CreateVariableList()
        {
            return new VariableListImpl(this);
        }

        /// <summary>
        /// Each named overload builds a fresh list and adds one entry through the matching Add or
        /// AddConstant overload, so the list holds exactly that entry.
        /// </summary>
        IModifiableVariableList IVariableFactoryService.CreateVariableList(string name, IClassifier classifier)
        {
            IModifiableVariableList list = new VariableListImpl(this);
            list.Add(name, classifier);
            return list;
        }

        IModifiableVariableList IVariableFactoryService.CreateVariableList(string name, Type type)
        {
            IModifiableVariableList list = new VariableListImpl(this);
            list.Add(name, type);
            return list;
        }

        IModifiableVariableList IVariableFactoryService.CreateVariableList(string name, object valueAsObject)
        {
            IModifiableVariableList list = new VariableListImpl(this);
            list.AddConstant(name, valueAsObject);
            return list;
        }

        IModifiableVariableList IVariableFactoryService.CreateVariableList(string name, IElement value)
        {
            IModifiableVariableList list = new VariableListImpl(this);
            list.Add(name, value);
            return list;
        }

        #endregion

        #region IExternalValueAccessor Members

        /// <summary>
        /// Returns one shared empty list instance instead of building a new one per call.
        /// </summary>
        IExternalVariableList IVariableFactoryService.EmptyVariableList
        {
            get { return EmptyVariableListImpl.Empty; }
        }
        IObjectInstance IVariableFactoryService.NullReference
        {
            get { return m_NullReference; }
        }

        #endregion

        #region IConstraintCheckFactory Members

        /// <summary>
        /// Constraint checks are constants of the predefined Boolean type, bound to the given
        /// constraint and subject object.
        /// </summary>
        IConstraintCheck IVariableFactoryService.CreateConstraintCheck(object initialValue, IConstraint constraint,
                                                                       IObjectInstance subject)
        {
            return new ConstraintConstImpl(this, TypeSystem.PredefinedTypes.Boolean, initialValue, constraint,
                                           subject);
        }

        #endregion

        #region Initialization/disposal etc.

        protected override void DoActivate()
        {
            EnsurePropertySet(AutoSubscriptionService, "AutoSubscriptionService");
            EnsurePropertySet(ServiceProvider, "ServiceProvider");
        }
        /// <summary>
        /// Gives null while AutoSubscriptionService is unset, as it is during construction when
        /// m_NullReference is created with this context.
        /// </summary>
        public ISubscriber CurrentAutoSubscriber
        {
            get
            {
                return AutoSubscriptionService == null ? null : AutoSubscriptionService.ActiveSubscriber;
            }
        }

        #endregion

        #region IElementImplContext Implementation

        /// <summary>
        /// The factory serves as its own VariableFactoryService for the elements it creates.
        /// </summary>
        IVariableFactoryService IElementImplContext.VariableFactoryService
        {
            get { return this; }
        }
        /// <summary>
        /// Builds a new typed null on every call, unlike the single untyped NullReference.
        /// </summary>
        public IObjectInstance CreateTypedNullReference(IClass umlClass)
        {
            return new ObjectNullImpl(this, umlClass);
        }
        IEcoTypeSystem IElementImplContext.TypeSystem
        {
            get
            {
                return TypeSystem;
            }
        }
        #endregion
    }
}
