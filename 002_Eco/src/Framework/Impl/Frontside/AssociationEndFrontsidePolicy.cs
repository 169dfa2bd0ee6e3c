/*
 * Holds the front-side policy for one association end, with the end and its opposite fixed at
 * construction. The fetch strategy comes from the end's LinkFetchStrategy, and the opposite end's
 * policy is looked up once and kept.
 */
using Eco.Support;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;


namespace Eco.Framework.Impl.Frontside
{
    public abstract class AssociationEndFrontsidePolicy : MemberFrontsidePolicy
    {
        #region Constructor(s)
        public AssociationEndFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner)
            : base(assocEnd, owner)
        {
            AssociationEnd = assocEnd;
            OppositeEnd = AssociationEnd.OppositeEnd;
        }
        #endregion

        #region Private and protected methods
        public override IStructuralFeature Feature
        {
            get
            {
                return AssociationEnd;
            }
        }

        protected override FetchStrategy EffectiveFetchStrategy
        {
            get
            {
                // Default falls back to the strategy of Owner.Owner; any value outside the three
                // named cases is treated as IdsOnly.
                switch (AssociationEnd.LinkFetchStrategy)
                {
                    case LinkFetchStrategy.Default:
                        return Owner.Owner.FetchStrategy;
                    case LinkFetchStrategy.IdsOnly:
                        return FetchStrategy.IdsOnly;
                    case LinkFetchStrategy.FetchObjects:
                        return FetchStrategy.FetchObjects;
                    default:
                        return FetchStrategy.IdsOnly;
                }
            }
        }
        #endregion

        #region Internal methods

        private MemberFrontsidePolicy m_OppositeEndPolicy = null;

        protected MemberFrontsidePolicy GetOppositeEndPolicy()
        {
            // The opposite end's policy sits on the class policy of this end's type, at the
            // opposite end's index in AllStructuralFeatures; it is resolved on first use and
            // reused after that.
            if (m_OppositeEndPolicy == null)
            {
                m_OppositeEndPolicy = Owner.Owner.GetClassPolicy((IClass)AssociationEnd.Type_).GetMemberPolicy(OppositeEnd.IndexInAllStructuralFeatures);
            }
            return m_OppositeEndPolicy;
        }

        public IAssociationEnd AssociationEnd { get; private set; }

        protected IAssociationEnd OppositeEnd { get; private set; }
        #endregion
    }
}
