/*
 * Two statement-block node kinds that inherit the base block's content writing and differ only in
 * the structure type code they report: PropGetBlock for PrimaryRecord, PropSetBlock for
 * SecondaryRecord.
 */
namespace BranoMex.Prirara.PERWAPI {
  public class PrimaryRecord : StatementBlockNode {
    public PrimaryRecord(NodeType pBlockType, NodeType pStatementType) : base(pBlockType, pStatementType) {}

    internal override ushort GetStructureType() {
      return StatementBlockNode.PropGetBlock;
    }

    internal override void WriteContent(FileImage pImage, bool pOnlyStructure) {
      base.WriteContent(pImage, pOnlyStructure);
      // The zero is written after the base content, so it ends this node's output whether or not
      // pOnlyStructure is set.
      pImage.Write(0);
    }
  }

  public class SecondaryRecord : StatementBlockNode {
    public SecondaryRecord(NodeType pBlockType, NodeType pStatementType) : base(pBlockType, pStatementType) {}

    internal override ushort GetStructureType() {
      return StatementBlockNode.PropSetBlock;
    }

    internal override void WriteContent(FileImage pImage, bool pOnlyStructure) {
      base.WriteContent(pImage, pOnlyStructure);
      // The same trailing zero as PrimaryRecord, placed after the base content.
      pImage.Write(0);
    }
  }
}
