/*
 * Abstract base for adapters that present one member of one object, a locator paired with a
 * MemberFrontsidePolicy, as an IProperty. Reading and writing, read-only checks, subscriptions and
 * change events are all delegated to the member policy, always with the adapter's locator. Reads
 * first register the auto-subscription service's active subscriber, if any, on the member. Writes
 * check read-only status and then choose between the business class's setter and a direct apply.
 * Subclasses supply the content type, collection views, equality, assignment and cloning.
 */
using Eco.Cache;
using Eco.Subscription;
using Eco.UmlRt;
using Eco.ObjectRepresentation;

namespace Eco.Framework.Impl.Frontside
{
    using BORepresentationConst.Units;

    public abstract class MemberPropertyAdapter : IProperty
    {
        private MemberFrontsidePolicy m_MemberPolicy;
        private DefaultFrontsideLocator m_locator;

        public abstract ContentType ContentType { get; }

        public abstract IElement CloneValue(bool __readonly);
        public abstract IElementCollection GetAsCollection();
        public abstract bool IsEqual(IElement Element);
        public abstract int GetIsEqualHashCode();
        public bool Mutable { get { return true; } }
        public abstract void Assign(IElement element);
        public abstract System.Collections.Generic.IList<T> GetAsIList<T>();

        protected DefaultFrontsidePolicy FrontsidePolicy
        {
            // Walks member policy → class policy → front-side policy to reach the shared services.
            get { return MemberPolicy.Owner.Owner; }
        }

        protected MemberFrontsidePolicy MemberPolicy { get => m_MemberPolicy; private set => m_MemberPolicy = value; }

        protected DefaultFrontsideLocator Locator { get => m_locator; private set => m_locator = value; }

        public virtual object AsObject
        {
            get
            {
                AutoSubscribe();
                return GetAsObject();
            }
            set
            {
                if (MemberPolicy.GetIsReadOnly(Locator))
                    throw new System.InvalidOperationException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, BORepresentationConst.sMemberFailureMessage, "set_AsObject", MemberPolicy.Feature.Owner.Name, MemberPolicy.Feature.Name));
                // The setter is used only when UseSetter is on and either the type accepts null or
                // the value is non-null. A null for a type that does not handle null bypasses the
                // setter and is applied directly.
                if (MemberPolicy.UseSetter && (MemberPolicy.TypeHandlesNull || (value != null)))
                    MemberPolicy.ApplyMemberValueViaSetter(Locator, value);
                else
                    MemberPolicy.ApplyMemberValue(Locator, value, false);
            }
        }

        /// <summary>
        /// If UseGetter and the type handles null, the getter is always called. Otherwise the
        /// stored value is read first, and the getter is called only when that value is non-null,
        /// so a null is returned without calling the getter.
        /// </summary>
        protected object GetAsObject()
        {
            AutoSubscribe();
            if (MemberPolicy.UseGetter && MemberPolicy.TypeHandlesNull)
                return MemberPolicy.RetrieveMemberValueViaGetter(Locator);
            else
            {
                object value = MemberPolicy.RetrieveMemberValue(Locator);
                if (MemberPolicy.UseGetter && (value != null))
                    value = MemberPolicy.RetrieveMemberValueViaGetter(Locator);
                return value;
            }
        }

        public virtual T GetValue<T>() { return (T)GetAsObject(); }

        /// <summary>
        /// Routes through the virtual AsObject so that subclass overrides, such as attribute type
        /// conversion, apply to typed writes too.
        /// </summary>
        public void SetValue<T>(T value) { AsObject = value; }

        public bool IsProperty { get { return true; } }

        public bool ReadOnly
        {
            get { return MemberPolicy.GetIsReadOnly(Locator); }
        }

        public virtual IClassifier UmlType
        {
            get { return MemberPolicy.Feature.Type_; }
        }

        public void SubscribeToValue(ISubscriber subscriber)
        {
            MemberPolicy.SubscribeToValue(Locator, subscriber);
        }

        /// <summary>
        /// Handlers are registered with the member policy for this locator rather than stored in
        /// the adapter.
        /// </summary>
        event System.EventHandler IElement.ValueChanged
        {
            add { MemberPolicy.AddValueChanged(Locator, value); }
            remove { MemberPolicy.RemoveValueChanged(Locator, value); }
        }

        public IFeatured Owner
        {
            get { return Locator; }
        }

        public IStructuralFeature StructuralFeature { get { return MemberPolicy.Feature; } }

        public MemberPropertyAdapter(Locator locator, MemberFrontsidePolicy memberPolicy)
        {
            // The locator must be a DefaultFrontsideLocator; any other Locator makes this cast
            // throw InvalidCastException.
            Locator = (DefaultFrontsideLocator)locator;
            MemberPolicy = memberPolicy;
        }

        /// <summary>
        /// Does nothing when no subscriber is active; otherwise the active subscriber is registered
        /// on this member's value.
        /// </summary>
        protected void AutoSubscribe()
        {
            ISubscriber subscriber = FrontsidePolicy.AutoSubscriptionService.ActiveSubscriber;
            if (subscriber != null)
                SubscribeToValue(subscriber);
        }

        #region IElementProvider Members

        /// <summary>
        /// The adapter itself is the element.
        /// </summary>
        IElement IElementProvider.Element
        {
            get { return this; }
        }

        public IEcoServiceProvider ServiceProvider
        {
            get { return FrontsidePolicy.ServiceProvider; }
        }

        #endregion
    }
}
