/*
 * Writes a single-valued association end whose opposite end is many-valued. The new target is
 * stored only in this object's cache slot, and the change is then announced through EndModify.
 */
using System;
using Eco.UmlRt;
using Eco.Cache;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {
    public class DirectSingleMultiFrontsidePolicy : SingleAssociationEndFrontsidePolicy
	{
        public DirectSingleMultiFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
        }

		public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
        {
            Locator newValue = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, newValue, cache);

			EnsureContentsCurrent(locator);
            // Assigning the value that is already cached does nothing, so it raises no read-only
            // error and sends no change notice.
            if (object.Equals(newValue, cache.GetCurrentValue(locator, Feature)))
                return;

            if (GetIsReadOnly(locator)) {
                ThrowException("ApplyMemberValue");
            }

			// When the opposite many-valued end is ordered, the target's side is brought current
			// before the link is stored.
			if (newValue != null && OppositeEnd.Ordering == OrderingKind.Ordered)
                GetOppositeEndPolicy().EnsureContentsCurrent(newValue);

            cache.SetCurrentValue(locator, Feature, newValue);
            EndModify(locator);
        }


	}
}
