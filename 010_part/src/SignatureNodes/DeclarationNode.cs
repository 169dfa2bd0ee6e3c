/*
 * Abstract base for declaration nodes that adds visibility, slot, resolution and placeholder
 * fields to SyntaxNode, leaving Accept to subclasses such as Literal.
 */
namespace SignatureNodes
{
	internal abstract class DeclarationNode : SyntaxNode
	{
		public bool IsSelfReference;
		
		public bool IsImplicit;
		
		public Compiler.Metadata.Visibility2 Visibility;
		
		public int Slot;
		
		public Resolution Resolution;
		
		public Placeholder[] Placeholders;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public DeclarationNode()
		{}
		
		public DeclarationNode(uint position) : base(position)
		{}
	}
}
