/*
 * Base policy for reading and writing one member of a front-side object. From the feature it
 * decides whether access goes through generated getters and setters. It keeps the member's
 * persistence state in step on writes, loads Invalid members on demand through the persistence
 * handler, and reports whether a member may be written. Subclasses supply the feature and the
 * value access itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eco.Cache;
using Eco.Subscription;
using Eco.ObjectRepresentation;
using Eco.Support;
using Eco.UmlRt;

namespace Eco.Framework.Impl.Frontside
{
    public abstract class MemberFrontsidePolicy
    {
        #region Private fields
        private readonly ClassFrontsidePolicy m_Owner = null;
        private readonly int m_LoopbackIndex;
        private readonly bool m_UseGetter;
        private readonly bool m_UseSetter;
        private readonly bool m_TypeHandlesNull;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// UseGetter needs user code and a loopback index, and UseSetter needs user code or reverse
        /// derivation. TypeHandlesNull is true for attributes, strings, types that
        /// TypeSupport.IsNullable accepts, and arrays; an association end whose type is none of
        /// these gets false.
        /// </summary>
        public MemberFrontsidePolicy(IStructuralFeature feature, ClassFrontsidePolicy owner)
        {
            m_Owner = owner;
            m_LoopbackIndex = feature.LoopbackIndex;
            m_UseGetter = feature.HasUserCode && m_LoopbackIndex != -1;
            m_UseSetter = feature.HasUserCode || feature.IsReverseDerived;
            Type type = feature.Type_.ObjectType;
            m_TypeHandlesNull = !( feature.FeatureType != UmlRt.FeatureType.Attribute && type != typeof(string) && !TypeSupport.IsNullable(type)) || (type != null && type.IsArray);
        }
        #endregion

        #region Private and protected methods
        public abstract UmlRt.IStructuralFeature Feature { get; }

        public abstract void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine);

        public abstract object RetrieveMemberValue(DefaultFrontsideLocator locator);

        public abstract IProperty GetPropertyAdapter(DefaultFrontsideLocator locator);


        protected virtual FetchStrategy EffectiveFetchStrategy
        {
            get
            {
                return Owner.Owner.FetchStrategy;
            }
        }

        protected void ThrowException(string method)
        {
            CultureInfo current = CultureInfo.CurrentCulture;
            throw new InvalidOperationException(String.Format(current, "Operation {0} failed for {1}.{2}",
                method, Feature.Owner.Name, Feature.Name));
        }

        /// <summary>
        /// With a loopback index the write goes through the object's own setter by index. Otherwise
        /// it goes straight to ApplyMemberValue as a non-state-machine caller, and derived members
        /// are left alone.
        /// </summary>
        public void ApplyMemberValueViaSetter(DefaultFrontsideLocator locator, object value)
        {
            if (m_LoopbackIndex != -1)
                locator.EnsuredLoopBack.set_MemberByIndex(m_LoopbackIndex, value);
            else
                if (!Feature.IsDerived)     // Derived members have no state in the object
                    ApplyMemberValue(locator, value, false);
        }
        #endregion

        #region Internal methods
        /// <value>The feature's class information.</value>
        public ClassFrontsidePolicy Owner
        {
            get
            {
                return m_Owner;
            }
        }

        public bool UseGetter
        {
            get {
                return m_UseGetter;
            }
        }

        public bool UseSetter
        {
            get
            {
                return m_UseSetter;
            }
        }

        public bool TypeHandlesNull
        {
            get
            {
                return m_TypeHandlesNull;
            }
        }

        /// <summary>
        /// Only persistent members stored in the object are tracked; Current or Invalid becomes
        /// Modified, and any other state is left as it is.
        /// </summary>
        public void EndModify(Locator locator)
        {
            ICache cache = GetCache();
            if (Feature.IsStoredInObject && Feature.Persistent)
            {
                PersistenceState pState = cache.GetMemberPersistenceState(locator, Feature);
                if (pState == PersistenceState.Current || pState == PersistenceState.Invalid)
                    cache.SetMemberPersistenceState(locator, Feature, PersistenceState.Modified);
            }
        }

        public void EnsureContentsCurrent(Locator locator, FetchStrategy FetchStrategy)
        {
            if (GetCache().GetMemberPersistenceState(locator, Feature) == PersistenceState.Invalid)
                MakeDbCurrent(locator, FetchStrategy);
        }

        /// <summary>
        /// Fetches only when the member is Invalid, using EffectiveFetchStrategy, which association
        /// ends override with their own link strategy.
        /// </summary>
        public void EnsureContentsCurrent(Locator locator)
        {
            if (GetCache().GetMemberPersistenceState(locator, Feature) == PersistenceState.Invalid)
                MakeDbCurrent(locator, EffectiveFetchStrategy);
        }

        public ICache GetCache()
        {
            return Owner.GetCache();
        }

        /// <summary>
        /// Only an id whose timestamp is Int32.MaxValue can be writable; any other timestamp makes
        /// the member read-only. For such an id, DbAssign members and derived members that are not
        /// reverse derived are read-only, Freeze members become read-only once the object is
        /// Current, and the rest are writable.
        /// </summary>
        public virtual bool GetIsReadOnly(Locator locator)
        {
            ICache cache = GetCache();
            bool junk;
            if (cache.GetIdByLocator(locator).Timestamp == Int32.MaxValue)
                if (!Feature.IsDerived || Feature.IsReverseDerived)
                    if (Feature.SaveAction == UmlRt.SaveAction.DbAssign)
                        junk = true;
                    else
                        junk= Feature.SaveAction == UmlRt.SaveAction.Freeze &&
                                   cache.GetPersistenceState(locator) == PersistenceState.Current;
                else          // Derived not reverse derived members are read-only
                    junk = true;
            else
                junk = true;
            // An object on the cache's delete stack is reported writable whatever the rules above
            // gave.
            junk = junk && ! cache.DeleteStack.Contains(locator);
            return junk;
        }

        /// <summary>
        /// For an id that is not storable, a link-object end is fetched through its main
        /// association end instead.
        /// </summary>
        public void MakeDbCurrent(Locator loc, FetchStrategy FetchStrategy)
        {
            IStructuralFeature conGetter = Feature;
            if (!GetCache().GetIdByLocator(loc).IsStorable)      // TemporaryId is checked here
                if (Feature is IAssociationEnd && ( (IAssociationEnd)Feature).AssociationEndKind == AssociationEndKind.ToLinkObject)
                    conGetter = ( (IAssociationEnd)Feature).MainAssociationEnd;
            // A member is fetched by index only when it is delayed-fetch, with the object's other
            // members not fetched yet, as the fetched block sets every member it leaves out to its
            // default; an empty array fetches the object's ordinary members.
            List<int> delayedFetchMembers = new List<int>();
            if (conGetter.IsDelayedFetch)
                foreach (IStructuralFeature member in GetCache().GetUmlClass(loc).AllStructuralFeatures)
                    if (member == conGetter || member.Persistent && !member.IsDerived && GetCache().GetMemberPersistenceState(loc, member) == PersistenceState.Invalid)
                        delayedFetchMembers.Add(member.IndexInAllStructuralFeatures);
            // The object is fetched alone, together with the member index list built above.
            Locator[] oArr = new Locator[] { loc };
            Owner.Owner.PersistenceHandler.Fetch(oArr, delayedFetchMembers.ToArray(), FetchStrategy);
        }

        /// <summary>
        /// Reads through the object's getter by loopback index, which UseGetter guarantees is
        /// present.
        /// </summary>
        public object RetrieveMemberValueViaGetter(DefaultFrontsideLocator locator)
        {
            return locator.EnsuredLoopBack.get_MemberByIndex(m_LoopbackIndex);
        }

        /// <summary>
        /// Subscriptions and change handlers are registered on the locator, keyed by this policy's
        /// feature.
        /// </summary>
        public void SubscribeToValue(DefaultFrontsideLocator locator, ISubscriber Subscriber)
        {
            locator.SubscribeToMember(Feature, Subscriber);
        }

        public void AddValueChanged(DefaultFrontsideLocator locator, EventHandler handler)
        {
            locator.AddValueChanged(Feature, handler);
        }

        public void RemoveValueChanged(DefaultFrontsideLocator locator, EventHandler handler)
        {
            locator.RemoveValueChanged(Feature, handler);
        }

        #endregion
    }
}
