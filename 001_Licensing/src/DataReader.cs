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
/// Reads the metadata tables of a module by table number (ECMA-335: 2 type definitions, 6 method
/// definitions); rows are numbered from 1.
/// </summary>
internal sealed class DataReader
{
    public const int TypeDefTable = 2;
    public const int MethodDefTable = 6;

    private readonly Module module;
    private readonly Hashtable tables = new Hashtable();
    private PEReader image;

    public DataReader(Module module)
    {
        this.module = module;
    }

    public Array GetEntries(int table)
    {
        MetadataRow[] rows = tables[table] as MetadataRow[];
        if (rows == null)
        {
            ArrayList list = new ArrayList();
            for (int rid = 1; ; rid++)
            {
                int token = (table << 24) | rid;
                MemberInfo member;
                try
                {
                    if (table == TypeDefTable)
                    {
                        member = module.ResolveType(token);
                    }
                    else if (table == MethodDefTable)
                    {
                        member = module.ResolveMethod(token);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("table");
                    }
                }
                catch (ArgumentException)
                {
                    break;
                }
                uint offset = 0;
                if (table == MethodDefTable)
                {
                    offset = (uint)Image.GetMetadataReader().GetMethodDefinition(MetadataTokens.MethodDefinitionHandle(rid)).RelativeVirtualAddress;
                }
                list.Add(new MetadataRow(token, member.Name, offset));
            }
            rows = (MetadataRow[])list.ToArray(typeof(MetadataRow));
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
        byte[] data = new byte[Image.GetSectionData((int)offset).Length];
        Image.GetSectionData((int)offset).GetContent().CopyTo(data);
        return data;
    }

    /// <summary>
    /// The module's file, read once into memory so that it stays free to be written.
    /// </summary>
    private PEReader Image
    {
        get
        {
            if (image == null)
            {
                image = new PEReader(new MemoryStream(File.ReadAllBytes(module.FullyQualifiedName)));
            }
            return image;
        }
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
