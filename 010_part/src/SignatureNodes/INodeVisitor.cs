namespace SignatureNodes
{
	/// <summary>
	/// Visitor of the signature nodes: each node's Accept calls the one method for its kind
	/// (DecompilingVisitor implements every method empty).
	/// </summary>
	internal interface INodeVisitor
	{
		void VisitBlock(Block block);
		
		void VisitLiteral(Literal literal);
		
		void VisitBody(BodyNode body);
		
		void VisitMethod(MethodNode method);
		
		void VisitRecord(RecordNode record);
	}
	
	/// <summary>
	/// Base of the signature nodes (SyntaxNode); it holds nothing of its own.
	/// </summary>
	internal abstract class ModelElement
	{
	}
}
