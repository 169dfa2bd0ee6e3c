/*
 * A sealed variant of the link-object multi-link policy that adds nothing; every edit uses the
 * inherited code.
 */
using Eco.Cache;
using Eco.UmlRt;
using Eco.Handles;

namespace Eco.Framework.Impl.Frontside
{
    public sealed class MultiMultiFrontsidePolicy : IndirectMultiFrontsidePolicy
    {
        public MultiMultiFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner) : base(assocEnd, owner)
        {
            
        }
    }
}
