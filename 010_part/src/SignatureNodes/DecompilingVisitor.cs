/*
 * Implements INodeVisitor with empty virtual methods for block, literal, body, method and record
 * nodes, so subclasses override only those they need.
 */
namespace SignatureNodes
{
	internal abstract class DecompilingVisitor : INodeVisitor
	{
		public virtual void VisitBlock(Block block)
		{}
		
		public virtual void VisitLiteral(Literal literal)
		{}
		
		public virtual void VisitBody(BodyNode body)
		{}
		
		public virtual void VisitMethod(MethodNode method)
		{}
		
		public virtual void VisitRecord(RecordNode record)
		{}
	}
}
