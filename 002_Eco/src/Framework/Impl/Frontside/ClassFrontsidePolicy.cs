/*
 * Per-class policy that builds the .NET front-end objects of one modelled class and the per-member
 * policies that handle its attributes and association ends. The constructor finds, by reflection,
 * a constructor taking IContent and one taking IEcoServiceProvider. CreateFrontendObject uses the
 * first to rebuild an object over existing content, and CreateNewObject uses the second for a
 * brand-new object. Classes with no .NET type are served by DefaultLoopback or by the cache
 * locator itself. Member policies are picked from the feature's kind, derivation, multiplicity and
 * link-object role, then cached by index. The cache and service provider are reached through the
 * owning DefaultFrontsidePolicy, which the constructor stores.
 */
using Eco.Cache;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.Support;
using Eco.UmlRt;
using System;
using System.Diagnostics;
using System.Reflection;

namespace Eco.Framework.Impl.Frontside
{
    using BORepresentationConst.Units;

    public class ClassFrontsidePolicy
    {
        /// <summary>
        /// Stays null when the class has no .NET type or that type has no (IContent) constructor;
        /// CreateFrontendObject then throws.
        /// </summary>
        private readonly ConstructorInfo m_FrontEndObjectConstructorInfo = null;
        private ConstructorInfo m_NewObjectConstructorInfo = null;
        /// <summary>
        /// A separate flag is needed because a null m_PreDeleteMethod is a valid cached answer
        /// meaning no PreDelete exists. Without the flag, the reflection lookup would repeat on
        /// every call.
        /// </summary>
        private bool m_PreDeleteIntitialized = false;
        private MethodInfo m_PreDeleteMethod = null;
        private MemberFrontsidePolicy[] m_Members;
        /// <summary>
        /// Parameter signature looked up by GetConstructor: a single IContent for recreating
        /// existing objects.
        /// </summary>
        private static Type[] FrontEndObjectConstructorParms = { typeof(IContent) };
        /// <summary>
        /// A single IEcoServiceProvider for constructing new objects.
        /// </summary>
        private static Type[] NewObjectConstructorParms = { typeof(IEcoServiceProvider) };

        private DefaultFrontsidePolicy m_owner;        
        private IClass m_umlClass;
        public DefaultFrontsidePolicy Owner 
        {
            get { return m_owner; } 
            set { m_owner = value; }
        }
        public IClass UmlClass { get => m_umlClass; private set => m_umlClass = value; }

        public ClassFrontsidePolicy(IClass umlClass, DefaultFrontsidePolicy owner)
        {
            Owner = owner;
            UmlClass = umlClass;

            if (umlClass.ObjectType != null)
            {
                // NonPublic is included so that protected, private or internal constructors of the
                // business class are also found.
                m_FrontEndObjectConstructorInfo = umlClass.ObjectType.GetConstructor(
                      BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
                    , null, FrontEndObjectConstructorParms, null);

                m_NewObjectConstructorInfo = umlClass.ObjectType.GetConstructor(
                      BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
                    , null, NewObjectConstructorParms, null);
            }
            // One slot per structural feature, in AllStructuralFeatures order. All slots start
            // null and are filled lazily by GetMemberPolicy.
            m_Members = new MemberFrontsidePolicy[umlClass.AllStructuralFeatures.Count];
        }

        public object CreateFrontendObject(IContent contents)
        {
            // Without a .NET class, the content is wrapped in a generic DefaultLoopback instead of
            // a typed object.
            if (UmlClass.ObjectType == null)
                return new DefaultLoopback(contents);

            if (m_FrontEndObjectConstructorInfo == null)
                throw new System.InvalidOperationException(BORepresentationConst.sNoSuitableConstructorFound);

            return Owner.DoRecreateFrontEndObject(UmlClass, m_FrontEndObjectConstructorInfo, contents);
        }

        /// <summary>
        /// Decision order matters. Derivation is tested first, then the link-object end kinds, then
        /// multiplicities. For example, a non-derived ordinary end with upper bound 5, an opposite
        /// upper bound of 1 and an association class pointing here yields
        /// IndirectMultiSingleFrontsidePolicy.
        /// </summary>
        private MemberFrontsidePolicy CreateMemberPolicy(IStructuralFeature feature)
        {
            if (feature.FeatureType == FeatureType.Attribute)
            {
                if (feature.IsDerived)
                    return new DerivedAttributeFrontsidePolicy((IAttribute)feature, this);
                else
                    return new AttributeFrontsidePolicy((IAttribute)feature, this);
            }
            else if (feature.FeatureType == FeatureType.AssociationEnd)
            {
                IAssociationEnd end = (IAssociationEnd)feature;
                // An end counts as multi only when its upper bound exceeds 1, so an upper bound of
                // 1 is single.
                bool thisEndIsMulti = feature.Multiplicity.Upper > 1;
                // A missing opposite end is treated as single.
                bool oppositeEndIsMulti = (end.OppositeEnd != null) && (end.OppositeEnd.Multiplicity.Upper > 1);
                bool hasLinkObject = (end.AssociationClassEndPointingHere != null);

                if (feature.IsDerived)
                {
                    if (thisEndIsMulti)
                        return new DerivedMultilinkFrontsidePolicy(end, this);
                    else
                        return new DerivedSingleLinkFrontsidePolicy(end, this);
                }

                // Ends from an object to its link object split only on this end's multiplicity.
                if (end.AssociationEndKind == AssociationEndKind.ToLinkObject)
                {
                    if (thisEndIsMulti)
                        return new ToInnerMultiFrontsidePolicy(end, this);
                    else
                        return new ToInnerSingleFrontsidePolicy(end, this);
                }

                if (end.AssociationEndKind == AssociationEndKind.InnerLink)
                {
                    // InnerLink ends get one policy regardless of multiplicity.
                    return new InnerLinkFrontsidePolicy(end, this);
                }

                if (thisEndIsMulti)
                {
                    if (oppositeEndIsMulti)
                        return new MultiMultiFrontsidePolicy(end, this);
                    else
                        if (hasLinkObject)
                            return new IndirectMultiSingleFrontsidePolicy(end, this);
                        else
                            return new DirectMultiFrontsidePolicy(end, this);
                }
                else
                {
                    // A single end with a link object is indirect whatever the opposite
                    // multiplicity is.
                    if (hasLinkObject)
                        return new IndirectSingleFrontsidePolicy(end, this);
                    else
                        if (oppositeEndIsMulti)
                            return new DirectSingleMultiFrontsidePolicy(end, this);
                        else
                            if (end.IsStoredInObject)
                                return new DirectSingleSingleEmbeddedFrontsidePolicy(end, this);
                            else
                                return new DirectSingleSingleNonembeddedFrontsidePolicy(end, this);
                }
            }
            else
                throw new System.Exception("Internal error");
        }

