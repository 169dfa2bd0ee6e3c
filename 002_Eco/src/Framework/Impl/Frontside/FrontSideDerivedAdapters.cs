/*
 * Makes derived members read-only at the frontside: each policy here reads its value from the
 * shared derived member manager and rejects writes. Attribute and single-link policies return
 * property adapters over that value. The multilink policy instead hands out a typed list adapter,
 * built by a generic factory that is created by reflection on first use.
 */
using System;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.ObjectImplementation;
using Eco.Cache;

namespace Eco.Framework.Impl.Frontside
{
    public abstract class DerivedMemberFrontsidePolicy : MemberFrontsidePolicy
    {
        private readonly IStructuralFeature m_StructuralFeature;

        /// <summary>
        /// Writes are always refused, since the value is computed by the derived member manager.
        /// </summary>
        public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
        {
            throw new System.InvalidOperationException("Member is derived");
        }

        private IDerivedMemberManager m_DerivedMemberManager = null;

        public DerivedMemberFrontsidePolicy(IStructuralFeature feature, ClassFrontsidePolicy owner)
            : base(feature, owner)
        {
            // Taken from the owning class policy's owner, so all derived policies under one owner
            // share the same manager.
            m_DerivedMemberManager = owner.Owner.DerivedMemberManager;
            m_StructuralFeature = feature;
        }

        public override IStructuralFeature Feature { get { return m_StructuralFeature; } }

        public object GetDerivedValue(Locator locator)
        {
            // The locator must be castable to IObject, or the cast throws; the manager is then
            // asked for the value of that object's property for Feature.
            return m_DerivedMemberManager.GetMemberValue(((IObject)locator).Properties[Feature]);
        }

        public override object RetrieveMemberValue(DefaultFrontsideLocator locator)
        {
            return GetDerivedValue(locator);
        }
    }

    public class DerivedAttributeFrontsidePolicy : DerivedMemberFrontsidePolicy
    {
        public DerivedAttributeFrontsidePolicy(IAttribute feature, ClassFrontsidePolicy owner)
            : base(feature, owner)
        { }

        public override IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
        {
            return new AttributePropertyAdapter(locator, this);
        }
    }

    public class DerivedSingleLinkFrontsidePolicy : DerivedMemberFrontsidePolicy
    {
        public DerivedSingleLinkFrontsidePolicy(IAssociationEnd feature, ClassFrontsidePolicy owner)
            : base(feature, owner)
        { }

        public override IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
        {
            return new ObjectReferencePropertyAdapter(locator, this);
        }
    }

    public class DerivedMultilinkFrontsidePolicy : DerivedMemberFrontsidePolicy
    {
        private IFrontsideDerivedAdapterFactory m_Factory;
        public IAssociationEnd AssociationEnd { get; private set; }

        public DerivedMultilinkFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
            AssociationEnd = assocEnd;
        }

        public IFrontsideDerivedAdapterFactory GetFactory()
        {
            if (m_Factory == null)
            {
                // Closes the generic factory over the association end's class object type, falling
                // back to DefaultLoopback when that type is null. MakeGenericType throws if the
                // type is not a class implementing IEcoObject. The factory is built on the first
                // call and reused after that.
                Type type = AssociationEnd.Class_.ObjectType;
                if (type == null)
                    type = typeof(DefaultLoopback);
                Type gentype = typeof(FrontSideDerivedAdapterFactory<>).GetGenericTypeDefinition().MakeGenericType(type);
                m_Factory = (IFrontsideDerivedAdapterFactory)Activator.CreateInstance(gentype);
            }
            return m_Factory;
        }

        public override IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
        {
            return new ObjectListPropertyAdapter(locator, this);
        }

        public override object RetrieveMemberValue(DefaultFrontsideLocator locator)
        {

            // Returns a new list adapter on each call rather than the derived value itself; the
            // adapter reads the derivation again whenever it is used.
            return GetFactory().Make(locator, this);
        }
    }
}
