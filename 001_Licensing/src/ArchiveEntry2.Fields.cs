using System.IO;

/// <summary>
/// Reads archive entries from a stream; each entry reads its 44-byte record through vp.
/// </summary>
internal sealed class ArchiveReader
{
    internal readonly BinaryReader vp;

    internal ArchiveReader(Stream stream)
    {
        vp = new BinaryReader(stream);
    }
}

/// <summary>
/// One 44-byte archive record: name, size, five values, two 16-bit fields and the entry kind.
/// </summary>
internal partial struct ArchiveEntry2
{
    /// <summary>The kind of an entry, stored as its last 32-bit field.</summary>
    internal enum EntryKind : uint
    {
    }

    internal ArchiveReader br;
    internal string filename;
    internal uint filesize;
    internal uint value1;
    internal uint value2;
    internal uint value3;
    internal uint value4;
    internal uint value5;
    internal ushort unknown;
    internal ushort namelen;
    internal ArchiveEntry2.EntryKind fltend;
}
