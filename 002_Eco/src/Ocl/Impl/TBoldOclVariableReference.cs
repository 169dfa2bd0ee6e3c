/*
 * Names a variable and links its resolved binding; clearing referenced values also clears that
 * binding's unowned value.
 */
namespace Eco.Ocl.Impl {

  public class TBoldOclVariableReference : OclNode {

    public string VariableName = string.Empty;
    public OclVariableBinding VariableBinding = null;

    public TBoldOclVariableReference() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclVariableReference(this); }

    public override void ClearReferencedValues() {
      base.ClearReferencedValues();
      if(VariableBinding != null) {
        VariableBinding.ClearReferencedValues();
      }
    }
  }
}
