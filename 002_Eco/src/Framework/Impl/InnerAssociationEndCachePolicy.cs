/*
 * Keeps the cache for one end of an association-class link in step with the indirect association
 * at the opposite main end. When this end's stored locator changes, it reads the target held by
 * the link's other inner end. It then tells that main end's controller to drop the old pairing and
 * add the new one. Pass2 resolves both helper policies, so it must run before either set method.
 */
using Eco.UmlRt;


namespace Eco.Framework.Impl
{
	public class InnerAssociationEndCachePolicy : DirectSingleAssociationEndCachePolicy
	{
		IIndirectController m_OtherEndMainPolicy = null;
		public InnerAssociationEndCachePolicy m_OhterInnerPolicy = null;

		public InnerAssociationEndCachePolicy( ClassCachePolicy owner, IAssociationEnd associationEnd, int memberContentIndex, int flagIndex )
					: base( owner, associationEnd, memberContentIndex, flagIndex )
		{
		}

		CacheLocator GetOtherOuterLocator( CacheLocator owningObject )
		{
			return m_OhterInnerPolicy.GetContentsAsLocator( owningObject );
		}

		public override void Pass2()
		{
			base.Pass2();
			m_OhterInnerPolicy = (InnerAssociationEndCachePolicy)Owner.GetMemberPolicy( MainOppositeEnd.AssociationClassEndPointingAway );
			m_OtherEndMainPolicy = (IIndirectController)OwningCache.GetMemberPolicy( MainOppositeEnd.OppositeEnd );
		}

		public override void SetCurrentAndFetchedValue( object value, CacheLocator owningObject )
		{
			// Read the old target before the base call overwrites it, so its stale pairing can
			// still be removed.
			CacheLocator oldpointingTo = GetContentsAsLocator( owningObject );
			base.SetCurrentAndFetchedValue( value, owningObject );
			CacheLocator otherOuterLocator = GetOtherOuterLocator( owningObject );
			// With no other end set on the link yet, there is no indirect pair to adjust.
			if ( otherOuterLocator == null )
				return;

			if( oldpointingTo != null )
				m_OtherEndMainPolicy.AdjustIndirectRemove( oldpointingTo, otherOuterLocator );
			if ( value != null )
				m_OtherEndMainPolicy.AdjustIndirectAdd( (CacheLocator)value, otherOuterLocator );
		}

		public override void SetLocator_Current(CacheLocator newLocator, CacheLocator owningObject)
		{
			CacheLocator otherOuterLocator = GetOtherOuterLocator( owningObject );
			CacheLocator oldLocator = GetContentsAsLocator(owningObject);
			base.SetLocator_Current(newLocator, owningObject);
			if ( otherOuterLocator == null )
				return;
			if ( newLocator != null )
			{
				m_OtherEndMainPolicy.AdjustIndirectAdd( newLocator, otherOuterLocator );
			}
			else
			{ // the delete case
				// When the end is cleared, PreChange is called on the other end before its entry
				// for the old target is removed.
				m_OtherEndMainPolicy.PreChange( otherOuterLocator );
				m_OtherEndMainPolicy.AdjustIndirectRemove( oldLocator, otherOuterLocator );
			}
		}
	}
}
