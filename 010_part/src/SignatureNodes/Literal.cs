/*
 * A declaration node carrying an Index that dispatches to VisitLiteral.
 */
namespace SignatureNodes
{
	internal class Literal : DeclarationNode
	{
		public int Index;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public Literal() : this(0u)
		{
		}
		
		public Literal(uint position) : base(position)
		{
			// Index starts at -1 in both constructors, because the parameterless one chains here.
			Index = -1;
		}
		
		public override void Accept(INodeVisitor visitor)
		{
			visitor.VisitLiteral(this);
		}
	}
}
