/*
 * Base for association ends that are read as one object reference. It gives each locator an
 * ObjectReferencePropertyAdapter, and reads the member by bringing the locator current, taking the
 * cached value and returning that locator's EnsuredLoopBack, or null when nothing is linked.
 */
using Eco.UmlRt;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {
    public abstract class SingleAssociationEndFrontsidePolicy : AssociationEndFrontsidePolicy
    {

        public SingleAssociationEndFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            :base(assocEnd, owner)
        {
        }

        public override IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
        {
            return new ObjectReferencePropertyAdapter(locator, this);
        }

        public override object RetrieveMemberValue(DefaultFrontsideLocator locator)
        {
            EnsureContentsCurrent(locator);
            object current = GetCache().GetCurrentValue(locator, Feature);
            if (current == null)
                return null;
            else
                return ((DefaultFrontsideLocator) current).EnsuredLoopBack;
        }
    }
}
