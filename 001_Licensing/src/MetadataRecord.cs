using System.IO;

/// <summary>
/// One exception-handling clause of a method body (ECMA-335 II.25.4.6), read from its small or fat
/// form.
/// </summary>
internal sealed class MetadataRecord
{
    /// <summary>Clause kind 0: a typed catch, whose class token names the caught type.</summary>
    internal const uint TypedCatch = 0;

    internal readonly uint Flags;
    internal readonly uint ClassToken;

    internal MetadataRecord(BinaryReader reader, bool fat)
    {
        Flags = fat ? reader.ReadUInt32() : reader.ReadUInt16();
        // The try and handler ranges: offset and length of each.
        reader.ReadBytes(fat ? 16 : 6);
        ClassToken = reader.ReadUInt32();
    }
}
