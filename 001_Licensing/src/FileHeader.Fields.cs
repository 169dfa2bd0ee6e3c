/// <summary>
/// The data type code of a block, as stored in its header byte.
/// </summary>
internal enum BlockInfo : byte
{
}

/// <summary>
/// Flag bits of an entry header.
/// </summary>
[System.Flags]
internal enum EntryFlags : byte
{
    None = 0
}

/// <summary>
/// A block header: its name, input and output counts, data type, kernel and two indexes, and the
/// flags of the entry before it.
/// </summary>
internal partial struct FileHeader
{
    internal string name;
    internal sbyte peek_inputs;
    internal sbyte output_count;
    internal BlockInfo dtype;
    internal byte kernel;
    internal byte i1;
    internal byte i2;
    internal EntryFlags prev0;
}
