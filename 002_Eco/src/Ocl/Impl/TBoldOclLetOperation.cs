namespace Eco.Ocl.Impl
{
    /// <summary>
    /// "let variable = value in expression": binds variableBinding to variableValue while the one
    /// argument (the expression) is checked and evaluated.
    /// </summary>
    public class TBoldOclLetOperation : OclOperation
    {
        public OclVariableBinding variableBinding = null;
        public OclNode variableValue = null;

        public TBoldOclLetOperation() : base() { }

        public override void ClearReferencedValues()
        {
            base.ClearReferencedValues();
            if (variableBinding != null)
                variableBinding.ClearReferencedValues();
            if (variableValue != null)
                variableValue.ClearReferencedValues();
        }
    }
}
