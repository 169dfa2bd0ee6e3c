namespace ڄ;

/// <summary>The code generator's names for a constant's kind and value (each the constant's own member).</summary>
public partial class ConstantValue
{
	public bool BoolValue { get { return AsBoolean; } }
	/// <summary>A Boolean constant that is true.</summary>
	public bool IsTrue { get { return AsBoolean; } }
	public bool IsInteger { get { return IsIntegral; } }
	public int IntValue { get { return AsInt32; } }
	public long Int64Value { get { return AsInt64; } }
}
