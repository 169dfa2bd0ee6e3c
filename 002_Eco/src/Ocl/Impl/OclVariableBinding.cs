/*
 * Node that names a variable. OclEnvironment.Lookup finds bindings by comparing VariableName with
 * ==, which is case-sensitive. Subscribe does nothing unless a subclass overrides it.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Subscription;

namespace Eco.Ocl.Impl {
  public class OclVariableBinding : OclNode {

    private string m_VariableName = string.Empty;
    public string VariableName {
      get { return m_VariableName; }
      set { m_VariableName = value; }
    }

    public OclVariableBinding() {}

    override public void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclVariableBinding(this); }

    virtual public void Subscribe(ISubscriber subscriber) {
    }

  }
}
