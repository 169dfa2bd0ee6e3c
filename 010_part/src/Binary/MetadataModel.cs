namespace Binary
{
    /// <summary>
    /// The image a metadata root belongs to.
    /// </summary>
    public sealed class Image
    {
    }

    /// <summary>
    /// Marks a fixed-layout part of an image, such as the metadata header.
    /// </summary>
    public interface IPart
    {
    }
}

namespace Binary
{
    using System;
    using System.Collections;

    public abstract class MetadataElement
    {
    }

    public interface IMetadataElement
    {
        void Accept(MetadataVisitor aVisitor);
    }

    /// <summary>
    /// Visits a metadata root: its header, then each stream entry with its header and stream.
    /// </summary>
    public interface MetadataVisitor
    {
        void BeginVisit(MetadataRoot aRoot);
        void VisitHeader(MetadataRoot.MetadataHeader aHeader);
        void EndVisit(MetadataRoot aRoot);
        void VisitStreamEntry(StreamEntry aEntry);
        void VisitStreamHeader(StreamEntry.StreamHeader aHeader);
        void VisitBlobStream(BlobStream aStream);
        void VisitTablesStream(TablesStream aStream);
    }

    /// <summary>
    /// The stream entries of a metadata root, in the order of their headers.
    /// </summary>
    public sealed class StreamTable : IEnumerable
    {
        private readonly ArrayList fEntries = new ArrayList();

        public Int32 Count
        {
            get { return this.fEntries.Count; }
        }

        public StreamEntry this[Int32 aIndex]
        {
            get { return (StreamEntry) this.fEntries[aIndex]; }
        }

        /// <summary>
        /// The "#~" stream, or null when there is none.
        /// </summary>
        public TablesStream Tables
        {
            get
            {
                foreach (StreamEntry lEntry in this.fEntries)
                    if (lEntry.Stream is TablesStream)
                        return (TablesStream) lEntry.Stream;
                return null;
            }
        }

        public void Add(StreamEntry aEntry)
        {
            this.fEntries.Add(aEntry);
        }

        public IEnumerator GetEnumerator()
        {
            return this.fEntries.GetEnumerator();
        }

        public void Accept(MetadataVisitor aVisitor)
        {
            foreach (StreamEntry lEntry in this.fEntries)
                lEntry.Accept(aVisitor);
        }
    }

    /// <summary>
    /// A metadata stream: its name and its bytes. Creating one attaches it to its entry.
    /// </summary>
    public abstract class MetadataStream : IMetadataElement
    {
        private readonly StreamEntry fOwner;
        private readonly String fName;
        public Byte[] Data = new Byte[0];

        protected MetadataStream(StreamEntry aOwner, String aName)
        {
            this.fOwner = aOwner;
            this.fName = aName;
            aOwner.Stream = this;
            aOwner.Header.StreamName = aName;
        }

        public StreamEntry Owner
        {
            get { return this.fOwner; }
        }

        public String Name
        {
            get { return this.fName; }
        }

        /// <summary>
        /// Reads the item at aIndex: a compressed length (ECMA-335 II.24.2.4: one, two or four
        /// bytes, told apart by the top bits of the first) followed by that many bytes.
        /// </summary>
        protected Byte[] ReadBytesFromStream(UInt32 aIndex)
        {
            int lPosition = (int) aIndex;
            int lFirst = this.Data[lPosition];
            int lLength;
            if ((lFirst & 0x80) == 0)
            {
                lLength = lFirst;
                lPosition += 1;
            }
            else if ((lFirst & 0xC0) == 0x80)
            {
                lLength = ((lFirst & 0x3F) << 8) | this.Data[lPosition + 1];
                lPosition += 2;
            }
            else
            {
                lLength = ((lFirst & 0x1F) << 24) | (this.Data[lPosition + 1] << 16) | (this.Data[lPosition + 2] << 8) | this.Data[lPosition + 3];
                lPosition += 4;
            }
            Byte[] lResult = new Byte[lLength];
            Buffer.BlockCopy(this.Data, lPosition, lResult, 0, lLength);
            return lResult;
        }

        public abstract void Accept(MetadataVisitor aVisitor);
    }

    public abstract class TableNode
    {
    }

    /// <summary>
    /// A metadata table; Id is its table number, 0 to 44.
    /// </summary>
    public interface IMetadataTable
    {
        Int32 Id { get; }
        void Accept(TableVisitor aVisitor);
    }

