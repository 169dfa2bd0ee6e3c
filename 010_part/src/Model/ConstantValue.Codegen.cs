namespace ڄ;

/// <summary>The code generator's names for a constant's kind and value (each the constant's own member).</summary>
public partial class ConstantValue
{
	public bool BoolValue { get { return AsBoolean; } }
	/// <summary>A Boolean constant that is true.</summary>
	public bool IsTrue { get { return AsBoolean; } }
	public bool IsInteger { get { return IsIntegral; } }
	public int IntValue { get { return AsInt32; } }
	public int Int32Value { get { return AsInt32; } set { AsInt32 = value; } }
	public ulong UInt64Value { get { return AsUInt64; } set { AsUInt64 = value; } }
	public char CharValue { get { return AsChar; } }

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
	extension(ConstantValue value)
	{
		/// <summary>The kind code of the constant's type (the same as Kind).</summary>
		public int TypeCode { get { return value.Kind; } }

		/// <summary>The constant's type (the same as DeclaredType).</summary>
		public TypeReference Type { get { return value.DeclaredType; } }
	}
}
