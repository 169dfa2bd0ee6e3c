/*
 * A mutable generic parameter symbol, owned by either a type or a method. Its number, reference
 * flag, empty-constructor flag, variance and constraints are set through methods after
 * construction. HasMethodScope is taken from whichever owner is present. Constraints are kept in
 * insertion order, and HasConstraint matches them with OverloadResolver.Compare, not reference
 * equality.
 */
namespace BranoMex.Prirara.Compiler
{
    using CoreModel;

    public partial class GenericParam : GenericParameterSymbol
    {
        private TypeReference fOwnerType;
        private MethodSymbol fOwnerMethod;
        private int fParameterNo;
        private bool fReference;
        private bool fEmptyPublicCtors;
        private GenericVariance fVariance;
        private System.Collections.Generic.List<TypeReference> fConstraints = new System.Collections.Generic.List<TypeReference>();

        /// <summary>
        /// The constructor may set both owners, while each SetOwner overload leaves only one of
        /// them set.
        /// </summary>
        public GenericParam(TypeReference aType, MethodSymbol aMethod, object aSender, OverloadResolver aContext)
            : base(aSender, aContext)
        {
            this.fOwnerType = aType;
            this.fOwnerMethod = aMethod;
        }

        #region Properties

        public override bool IsPublic { get { return true; } }
        public override bool HasMethodScope
        {
            get
            {
                // A type owner wins over a method owner, and with neither set the parameter
                // reports no method scope.
                if (this.fOwnerType == null)
                {
                    if (this.fOwnerMethod == null)
                        return false;
                    return this.fOwnerMethod.HasMethodScope;
                }
                return this.fOwnerType.HasMethodScope;
            }
        }
        public override TypeReference OwnerType { get { return this.fOwnerType; } }
        public override MethodSymbol OwnerMethod { get { return this.fOwnerMethod; } }
        public void SetOwner(MethodSymbol aMethod)
        {
            // Clearing the type owner first keeps HasMethodScope from consulting a stale type
            // owner.
            this.fOwnerType = null;
            this.fOwnerMethod = aMethod;
        }
        public void SetOwner(TypeReference aType)
        {
            // Clearing the method owner keeps OwnerMethod from reporting a previous owner once a
            // type owns the parameter.
            this.fOwnerMethod = null;
            this.fOwnerType = aType;
        }
        public override int ParameterNo { get { return this.fParameterNo; } }
        public void SetParameterNo(int aValue)
        {
            this.fParameterNo = aValue;
        }

        public override bool IsReference { get { return this.fReference; } }
        public void SetIsReference(bool aValue)
        {
            this.fReference = aValue;
        }

        public override bool EmptyPublicCtors { get { return this.fEmptyPublicCtors; } }
        public void SetEmptyPublicCtors(bool aValue)
        {
            this.fEmptyPublicCtors = aValue;
        }

        public override GenericVariance Variance { get { return this.fVariance; } }
        public void SetVariance(GenericVariance aValue)
        {
            this.fVariance = aValue;
        }

        #endregion

        #region Methods

        public override int ConstraintCount
        {
            get { return this.fConstraints.Count; }
        }

        public override TypeReference GetConstraint(int index)
        {
            // An index outside 0 to ConstraintCount - 1 throws ArgumentOutOfRangeException from
            // the list.
            return this.fConstraints[index];
        }

        public void SetConstraintAt(int index, TypeReference aBaseType)
        {
            // Replaces only an existing position, because the list indexer does not grow the list.
            this.fConstraints[index] = aBaseType;
        }

        public void AddConstraint(TypeReference aBaseType)
        {
            this.fConstraints.Add(aBaseType);
        }

        public void RemoveConstraintAt(int aIndex)
        {
            this.fConstraints.RemoveAt(aIndex);
        }

        public void RemoveConstraint(TypeReference aTypeToRemove)
        {
            // Removes only the first constraint equal to aTypeToRemove under the list's default
            // equality, and does nothing when none matches.
            this.fConstraints.Remove(aTypeToRemove);
        }

        /// <summary>
        /// Gives an unset Wrapped the context's FObjectTypeDef. An existing Wrapped is left alone.
        /// </summary>
        public void EnsureBase()
        {
            if (this.Wrapped == null)
                this.Wrapped = this.ModuleContext.FObjectTypeDef;
        }

        public bool HasConstraint(TypeReference aRestriction)
        {
            foreach (var lConstraint in this.fConstraints)
                if (OverloadResolver.Compare(aRestriction, lConstraint, false))
                    return true;
            return false;
        }

        #endregion
    }
}
