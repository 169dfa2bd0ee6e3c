namespace CoreModel
{
    // The code model's names for a constant's value by kind (its constant-to-text switch reads them
    // by the kind codes 3-6 and 11; ExpressionParser.Names.cs holds the others).
    public partial class ConstantValue
    {
        /// <summary>The value as an SByte (kind 3, AsSByte).</summary>
        public sbyte ږ { get { return AsSByte; } }

        /// <summary>The value as a Byte (kind 4, AsByte).</summary>
        public byte ڐ { get { return AsByte; } }

        /// <summary>The value as an Int16 (kind 5, AsInt16).</summary>
        public short ړ { get { return AsInt16; } }

        /// <summary>The value as a UInt16 (kind 6, AsUInt16).</summary>
        public ushort ڙ { get { return AsUInt16; } }

        /// <summary>The value as a Single (kind 11, AsSingle).</summary>
        public float ڗ { get { return AsSingle; } }
    }
}
