using System.Collections;
using System.IO;

/// <summary>
/// Where a value was read from: a named block of a module's data, at an offset.
/// </summary>
internal sealed class ConfigOrigin
{
    private readonly DataReader file;
    private readonly string name;
    private readonly byte[] data;
    private readonly int offset;

    public ConfigOrigin(DataReader file, string name, byte[] data, int offset)
    {
        this.file = file;
        this.name = name;
        this.data = data;
        this.offset = offset;
    }

    public DataReader File
    {
        get { return file; }
    }

    public byte[] Data
    {
        get { return data; }
    }

    public int Offset
    {
        get { return offset; }
    }

    /// <summary>
    /// Reads a method body at the offset (ECMA-335 II.25.4): a tiny header has no sections; a fat
    /// header may be followed, after the code, by exception-handling sections. Gives every clause in
    /// order and the clauses of each section.
    /// </summary>
    public void ReadHeaders(out MetadataRecord[] clauses, out MetadataRecord[][] sections)
    {
        ArrayList all = new ArrayList();
        ArrayList bySection = new ArrayList();
        BinaryReader reader = new BinaryReader(new MemoryStream(data));
        reader.BaseStream.Position = offset;
        ushort header = reader.ReadUInt16();
        if ((header & 3) == 3 && (header & 8) != 0)
        {
            reader.ReadUInt16();
            uint codeSize = reader.ReadUInt32();
            long position = offset + (header >> 12) * 4 + codeSize;
            bool more = true;
            while (more)
            {
                reader.BaseStream.Position = (position + 3) & ~3L;
                byte kind = reader.ReadByte();
                bool fat = (kind & 0x40) != 0;
                int size = fat ? reader.ReadUInt16() | (reader.ReadByte() << 16) : reader.ReadByte();
                if (!fat)
                {
                    reader.ReadUInt16();
                }
                int count = (size - 4) / (fat ? 24 : 12);
                MetadataRecord[] section = new MetadataRecord[count];
                for (int i = 0; i < count; i++)
                {
                    section[i] = new MetadataRecord(reader, fat);
                    all.Add(section[i]);
                }
                bySection.Add(section);
                more = (kind & 0x80) != 0;
                position = reader.BaseStream.Position;
            }
        }
        clauses = (MetadataRecord[])all.ToArray(typeof(MetadataRecord));
        sections = (MetadataRecord[][])bySection.ToArray(typeof(MetadataRecord[]));
    }

    public override string ToString()
    {
        return name + "+" + offset;
    }
}
