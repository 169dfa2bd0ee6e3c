/*
 * Abstract root of the signature nodes: it holds Flags and a Position that defaults to zero, and
 * each subclass must supply Accept.
 */
namespace SignatureNodes
{
	internal abstract class SyntaxNode : ModelElement
	{
		public byte Flags;
		
		public uint Position;
		
		public abstract void Accept(INodeVisitor visitor);
		
		public SyntaxNode(uint position)
		{
			Position = position;
		}
		
		public SyntaxNode()
		{
			Position = 0u;
		}
	}
}
