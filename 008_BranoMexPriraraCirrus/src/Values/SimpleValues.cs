namespace BranoMex.Prirara.Cirrus.Values;

using System;
using System.Globalization;
using BranoMex.Prirara.Cirrus.Implementation;

[Serializable]
public class NilValue : Value
{
  public NilValue()
  {
  }

  public override String ToString()
  {
    return "nil";
  }

  public override ValueKind Kind { get { return ValueKind.Nil; } }
}

[Serializable]
public class SelfValue : Value
{
  public SelfValue()
  {
  }

  public override String ToString()
  {
    return "self";
  }

  public override ValueKind Kind { get { return ValueKind.Self; } }
}

/// <summary>
/// The result variable of the method the code ends up in.
/// </summary>
[Serializable]
public class ResultValue : Value
{
  public ResultValue()
  {
  }

  public override String ToString()
  {
    return "result";
  }

  public override ValueKind Kind { get { return ValueKind.Result; } }
}

/// <summary>
/// Stands for an expression the compiler could not express as a value; the build has already
/// failed when one is made.
/// </summary>
[Serializable]
public class UndefinedValue : Value
{
  public UndefinedValue()
  {
  }

  public override String ToString()
  {
    return "undefined";
  }

  public override ValueKind Kind { get { return ValueKind.Undefined; } }
}

/// <summary>
/// The default value of Type, as in "default(T)".
/// </summary>
[Serializable]
public class DefaultValue : Value
{
  public DefaultValue()
  {
  }

  public DefaultValue(IType aType)
  {
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Type == null) return "default(nil)";
    return "default(" + p_Type.Fullname + ")";
  }

  public override ValueKind Kind { get { return ValueKind.Default; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IType p_Type;

  #endregion
}

/// <summary>
/// Marks SubValue as checked for nil; a call on it is written with ":" (see ProcValue), the value
/// itself prints as SubValue.
/// </summary>
[Serializable]
public class NotNilValue : Value
{
  public NotNilValue()
  {
  }

  public NotNilValue(Value aSubValue)
  {
    if (aSubValue == null) throw new ArgumentNullException("aSubValue");
    p_SubValue = aSubValue;
  }

  public override String ToString()
  {
    return "" + p_SubValue;
  }

  public override ValueKind Kind { get { return ValueKind.NotNil; } }
  public Value SubValue { get { return p_SubValue; } set { p_SubValue = value; } }

  #region Implementation

  private Value p_SubValue;

  #endregion
}

/// <summary>
/// A type used as a value, for example the receiver of a static call.
/// </summary>
[Serializable]
public class TypeValue : Value
{
  public TypeValue()
  {
  }

  public TypeValue(IType aType)
  {
    if (aType == null) throw new ArgumentNullException("aType");
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Type == null) return "nil";
    return p_Type.Fullname;
  }

  public override ValueKind Kind { get { return ValueKind.Type; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IType p_Type;

  #endregion
}

/// <summary>
/// A constant. Without a Type the compiler derives the type from the value; with one (for example
/// an enum type) the value is taken as that type.
/// </summary>
[Serializable]
public class DataValue : Value
{
  public DataValue()
  {
  }

  public DataValue(Object aValue)
  {
    p_Value = aValue;
  }

  public DataValue(IType aType, Object aValue)
  {
    p_Type = aType;
    p_Value = aValue;
  }

  /// <summary>
  /// Strings are quoted with inner quotes doubled, characters as #code, booleans as true/false
  /// and numbers in invariant form (a whole real with ".0"); a typed value is written as a cast to its type. Any other
  /// object gives the resource message.
  /// </summary>
  public override String ToString()
  {
    String result;
    if (p_Value == null) result = "nil";
    else if (p_Value is String) result = "'" + ((String)p_Value).Replace("'", "''") + "'";
    else if (p_Value is Char) result = "#" + ((Int32)(Char)p_Value).ToString(CultureInfo.InvariantCulture);
    else if (p_Value is Boolean) result = (Boolean)p_Value ? "true" : "false";
    else if (p_Value is IConvertible && !(p_Value is DBNull)) result = ((IConvertible)p_Value).ToString(CultureInfo.InvariantCulture);
    else return ResourceManager.eInvalidValueType;
    // A whole Double or Single keeps a fraction, so it is not read back as an integer (3.0, not 3).
    if ((p_Value is Double || p_Value is Single) && result.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) result += ".0";
    if (p_Type != null) return p_Type.Fullname + "(" + result + ")";
    return result;
  }

  public override ValueKind Kind { get { return ValueKind.Data; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }
  public Object Value { get { return p_Value; } set { p_Value = value; } }

  #region Implementation

  private IType p_Type;
  private Object p_Value;

  #endregion
}
