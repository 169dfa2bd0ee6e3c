/*
 * Writes a single-valued association end whose links are kept as association-class objects.
 * Changing the value deletes the existing link object. If the opposite end is also single-valued,
 * it is told to drop the new target's current link. A new link object is then created through the
 * association class's policy. EndModify is signalled on the old target, the new target and the
 * owner. The three ends involved are read once in the constructor, and the association class
 * policy is looked up on first use.
 */
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside
{
    public sealed class IndirectSingleFrontsidePolicy : SingleAssociationEndFrontsidePolicy
    {
        private readonly IAssociationEnd m_EndPointingToAssociationClass;
        private readonly IAssociationEnd m_AssociationClassEndPointingHere;
        private readonly IAssociationEnd m_AssociationClassEndPointingAway;
		
		public override void ApplyMemberValue(Locator locator, object value, bool CallerStateMachine)
        {
            Locator newValue = FrontsideUtils.GetLocatorFromFrontendObject(value);
            MemberFrontsidePolicy opol = GetOppositeEndPolicy();
            ICache cache = GetCache();

			EnsureContentsCurrent(locator);
            Locator currentValue = (Locator) cache.GetCurrentValue(locator, Feature);
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, newValue, cache);
            // Uses a reference comparison; assigning the current target returns before the
            // read-only check.
            if (newValue == currentValue) return;

			if (GetIsReadOnly(locator)) ThrowException("ApplyMemberValue");
			if (currentValue != null) {
                // The link object is reached through the end pointing to the association class,
                // and deleting it removes the old link.
                Locator myEnd = (Locator) cache.GetCurrentValue(locator, m_EndPointingToAssociationClass);
                ((DefaultFrontsideLocator) myEnd).Delete();
                opol.EndModify(currentValue);
			}
            if (newValue != null){
				// Passing null to a single-valued opposite end clears any link the new target
				// already has before the new link object is made.
				if (opol is SingleAssociationEndFrontsidePolicy)
					opol.ApplyMemberValue(newValue, null, false);			
				GetAssociationClassPolicy().CreateNewLinkObject(locator, m_AssociationClassEndPointingHere, newValue, m_AssociationClassEndPointingAway);
				opol.EndModify(newValue);
			}
			EndModify(locator);
		}

        /// <summary>
        /// Left null until GetAssociationClassPolicy first resolves it.
        /// </summary>
        private ClassFrontsidePolicy m_AssociationClassPolicy = null;

		public IndirectSingleFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner):base(assocEnd,owner)
		{
			this.m_EndPointingToAssociationClass = assocEnd.EndPointingToAssociationClass;
			this.m_AssociationClassEndPointingHere = this.AssociationEnd.AssociationClassEndPointingHere;
			this.m_AssociationClassEndPointingAway = this.AssociationEnd.AssociationClassEndPointingAway;
		}

		/// <summary>
		/// Resolves the class policy for the class that owns the association-class end pointing
		/// here, and caches it after the first call.
		/// </summary>
		private ClassFrontsidePolicy GetAssociationClassPolicy()
		{
			if (m_AssociationClassPolicy == null)
				m_AssociationClassPolicy = Owner.Owner.GetClassPolicy((IClass)this.m_AssociationClassEndPointingHere.Owner);
			return m_AssociationClassPolicy;
		}
    }
}
