/*
 * A member access on the node MemberOf, naming a structural feature, with an optional qualifier
 * list.
 */
using Eco.UmlRt;

namespace Eco.Ocl.Impl {
  public class TBoldOclMember : OclNode {

    private OclNode fMemberOf = null;
    public OclNode MemberOf { get { return fMemberOf; } set { fMemberOf = value; } }
    public string MemberName = string.Empty;
    public OclTypeImpl MemberType = null;    // do not own
    public TBoldOclNodeList Qualifier = null; // do own
    public IStructuralFeature MemberMeta = null; // ref, do not own

    public TBoldOclMember() { }

    /// <summary>
    /// Read-only when reached through a list-typed owner, when qualified, when derived without
    /// reverse derivation, or when its save action is DbAssign.
    /// </summary>
    public override bool IsReadOnly {
      get {
        bool B;
        IStructuralFeature M = MemberMeta;
        B = (MemberOf.OclType.IsListType() || Qualifier != null || (M.IsDerived && !M.IsReverseDerived)) || M.SaveAction == SaveAction.DbAssign;
        return B;
      }
    }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclMember(this); }

    public override string ModelName {
      get {
        string Result = MemberName;
        return Result;
      }
    }

    /// <summary>
    /// Clears this node's unowned value, then the owner expression's.
    /// </summary>
    public override void ClearReferencedValues() {
      base.ClearReferencedValues();
      if (MemberOf != null) {
        MemberOf.ClearReferencedValues();
      }
    }

  }
}
