/*
 * Syntax node for a record made of Row values, each with its own fields, kind, volatile flag and
 * origin; Accept dispatches to VisitRecord.
 */
using SignatureNodes;
using Binary;

namespace SignatureNodes
{
	internal sealed class RecordNode : SyntaxNode
	{
		public bool IsPacked;
		
		public int FieldCount;
		
		public RecordNode.Row[] Rows;
		
		public RecordNode()
		{}
		
		public RecordNode(uint position) : base(position)
		{}
		
		public override void Accept(INodeVisitor visitor)
		{
			visitor.VisitRecord(this);
		}
		
		/// <summary>
		/// Row is a struct, so changes must go through Rows[i] directly; a local copy leaves the
		/// array unchanged.
		/// </summary>
		public struct Row
		{
			public ModelEntry[] Fields;
			
			public RowKind Kind;
			
			public bool IsVolatile;
			
			public OriginInfo Origin;
		}
	}
}
