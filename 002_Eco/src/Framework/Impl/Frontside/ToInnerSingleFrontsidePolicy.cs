/*
 * Makes this kind of end unwritable: any assignment raises InvalidOperationException, while reads
 * use the inherited single-end behaviour.
 */
using System;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {
    public class ToInnerSingleFrontsidePolicy : SingleAssociationEndFrontsidePolicy
	{
        public ToInnerSingleFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
        }

		public override void ApplyMemberValue(Cache.Locator locator, object value, bool CallerStateMachine)
		{
			throw new InvalidOperationException("End of link object is read-only");
		}
	}
}