    /// <summary>
    /// Visits the table collection, then each table, then the table's rows with GetRowVisitor.
    /// </summary>
    public interface TableVisitor
    {
        RowVisitor GetRowVisitor();
        void VisitTableCollection(TableCollection aTables);
        void EndVisitTableCollection(TableCollection aTables);
        void VisitAssemblyTable(AssemblyTable node);
        void VisitNode0(Node0 node);
        void VisitNode1(Node1 node);
        void VisitNode2(Node2 node);
        void VisitNode3(Node3 node);
        void VisitNode4(Node4 node);
        void VisitNode5(Node5 node);
        void VisitNode6(Node6 node);
        void VisitNode7(Node7 node);
        void VisitNode8(Node8 node);
        void VisitNode9(Node9 node);
        void VisitNode10(Node10 node);
        void VisitNode11(Node11 node);
        void VisitNode12(Node12 node);
        void VisitNode13(Node13 node);
        void VisitNode14(Node14 node);
        void VisitNode15(Node15 node);
        void VisitNode16(Node16 node);
        void VisitNode17(Node17 node);
        void VisitNode18(Node18 node);
        void VisitNode19(Node19 node);
        void VisitNode20(Node20 node);
        void VisitNode21(Node21 node);
        void VisitNode22(Node22 node);
        void VisitNode23(Node23 node);
        void VisitNode24(Node24 node);
        void VisitNode25(Node25 node);
        void VisitNode26(Node26 node);
        void VisitNode27(Node27 node);
        void VisitNode28(NestedClassContainer node);
        void VisitNode29(Node29 node);
        void VisitNode33(MethodContainer node);
        void VisitNode34(FieldContainer node);
        void VisitNode35(EventContainer node);
        void VisitNode36(ParamContainer node);
        void VisitNode37(PropertyContainer node);
        void VisitNode38(EventMapContainer node);
        void VisitNode39(Node39 node);
        void VisitNode40(Node40 node);
        void VisitNode41(Node41 node);
        void VisitNode42(FieldRvaContainer node);
        void VisitNode43(Node43 node);
        void VisitNode44(MethodSpecContainer node);
    }

    public interface RowVisitor
    {
        void VisitRow(TableRow aRow);
    }

    public class TableRow
    {
        /// <summary>The row's number in its table (its RID, from 1).</summary>
        public uint Index;
    }

    public class RowCollection : IEnumerable
    {
        private readonly ArrayList fRows;

        public RowCollection()
        {
            this.fRows = new ArrayList();
        }

        public RowCollection(Int32 aCapacity)
        {
            this.fRows = new ArrayList(aCapacity);
        }

        public TableRow this[Int32 aIndex]
        {
            get { return (TableRow) this.fRows[aIndex]; }
            set { this.fRows[aIndex] = value; }
        }

        public Int32 Count
        {
            get { return this.fRows.Count; }
        }

        public void Add(TableRow aRow)
        {
            this.fRows.Add(aRow);
        }

        public IEnumerator GetEnumerator()
        {
            return this.fRows.GetEnumerator();
        }

        public void Accept(RowVisitor aVisitor)
        {
            foreach (TableRow lRow in this.fRows)
                aVisitor.VisitRow(lRow);
        }
    }

    /// <summary>
    /// The metadata of one module, as a table of its streams.
    /// </summary>
    public class MetadataContainer
    {
        public StreamTable Metadata;

        public MetadataContainer(StreamTable aMetadata)
        {
            this.Metadata = aMetadata;
        }
    }

    /// <summary>
    /// Hands a visitor the metadata it reads.
    /// </summary>
    public class ContainerSource
    {
        private readonly MetadataContainer fContainer;

        public ContainerSource(MetadataContainer aContainer)
        {
            this.fContainer = aContainer;
        }

        public MetadataContainer GetContainer()
        {
            return this.fContainer;
        }
    }

    /// <summary>
    /// The row visitor of BinaryNodeVisitor. The rows it is handed carry no columns, so there is
    /// nothing in the table stream to read for them.
    /// </summary>
    internal sealed class NodeReader : RowVisitor
    {
        private readonly BinaryNodeVisitor fOwner;

        public NodeReader(BinaryNodeVisitor aOwner)
        {
            this.fOwner = aOwner;
        }

        public void VisitRow(TableRow aRow)
        {
        }
    }
}
