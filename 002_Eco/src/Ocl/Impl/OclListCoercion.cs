/*
 * Wraps a single child node as its own node kind, dispatches to its own visitor method, and
 * releases its own referenced value before the child's.
 */
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;

namespace Eco.Ocl.Impl {
  public class OclListCoercion : OclNode {

    private OclNode m_Child;
    public OclNode Child { get { return m_Child; } set { m_Child = value; } }

    public OclListCoercion(OclNode child) {
      m_Child = child;
    }

    override public void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclListCoercion(this); }

    override public void ClearReferencedValues() {
      base.ClearReferencedValues();
      if (m_Child != null)
        m_Child.ClearReferencedValues();
    }

  }
}
