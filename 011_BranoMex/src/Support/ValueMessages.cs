namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    /// <summary>
    /// Message shapes for values handed between processes; PrimitiveValue carries one primitive,
    /// Kind saying which member holds it (the evaluator's Type* codes).
    /// </summary>
    internal static class ValueMessages
    {
        internal class PrimitiveValue
        {
            public int Kind;
            public bool BoolValue;
            public byte ByteValue;
            public char CharValue;
            public double DoubleValue;
            public short Int16Value;
            public int Int32Value;
            public long Int64Value;
            public sbyte SByteValue;
            public string StringValue;
            public float SingleValue;
            public ushort UInt16Value;
            public uint UInt32Value;
            public ulong UInt64Value;
        }
    }
}
