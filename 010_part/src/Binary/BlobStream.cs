/*
 * Exposes the #Blob metadata stream. The bytes stored at a heap index come back either as an array
 * or through a BinaryReader over a MemoryStream built on them, and the stream reports itself to a
 * MetadataVisitor.
 */
namespace Binary
{
    using System;
    using System.IO;

    public class BlobStream : MetadataStream
    {
        internal BlobStream(StreamEntry aOwner)
            : base(aOwner, "#Blob")
        {
        }

        public Byte[] GetBlob(UInt32 aIndex)
        {
            return this.ReadBytesFromStream(aIndex);
        }

        public BinaryReader GetBlobReader(UInt32 aIndex)
        {
            return new BinaryReader(new MemoryStream(this.GetBlob(aIndex)));
        }

        public override void Accept(MetadataVisitor aVisitor)
        {
            aVisitor.VisitBlobStream(this);
        }
    }
}
