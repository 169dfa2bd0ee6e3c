/*
 * Models the header fields of the #~ tables stream and the TableCollection that holds its tables.
 * HasTable reads presence from ValidMask. Accept visits only the stream itself, not its tables.
 */
namespace Binary
{
    using System;

    public class TablesStream : MetadataStream
    {
        public const Int32 TableCount = 45;

        public UInt32 Reserved;
        public Byte MajorVersion;
        public Byte MinorVersion;
        public Byte HeapSizes;
        public Byte Reserved2;
        public Int64 ValidMask;
        public Int64 SortedMask;
        private TableCollection fTables;

        public TableCollection Tables
        {
            get { return this.fTables; }
            set { this.fTables = value; }
        }

        public IMetadataTable this[Int32 aIndex]
        {
            // Goes through Tables, which this class never assigns, so Tables must be set before
            // the indexer is used.
            get { return this.fTables[aIndex]; }
            set { this.fTables[aIndex] = value; }
        }

        internal TablesStream(StreamEntry aOwner)
            : base(aOwner, "#~")
        {
        }

        public Boolean HasTable(Int32 aIndex)
        {
            // Bit n of ValidMask marks table n present. For aIndex 32 the test mask is 1L << 32 =
            // 0x100000000, and the 64-bit operand keeps indexes up to 63 from wrapping.
            return (this.ValidMask & (1L << aIndex)) != 0L;
        }

        public override void Accept(MetadataVisitor aVisitor)
        {
            aVisitor.VisitTablesStream(this);
        }
    }
}
