/*
 * Writes a one-to-one association end by changing the opposite end's cache slots rather than this
 * object's own. The old target's back-reference is cleared and the new target's back-reference is
 * set to the owner. Each of these changes is checked for read-only and followed by the opposite
 * policy's EndModify.
 */
using System;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {

    public class DirectSingleSingleNonembeddedFrontsidePolicy : SingleAssociationEndFrontsidePolicy
    {
        public DirectSingleSingleNonembeddedFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
        }

        public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
        {
            Locator newValue = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, newValue, cache);

			EnsureContentsCurrent(locator);
            Locator currentValue = (Locator) cache.GetCurrentValue(locator, Feature);
            if (object.Equals(newValue, currentValue))
                return;
            if (GetIsReadOnly(locator)) ThrowException("ApplyMemberValue");
            MemberFrontsidePolicy opol = GetOppositeEndPolicy();
			// The old target must be writable on its own side before its back-reference to this
			// owner is dropped.
			if (currentValue != null) 
			{
				if (opol.GetIsReadOnly(currentValue)) ThrowException("ApplyMemberValue");
				cache.SetCurrentValue(currentValue, OppositeEnd, null);
				opol.EndModify(currentValue);
			}
            // For null, only the unlinking above happens. Otherwise the new target's opposite end
            // is pointed at this owner.
            if (newValue != null) 
            {
				if (opol.GetIsReadOnly(newValue)) ThrowException("ApplyMemberValue");
                cache.SetCurrentValue(newValue, OppositeEnd, locator);
                opol.EndModify(newValue);
            }
        }
    }
}
