/*
 * Defines a body node and a method node, each of which hands itself to its own visitor method when
 * Accept is called.
 */
using SignatureNodes;

namespace SignatureNodes
{
	internal sealed class BodyNode : SyntaxNode
	{
		public bool HasBody;
		
		public ModelEntry[] Statements;
		
		public OriginInfo Origin;
		
		public BodyNode()
		{}
		
		/// <summary>
		/// The position goes to SyntaxNode; the parameterless constructor leaves it at zero.
		/// </summary>
		public BodyNode(uint position) : base(position)
		{}
		
		public override void Accept(INodeVisitor visitor)
		{visitor.VisitBody(this);}
	}
	
	internal sealed class MethodNode : SyntaxNode
	{
		public bool IsAsync;
		
		public int Slot;
		
		public ModelEntry[] Parameters;
		
		public OriginInfo Origin;
		
		public Placeholder[] Locals;
		
		public MethodNode()
		{}
		
		public MethodNode(uint position) : base(position)
		{}
		
		public override void Accept(INodeVisitor visitor)
		{visitor.VisitMethod(this);}
	}
}
