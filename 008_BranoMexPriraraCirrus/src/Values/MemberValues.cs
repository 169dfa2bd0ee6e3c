namespace BranoMex.Prirara.Cirrus.Values;

using System;
using System.Text;
using BranoMex.Prirara.Cirrus.Implementation;

/// <summary>
/// An operator applied to one value; Type is the result type (the target type of a cast).
/// </summary>
[Serializable]
public class UnaryValue : Value
{
  public UnaryValue()
  {
  }

  public UnaryValue(Value aSubValue, UnaryOperator aOperator)
  {
    if (aSubValue == null) throw new ArgumentNullException("aSubValue");
    p_SubValue = aSubValue;
    p_Operator = aOperator;
  }

  public UnaryValue(Value aSubValue, UnaryOperator aOperator, IType aType)
  {
    if (aSubValue == null) throw new ArgumentNullException("aSubValue");
    p_SubValue = aSubValue;
    p_Operator = aOperator;
    p_Type = aType;
  }

  /// <summary>
  /// Parenthesized like BinaryValue: "(not a)", "(-a)", "(a^)", "(@a)"; casts are written
  /// "T(a)", or "(a)" when no type is known.
  /// </summary>
  public override String ToString()
  {
    String lSub = "" + p_SubValue;
    switch (p_Operator)
    {
      case UnaryOperator.Not:
      case UnaryOperator.BitwiseNot:
        return "(not " + lSub + ")";
      case UnaryOperator.Minus:
        return "(-" + lSub + ")";
      case UnaryOperator.Plus:
        return "(+" + lSub + ")";
      case UnaryOperator.Increment:
        return "inc(" + lSub + ")";
      case UnaryOperator.Decrement:
        return "dec(" + lSub + ")";
      case UnaryOperator.Dereference:
        return "(" + lSub + "^)";
      case UnaryOperator.AddressOf:
        return "(@" + lSub + ")";
      default:
        if (p_Type != null) return p_Type.Fullname + "(" + lSub + ")";
        return "(" + lSub + ")";
    }
  }

  public override ValueKind Kind { get { return ValueKind.UnValueOp; } }
  public UnaryOperator Operator { get { return p_Operator; } set { p_Operator = value; } }
  public Value SubValue { get { return p_SubValue; } set { p_SubValue = value; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private UnaryOperator p_Operator;
  private Value p_SubValue;
  private IType p_Type;

  #endregion
}

/// <summary>
/// A static field read through Type, or through the field's owner when Type is null.
/// </summary>
[Serializable]
public class StaticValue : Value
{
  public StaticValue()
  {
  }

  public StaticValue(IType aType, IField aField)
  {
    if (aField == null) throw new ArgumentNullException("aField");
    p_Type = aType;
    p_Field = aField;
  }

  public override String ToString()
  {
    if (p_Field == null) return ResourceManager.eInvalidStaticValue;
    if (p_Type != null) return p_Type.Fullname + "." + p_Field.Name;
    return p_Field.Owner.Fullname + "." + p_Field.Name;
  }

  public IField Field { get { return p_Field; } set { p_Field = value; } }
  public override ValueKind Kind { get { return ValueKind.StaticVar; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IField p_Field;
  private IType p_Type;

  #endregion
}

/// <summary>
/// An instance field read on Instance.
/// </summary>
[Serializable]
public class FieldValue : Value
{
  public FieldValue()
  {
  }

  public FieldValue(Value anInstance, IField aField)
  {
    if (anInstance == null) throw new ArgumentNullException("anInstance");
    if (aField == null) throw new ArgumentNullException("aField");
    p_Instance = anInstance;
    p_Field = aField;
  }

  public override String ToString()
  {
    if (p_Field == null) return ResourceManager.eInvalidFieldValue;
    if (p_Instance == null) return p_Field.Name;
    return p_Instance.ToString() + "." + p_Field.Name;
  }

  public IField Field { get { return p_Field; } set { p_Field = value; } }
  public Value Instance { get { return p_Instance; } set { p_Instance = value; } }
  public override ValueKind Kind { get { return ValueKind.FieldVar; } }

  #region Implementation

  private IField p_Field;
  private Value p_Instance;

  #endregion
}

/// <summary>
/// Creates an array of the type Array; the parameters are the dimension sizes.
/// </summary>
[Serializable]
public class ArrayCtorCallValue : ParameterizedValue
{
  public ArrayCtorCallValue()
  {
  }

  public ArrayCtorCallValue(IArrayType anArray, params Value[] aParameters)
  {
    p_Array = anArray;
    if (aParameters != null) Parameters.AddRange(aParameters);
  }

  /// <summary>
  /// Written as "new T[a, b]" with T the element type.
  /// </summary>
  public override String ToString()
  {
    StringBuilder result = new StringBuilder();
    result.Append("new ");
    if (p_Array != null && p_Array.SubType != null) result.Append(p_Array.SubType.Fullname);
    result.Append('[');
    for (int i = 0; i < Parameters.Count; i++)
    {
      if (i != 0) result.Append(", ");
      if (Parameters[i] != null) result.Append(Parameters[i].ToString());
    }
    result.Append(']');
    return result.ToString();
  }

  public IArrayType Array { get { return p_Array; } set { p_Array = value; } }
  public override ValueKind Kind { get { return ValueKind.ArrayCtorCall; } }

  #region Implementation

  private IArrayType p_Array;

  #endregion
}
