using System;
using System.Collections;
using System.Reflection;

/// <summary>
/// One row of a metadata table: its token and name.
/// </summary>
internal sealed class EntryRecord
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
/// Reads the metadata tables of a module by table number (ECMA-335: 2 type definitions, 6 method
/// definitions); rows are numbered from 1.
/// </summary>
internal sealed class DataReader
{
    public const int TypeDefTable = 2;
    public const int MethodDefTable = 6;

    private readonly Module module;
    private readonly Hashtable tables = new Hashtable();

    public DataReader(Module module)
    {
        this.module = module;
    }

    public Array GetEntries(int table)
    {
        EntryRecord[] rows = tables[table] as EntryRecord[];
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
                list.Add(new EntryRecord(token, member.Name));
            }
            rows = (EntryRecord[])list.ToArray(typeof(EntryRecord));
            tables[table] = rows;
        }
        return rows;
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
