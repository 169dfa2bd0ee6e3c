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

    public override string ToString()
    {
        return name + "+" + offset;
    }
}
