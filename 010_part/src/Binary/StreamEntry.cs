/*
 * Pairs a metadata stream header (offset, size, name) with the parsed MetadataStream it describes.
 * A visitor sees the entry, then the header, then the stream when one is attached. The name
 * constants are the standard CLI stream names, with #~ for the compressed table stream and #- for
 * its uncompressed form.
 */
namespace Binary
{
    using System;

    public class StreamEntry : IMetadataElement
    {
        public const String StringsStreamName = "#Strings";
        public const String TablesStreamName = "#~";
        public const String UncompressedTablesStreamName = "#-";
        public const String BlobStreamName = "#Blob";
        public const String GuidStreamName = "#GUID";
        public const String UserStringsStreamName = "#US";

        private StreamEntry.StreamHeader fHeader;
        private MetadataStream fStream;

        public StreamEntry.StreamHeader Header
        {
            get { return this.fHeader; }
            set { this.fHeader = value; }
        }

        public MetadataStream Stream
        {
            get { return this.fStream; }
            set { this.fStream = value; }
        }

        internal StreamEntry()
        {
            // The header gets a back-reference to this entry, so Header is set from construction
            // on and changes only through its setter.
            this.fHeader = new StreamEntry.StreamHeader(this);
        }

        public void Accept(MetadataVisitor aVisitor)
        {
            aVisitor.VisitStreamEntry(this);
            this.fHeader.Accept(aVisitor);
            // Stream stays null until something assigns it, so a visitor sees only the entry and
            // header until then.
            if (this.fStream != null)
                this.fStream.Accept(aVisitor);
        }

        public class StreamHeader : IMetadataElement
        {
            public UInt32 Offset;
            public UInt32 Size;
            public String StreamName;
            private StreamEntry fOwner;

            public StreamEntry Owner
            {
                get { return this.fOwner; }
            }

            internal StreamHeader(StreamEntry aOwner)
            {
                // The owner is fixed here and has no setter, so a header stays tied to the entry
                // that created it.
                this.fOwner = aOwner;
            }

            public void Accept(MetadataVisitor aVisitor)
            {
                aVisitor.VisitStreamHeader(this);
            }
        }
    }
}
