/*
 * Operation call nodes with an owned argument list, a resolved symbol and layout data for weight,
 * depth and parentheses; the iteration subclass adds a loop variable.
 */
namespace Eco.Ocl.Impl {


  public class OclOperation : OclNode {

    private TBoldOclNodeList fArgs = null;
    public TBoldOclNodeList Args => fArgs;

    private int fWeight = 0;
    public int Weight { get { return fWeight; } set { fWeight = value; } }

    private int fDepth = 0;
    public int Depth { get { return fDepth; } set { fDepth = value; } }

    private bool fForceParenthesis = false;
    public bool ForceParenthesis { get { return fForceParenthesis; } set { fForceParenthesis = value; } }

    public TBoldOCLIteratorSpecifier IteratorSpecifier;

    public Eco.Ocl.Support.IOclOperation Symbol = null;
    public string OperationName = string.Empty;

    public OclOperation() : base() {
      fArgs = new TBoldOclNodeList();
    }

    /// <summary>
    /// Gathers each argument's IsReadOnly into an array in argument order and passes it to Symbol.
    /// For two arguments that are read-only and writable, it passes {true, false}. IsConstant makes
    /// the result true whatever Symbol says.
    /// </summary>
    public override bool IsReadOnly {
      get {
        bool B;
        bool[] C = new bool[Args.Count()];
        for (int i = 0; i < Args.Count(); i++) {
          C[i] = Args[i].IsReadOnly;
        }
        B = IsConstant || Symbol.ResultIsReadOnly(C);
        return B;
      }
    }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclOperation(this); }

    /// <summary>
    /// Releases this node's unowned value, then asks every argument to do the same.
    /// </summary>
    public override void ClearReferencedValues() {
      base.ClearReferencedValues();
      if (Args != null) {
        Args.ClearReferencedValues();
      }
    }
  }


  public class TBoldOclIteration : OclOperation {

    public OclVariableBinding LoopVar = null; // not owned

    public TBoldOclIteration() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclIteration(this); }

    /// <summary>
    /// The loop variable is not owned, yet its referenced values are still released along with this
    /// node's own.
    /// </summary>
    public override void ClearReferencedValues() {
      base.ClearReferencedValues();
      if (LoopVar != null) {
        LoopVar.ClearReferencedValues();
      }
    }

    
  }

}
