/*
 * Presents the metadata table numbered 32 as a list of AssemblyRow entries held in a
 * RowCollection. A TableVisitor visits the table first and then its rows.
 */
namespace Binary
{
    using System;

    public sealed class AssemblyTable : TableNode, IMetadataTable
    {
        public const Int32 TableNumber = 32;

        private RowCollection fRows;

        public AssemblyRow this[Int32 aIndex]
        {
            // The as cast yields null for a row that is not an AssemblyRow instead of throwing.
            get { return this.fRows[aIndex] as AssemblyRow; }
            set { this.fRows[aIndex] = value; }
        }

        public RowCollection Rows
        {
            get { return this.fRows; }
            set { this.fRows = value; }
        }

        public Int32 Id
        {
            get { return 32; }
        }

        internal AssemblyTable()
        {
        }

        public void Accept(TableVisitor aVisitor)
        {
            aVisitor.VisitAssemblyTable(this);
            // Rows must be assigned before Accept, because the constructor leaves fRows null.
            this.Rows.Accept(aVisitor.GetRowVisitor());
        }
    }
}
