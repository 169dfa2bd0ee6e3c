using BranoMex.Prirara.Cirrus;

/// <summary>
/// Pairs an argument's static type with its modifier; the properties read and write the same public
/// fields.
/// </summary>
public struct ArgumentSpec
{
    public TypeReference ArgType;
    public ArgumentModifier ArgFlags;

    public ArgumentSpec(TypeReference type, ArgumentModifier flags)
    {
        this.ArgType = type;
        this.ArgFlags = flags;
    }

    public TypeReference Type
    {
        get
        {
            return this.ArgType;
        }
        set
        {
            this.ArgType = value;
        }
    }

    public ArgumentModifier Flags
    {
        get
        {
            return this.ArgFlags;
        }
        set
        {
            this.ArgFlags = value;
        }
    }
}
