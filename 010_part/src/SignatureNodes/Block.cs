/*
 * A Literal carrying an integer Level; the parameterless constructor passes position zero, and
 * Accept dispatches to VisitBlock.
 */
namespace SignatureNodes
{
	internal sealed class Block : Literal
	{
		public int Level;
		
		public Block() : this(0u)
		{
		}
		
		public Block(uint position) : base(position)
		{
		}
		
		public override void Accept(INodeVisitor visitor)
		{
			visitor.VisitBlock(this);
		}
	}
}
