/*
 * Writes a one-to-one association end whose link is held in this feature. Before the owner is
 * pointed at a new target, any other object that currently reaches that target through this same
 * feature is set to null. As a result, a target is held by at most one owner. Every object whose
 * cached value changes is first checked for read-only and then gets EndModify.
 */
using System;
using Eco.Cache;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {
    public class DirectSingleSingleEmbeddedFrontsidePolicy : SingleAssociationEndFrontsidePolicy
    {
        public DirectSingleSingleEmbeddedFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
        }

        public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
        {
            Locator newValue = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, newValue, cache);

			EnsureContentsCurrent(locator);
            if (object.Equals(newValue, cache.GetCurrentValue(locator, Feature)))
                return;

			// The read-only check comes after the equality test, so re-assigning the current value
			// succeeds even on a read-only object.
			if (GetIsReadOnly(locator)) ThrowException("ApplyMemberValue");
			
            if (newValue != null)
            {
                GetOppositeEndPolicy().EnsureContentsCurrent(newValue);
                // The target's opposite end names the object now linked to it. For example, if A
                // holds B and C is assigned B, A's feature becomes null before C's becomes B.
                Locator newValueCurVal = (Locator) cache.GetCurrentValue(newValue, OppositeEnd);
                if (newValueCurVal != null)
                {
					if (GetIsReadOnly(newValueCurVal)) ThrowException("ApplyMemberValue");
                    cache.SetCurrentValue(newValueCurVal, Feature, null);
                    EndModify(newValueCurVal);
                }
            }
            cache.SetCurrentValue(locator, Feature, newValue);
            EndModify(locator);
        }
    }
}
