namespace CoreModel;

/// <summary>The code generator's names for a constant's kind and value (each the constant's own member).</summary>
public partial class ConstantValue
{
	public bool BoolValue { get { return AsBoolean; } set { AsBoolean = value; } }
	/// <summary>A Boolean constant that is true.</summary>
	public bool IsTrue { get { return AsBoolean; } }
	public bool IsInteger { get { return IsIntegral; } }
	public int IntValue { get { return AsInt32; } set { AsInt32 = value; } }
	public ulong ULongValue { get { return AsUInt64; } set { AsUInt64 = value; } }
	public int Int32Value { get { return AsInt32; } set { AsInt32 = value; } }
	public ulong UInt64Value { get { return AsUInt64; } set { AsUInt64 = value; } }
	public char CharValue { get { return AsChar; } }
	public byte ByteValue { get { return AsByte; } set { AsByte = value; } }
	public sbyte SByteValue { get { return AsSByte; } set { AsSByte = value; } }
	public ushort UInt16Value { get { return AsUInt16; } set { AsUInt16 = value; } }
	public short Int16Value { get { return AsInt16; } set { AsInt16 = value; } }
	public uint UInt32Value { get { return AsUInt32; } set { AsUInt32 = value; } }
	public float SingleValue { get { return AsSingle; } set { AsSingle = value; } }
	public double DoubleValue { get { return AsDouble; } set { AsDouble = value; } }
	public string StringValue { get { return AsString; } set { AsString = value; } }

	/// <summary>Takes over another constant's value (the same as AssignValue).</summary>
	public void Assign(ConstantValue source) { AssignValue(source); }
	public long Int64Value { get { return AsInt64; } }
}

/// <summary>
/// The code generator's names for a constant's kind code and type. They are extension properties
/// because ConstantValue's own code reads System.TypeCode and System.Type under those names.
/// </summary>
public static class ConstantValueNames
{
	extension(ConstantValue constant)
	{
		/// <summary>The kind code of the constant's type (the same as Kind).</summary>
		public int TypeCode { get { return constant.Kind; } set { constant.Kind = value; } }

		/// <summary>The constant's type (the same as DeclaredType).</summary>
		public TypeReference Type { get { return constant.DeclaredType; } set { constant.DeclaredType = value; } }
		public TypeReference ResolvedType { get { return constant.DeclaredType; } set { constant.DeclaredType = value; } }
	}
}
