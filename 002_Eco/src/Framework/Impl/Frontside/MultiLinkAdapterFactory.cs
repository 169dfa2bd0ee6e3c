/*
 * Generic factories that build list adapters typed to T behind non-generic interfaces, so a policy
 * can create them from a Type chosen at run time and get back a plain object.
 */
using Eco.ObjectRepresentation;

namespace Eco.Framework.Impl.Frontside
{
    public class FrontSideAdapterFactory<T> : IFrontsideAdapterFactory where T: class, IEcoObject
    {
        public object Make(DefaultFrontsideLocator locator, MultAssociationEndFrontsidePolicy policy)
        {
            return new FrontsideMultilinkAdapter<T>(locator, policy);
        }
    }

    public class FrontSideDerivedAdapterFactory<T> : IFrontsideDerivedAdapterFactory where T : class, IEcoObject
    {
        public object Make(DefaultFrontsideLocator locator, DerivedMemberFrontsidePolicy policy)
        {
            return new FrontsideDerivedMultilinkAdapter<T>(locator, policy);
        }
    }
}
