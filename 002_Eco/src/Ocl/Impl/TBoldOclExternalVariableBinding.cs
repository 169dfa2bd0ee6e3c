using Eco.ObjectRepresentation;

namespace Eco.Ocl.Impl
{
    /// <summary>A variable binding for a variable the caller passes in with the expression.</summary>
    public class TBoldOclExternalVariableBinding : OclVariableBinding
    {
        public IExternalVariable Variable = null;

        public TBoldOclExternalVariableBinding() : base() { }
    }
}
