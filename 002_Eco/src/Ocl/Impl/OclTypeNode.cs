/*
 * Holds a type name, fixed at construction, and dispatches to the visitor's type-node method.
 */
namespace Eco.Ocl.Impl {

  public class OclTypeNode : OclNode {
    private readonly string m_TypeName = string.Empty;
    public OclTypeNode(string typeName) {
      m_TypeName = typeName;
    }

    public string TypeName => m_TypeName;

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclTypeNode(this); }


  }
}
