using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

/// <summary>
/// One row of a metadata table: its token and name.
/// </summary>
internal class EntryRecord
{
    public readonly int Token;
    public readonly string Name;

    public EntryRecord(int token, string name)
    {
        Token = token;
        Name = name;
    }
}

/// <summary>
/// A row of a metadata table with the relative virtual address of its data (a method definition's
/// body; 0 for rows that have none).
/// </summary>
internal sealed class MetadataRow : EntryRecord
{
    private readonly uint offset;

    public MetadataRow(int token, string name, uint offset)
        : base(token, name)
    {
        this.offset = offset;
    }

    public uint GetOffset()
    {
        return offset;
    }
}

/// <summary>
/// Reads the metadata tables of a module image by table number (ECMA-335: 2 type definitions, 6
/// method definitions); rows are numbered from 1.
/// </summary>
internal sealed class DataReader
{
    public const int TypeDefTable = 2;
    public const int MethodDefTable = 6;

    private readonly PEReader image;
    private readonly Hashtable tables = new Hashtable();

    /// <summary>
    /// The module's file, read once into memory so that it stays free to be written.
    /// </summary>
    public DataReader(Module module)
        : this(File.ReadAllBytes(module.FullyQualifiedName))
    {
    }

    public DataReader(byte[] image)
    {
        this.image = new PEReader(new MemoryStream(image));
    }

    public Array GetEntries(int table)
    {
        MetadataRow[] rows = tables[table] as MetadataRow[];
        if (rows == null)
        {
            MetadataReader metadata = image.GetMetadataReader();
            if (table != TypeDefTable && table != MethodDefTable)
            {
                throw new ArgumentOutOfRangeException("table");
            }
            rows = new MetadataRow[metadata.GetTableRowCount((TableIndex)table)];
            for (int rid = 1; rid <= rows.Length; rid++)
            {
                int token = (table << 24) | rid;
                if (table == TypeDefTable)
                {
                    TypeDefinition type = metadata.GetTypeDefinition(MetadataTokens.TypeDefinitionHandle(rid));
                    rows[rid - 1] = new MetadataRow(token, metadata.GetString(type.Name), 0);
                }
                else
                {
                    MethodDefinition method = metadata.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle(rid));
                    rows[rid - 1] = new MetadataRow(token, metadata.GetString(method.Name), (uint)method.RelativeVirtualAddress);
                }
            }
            tables[table] = rows;
        }
        return rows;
    }

    /// <summary>
    /// The rows of a table with the addresses of their data.
    /// </summary>
    public Array GetTable(int table)
    {
        return GetEntries(table);
    }

    /// <summary>
    /// The module's image from a relative virtual address to the end of its section.
    /// </summary>
    public byte[] ReadBlob(uint offset)
    {
        byte[] data = new byte[image.GetSectionData((int)offset).Length];
        image.GetSectionData((int)offset).GetContent().CopyTo(data);
        return data;
    }

    public uint GetEntryCount(int table)
    {
        return (uint)GetEntries(table).Length;
    }

    /// <summary>
    /// The name of type definition rid.
    /// </summary>
    public string GetEntryName(uint rid)
    {
        return ((EntryRecord[])GetEntries(TypeDefTable))[rid - 1].Name;
    }
}
