using System.IO;

/// <summary>
/// One entry of a resource directory blob: a type definition token of the source module and its
/// flags. The type is looked up by name in the target module; the entry needs a fixup when it
/// stands there under another token, and is written back with that token.
/// </summary>
internal sealed class NameResolver
{
    private readonly uint token;
    private readonly uint resolved;
    private uint flags;

    internal NameResolver(DataReader source, DataReader target, BinaryReader reader)
    {
        token = reader.ReadUInt32();
        flags = reader.ReadUInt32();
        resolved = token;
        uint rid = token & 0xFFFFFF;
        if ((token >> 24) == DataReader.TypeDefTable && rid >= 1 && rid <= source.GetEntryCount(DataReader.TypeDefTable))
        {
            string name = source.GetEntryName(rid);
            foreach (EntryRecord row in (EntryRecord[])target.GetEntries(DataReader.TypeDefTable))
            {
                if (row.Name == name)
                {
                    resolved = (uint)row.Token;
                    break;
                }
            }
        }
    }

    internal bool NeedsFixup()
    {
        return resolved != token;
    }

    /// <summary>
    /// Sets the given flag bits; true when one of them was not set yet.
    /// </summary>
    internal bool ApplyFlags(uint flags)
    {
        if ((this.flags & flags) == flags)
        {
            return false;
        }
        this.flags |= flags;
        return true;
    }

    internal void WriteToFile(BinaryWriter writer)
    {
        writer.Write(resolved);
        writer.Write(flags);
    }
}
