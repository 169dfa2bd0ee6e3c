namespace Eco.Ocl.Impl
{
    /// <summary>
    /// Visitor over the OCL syntax tree: each node's AcceptVisitor calls the Visit method for its
    /// own class. The methods here do nothing and visit no children; a visitor overrides the ones
    /// it needs and walks the children itself.
    /// </summary>
    public abstract class OclVisitor
    {
        public virtual void VisitTBoldOclNode(OclNode N) { }
        public virtual void VisitTBoldOclLiteral(TBoldOclLiteral N) { }
        public virtual void VisitTBoldOclCollectionLiteral(TBoldOClCollectionLiteral N) { }
        public virtual void VisitTBoldOclNumericLiteral(TBoldOclNumericLiteral N) { }
        public virtual void VisitTBoldOclIntLiteral(TBoldOclIntLiteral N) { }
        public virtual void VisitTBoldOclStrLiteral(TBoldOclStrLiteral N) { }
        public virtual void VisitTBoldOclMomentLiteral(TBoldOclMomentLiteral N) { }
        public virtual void VisitTBoldOclDateLiteral(TBoldOclDateLiteral N) { }
        public virtual void VisitTBoldOclTimeLiteral(TBoldOclTimeLiteral N) { }
        public virtual void VisitTBoldOclNamedEnumLiteral(TBoldOclNamedEnumLiteral N) { }
        public virtual void VisitTBoldOclTypedEnumLiteral(TBoldOclTypedEnumLiteral N) { }
        public virtual void VisitTBoldOclOperation(OclOperation N) { }
        public virtual void VisitTBoldOclIteration(TBoldOclIteration N) { }
        public virtual void VisitTBoldOclMember(TBoldOclMember N) { }
        public virtual void VisitTBoldOclTypeNode(OclTypeNode N) { }
        public virtual void VisitTBoldOclVariableBinding(OclVariableBinding N) { }
        public virtual void VisitTBoldOclVariableReference(TBoldOclVariableReference N) { }
        public virtual void VisitTBoldOclListCoercion(OclListCoercion N) { }
    }
}
