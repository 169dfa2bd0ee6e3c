using System;
using Eco.Cache;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside {
	using Eco.UmlRt;
	using Eco.Services;

	/// <summary>
	/// Used when navigating from an Inner Role of a Link object to the End Object 
	/// through a Direct Association whose Inner Role is FromInner or ToInner.
	/// </summary>	
	public class InnerLinkFrontsidePolicy : SingleAssociationEndFrontsidePolicy
	{
		public InnerLinkFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
			: base(assocEnd, owner)
		{
		}

        /// <summary>
        /// Writes only this side of the link. The opposite end is not updated here.
        /// </summary>
        public override void ApplyMemberValue(Locator locator, object value, bool callerStateMachine)
		{
            Locator newValue = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, newValue, cache);

			EnsureContentsCurrent(locator);
            Locator currentValue = (Locator) cache.GetCurrentValue(locator, Feature);
            if (object.Equals(newValue, currentValue))
                return;
            cache.SetCurrentValue(locator, Feature, newValue);
            EndModify(locator);
		}
        /// <summary>
        /// Always reports read-only, even though ApplyMemberValue itself does not check it.
        /// </summary>
        public override bool GetIsReadOnly (Locator locator)
        {
            return true;
        }
	}
}