        /// <summary>
        /// Creates a new instance of this (association) class and writes both end references
        /// straight into the cache. It then calls EndModify on each end's member policy so the
        /// policies can react to the two freshly set ends. Both ends must belong to the same
        /// association class, which the assert checks in debug builds.
        /// </summary>
        public Locator CreateNewLinkObject(Locator locator1, IAssociationEnd end1, Locator locator2, IAssociationEnd end2)
        {
            Debug.Assert(end1.Owner == end2.Owner);
            IObjectInstance instance = CreateNewObject();
            Locator locator = Owner.ObjectRepresentationProvider.LocatorForIObject(instance);

            ICache cache = GetCache();
            cache.SetCurrentValue(locator, end1, locator1);
            cache.SetCurrentValue(locator, end2, locator2);
            // let the link objet know that it has just been assigned values for both ends            
            GetMemberPolicy(end1.IndexInAllStructuralFeatures).EndModify(locator);
            GetMemberPolicy(end2.IndexInAllStructuralFeatures).EndModify(locator);
            return locator;
        }

        public ICache GetCache()
        {
            return Owner.Cache;
        }

        /// <summary>
        /// Lazily creates and caches the member policy, so each index gets one policy object that
        /// later calls reuse. An index outside the feature count throws from the array access.
        /// </summary>
        public MemberFrontsidePolicy GetMemberPolicy(int memberIndex)
        {
            MemberFrontsidePolicy policy = m_Members[memberIndex];
            if (policy == null)
            {
                policy = CreateMemberPolicy(UmlClass.AllStructuralFeatures[memberIndex]);
                m_Members[memberIndex] = policy;
            }
            return policy;
        }

        public MemberFrontsidePolicy GetMemberPolicyByLoopbackIndex(int loopbackIndex)
        {
            // Converts a loopback index to the index in AllStructuralFeatures before the lookup.
            return GetMemberPolicy(UmlClass.GetStructuralFeatureIndexByLoopbackIndex(loopbackIndex));
        }

        public System.Reflection.MethodInfo GetPreDeleteMethod()
        {
            if (!m_PreDeleteIntitialized)
            {
                if (UmlClass.ObjectType != null)
                {
                    // A parameterless PreDelete is looked up first. Only if none exists is a
                    // PreDelete taking a ref or out bool tried.
                    m_PreDeleteMethod = EcoSupport.GetMethod(UmlClass.ObjectType, "PreDelete");
                    if (m_PreDeleteMethod == null)
                        m_PreDeleteMethod = EcoSupport.GetMethod(UmlClass.ObjectType, "PreDelete", typeof(System.Boolean).MakeByRefType());
                }
                m_PreDeleteIntitialized = true;
            }
            return m_PreDeleteMethod;
        }

        public IObjectInstance CreateNewObject()
        {
            // Without a .NET class, the cache locator itself acts as the object. It is created in
            // the cache, marked existing and modified (new and unsaved), flagged with a valid
            // loopback, and then returned.
            if (UmlClass.ObjectType == null)
            {
                ICache cache = GetCache();
                DefaultFrontsideLocator locator = (DefaultFrontsideLocator)cache.CreateNewObject(UmlClass);
                cache.SetExistenceState(locator, ExistenceState.Existing);
                cache.SetPersistenceState(locator, PersistenceState.Modified);
                locator.LoopbackValid();
                return locator;
            }

            if (m_NewObjectConstructorInfo == null)
                throw new System.InvalidOperationException(BORepresentationConst.sNoSuitableConstructorFound);

            // With a .NET class, the owner invokes the (IEcoServiceProvider) constructor with its
            // own service provider. The resulting object is cast through ILoopBack and
            // IObjectProvider to reach its IObjectInstance, so the cast throws if the class does
            // not implement these.
            object frontEndObject = Owner.DoCreateFrontEndObject(UmlClass, m_NewObjectConstructorInfo, Owner.ServiceProvider);
            return ((IObjectProvider)(ILoopBack)frontEndObject).AsIObject().ObjectInstance;
        }
    }
}
