/*
 * Pairs a parameter's type with its passing mode; the Type and Flags properties read and write the
 * same two public fields, so setting either route changes one shared value.
 */
using CoreModel;
using BranoMex.Prirara.Cirrus;

public struct ArgumentSpec
{
    public TypeReference ArgType;
    public ParameterMode ArgFlags;

    public ArgumentSpec(TypeReference type, ParameterMode flags)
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

    public ParameterMode Flags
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
