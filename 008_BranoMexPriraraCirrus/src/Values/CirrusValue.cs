/*
 * Defines the expression-tree node classes derived from Value: binary and chained comparisons,
 * ranges, typeof, methodof, fieldof and constructorof references, arrays, calls, indexing, method
 * pointers, inline conditionals, length, sizeof, coalesce, statement-wrapped values and object
 * creation. Each node reports its ValueKind through Kind, so consumers can switch on that kind and
 * cast to the matching class. Each ToString renders the node as source-like text, using keywords
 * such as mod, shl, <> and :=, by recursing into its children's ToString. Nodes that take argument
 * lists derive from ParameterizedValue and append to its Parameters list. Parameterless
 * constructors leave children null, so most ToString methods check each child before use, and most
 * constructors that take children reject null with ArgumentNullException.
 */
namespace BranoMex.Prirara.Cirrus.Values;

using System;
using System.Collections.Generic;
using System.Text;
using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Implementation;

/// <summary>
/// Two operands joined by a BinaryOperator, with an optional result type. ToString wraps every node
/// in parentheses, so an Add whose right operand is a Multiply prints as "(a + (b * c))", where a,
/// b and c stand for the operand texts.
/// </summary>
[Serializable]
public class BinaryValue : Value
{
  /// <summary>
  /// Leaves the operands and the type null; the property setters fill them in later, and ToString
  /// tolerates the nulls.
  /// </summary>
  public BinaryValue()
  {
  }

  /// <summary>
  /// Both operands are required, while the result type stays null unless the four-argument form or
  /// the Type setter supplies it.
  /// </summary>
  public BinaryValue(Value aLeft, Value aRight, BinaryOperator aOperator)
  {
    if (aLeft == null) throw new ArgumentNullException("aLeft");
    if (aRight == null) throw new ArgumentNullException("aRight");

    p_Left = aLeft;
    p_Right = aRight;
    p_Operator = aOperator;
  }

  /// <summary>
  /// Same as the three-argument form, but it also records the result type; aType itself may be
  /// null.
  /// </summary>
  public BinaryValue(Value aLeft, Value aRight, BinaryOperator aOperator, IType aType)
  {
    if (aLeft == null) throw new ArgumentNullException("aLeft");
    if (aRight == null) throw new ArgumentNullException("aRight");

    p_Left = aLeft;
    p_Right = aRight;
    p_Operator = aOperator;
    p_Type = aType;
  }

  public override string ToString()
  {
    String result = "(";
    if(p_Left != null) result += p_Left.ToString();
    // Any operator value without a case here adds no text, so the two operand texts would print
    // directly side by side.
    switch(p_Operator)
    {
      case BinaryOperator.Add:
        result += " + ";
        break;
      case BinaryOperator.And:
        result += " and ";
        break;
      case BinaryOperator.Divide:
        result += " / ";
        break;
      case BinaryOperator.Equal:
        result += " = ";
        break;
      case BinaryOperator.Greater:
        result += " > ";
        break;
      case BinaryOperator.GreaterOrEqual:
        result += " >= ";
        break;
      case BinaryOperator.In:
        result += " in ";
        break;
      case BinaryOperator.Less:
        result += " < ";
        break;
      case BinaryOperator.LessOrEqual:
        result += " <= ";
        break;
      case BinaryOperator.Modulus:
        result += " mod ";
        break;
      case BinaryOperator.Multiply:
        result += " * ";
        break;
      case BinaryOperator.NotEqual:
        result += " <> ";
        break;
      case BinaryOperator.Or:
      	result += " or ";
        break;
      case BinaryOperator.ShiftLeft:
        result += " shl ";
        break;
      case BinaryOperator.ShiftRight:
      	result += " shr ";
        break;
      case BinaryOperator.Subtract:
        result += " - ";
        break;
      case BinaryOperator.Xor:
      	result += " xor ";
        break;
      case BinaryOperator.NotIn:
      	result += " not in ";
        break;
      case BinaryOperator.Is:
      	result += " is ";
        break;
      case BinaryOperator.IsNot:
      	result += " is not ";
        break;
      case BinaryOperator.Implies:
      	result += " implies ";
        break;
      case BinaryOperator.As:
        result += " as ";
        break;
    }
    if (p_Right != null) result += p_Right.ToString();
    return result + ")";
  }

  public override ValueKind Kind { get { return ValueKind.BinValueOp; } }
  public  Value Left { get { return p_Left; } set { p_Left = value; } }
  public BinaryOperator Operator { get { return p_Operator; } set { p_Operator = value;} }
  public  Value Right { get { return p_Right; } set { p_Right = value; } }
  public  IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private Value p_Left;
  private BinaryOperator p_Operator;
  private Value p_Right;
  private IType p_Type;

  #endregion
}

/// <summary>
/// Chained comparison of the form Left LeftOp Middle RightOp Right, such as a &lt; x &lt;= b, held
/// as one node.
/// </summary>
[Serializable]
public class BetweenValue : Value
{
  public BetweenValue()
  {
  }

  /// <summary>
  /// All three operands are required, but the two operators are not checked, so any BinaryOperator
  /// can be stored even though ToString prints only four comparison kinds.
  /// </summary>
  public BetweenValue(Value aLeft, Value aMiddle, Value aRight, BinaryOperator aLeftOp, BinaryOperator aRightOp)
  {
    if (aLeft == null) throw new ArgumentNullException("aLeft");
    if (aRight == null) throw new ArgumentNullException("aRight");
    if (aMiddle == null) throw new ArgumentNullException("aMiddle");

    p_Left = aLeft;
    p_Right = aRight;
    p_Middle = aMiddle;
    p_LeftOp = aLeftOp;
    p_RightOp = aRightOp;
  }

  public override string ToString()
  {
    String result = "(";
    if (p_Left != null) result += p_Left.ToString();
    // Only the four ordering comparisons print; any other LeftOp or RightOp leaves no text between
    // its operands. With LeftOp Less and RightOp LessOrEqual the output is "(a < x <= b)".
    switch (p_LeftOp)
    {
      case BinaryOperator.Greater:
        result += " > ";
        break;
      case BinaryOperator.GreaterOrEqual:
        result += " >= ";
        break;
      case BinaryOperator.Less:
        result += " < ";
        break;
      case BinaryOperator.LessOrEqual:
        result += " <= ";
        break;
    }
    if (p_Middle != null) result += p_Middle.ToString();
    switch (p_RightOp)
    {
      case BinaryOperator.Greater:
        result += " > ";
        break;
      case BinaryOperator.GreaterOrEqual:
        result += " >= ";
        break;
      case BinaryOperator.Less:
        result += " < ";
        break;
      case BinaryOperator.LessOrEqual:
        result += " <= ";
        break;
    }
    if (p_Right != null) result += p_Right.ToString();
    return result + ")";
  }

  public override ValueKind Kind { get { return ValueKind.Between; } }
  public Value Left { get { return p_Left; } set { p_Left = value; } }
  public BinaryOperator LeftOp { get { return p_LeftOp; } set { p_LeftOp = value; } }
  public Value Middle { get { return p_Middle; } set { p_Middle = value; } }
  public Value Right { get { return p_Right; } set { p_Right = value; } }
  public BinaryOperator RightOp { get { return p_RightOp; } set { p_RightOp = value; } }

  #region Implementation

  private Value p_Left;
  private BinaryOperator p_LeftOp;
  private Value p_Middle;
  private Value p_Right;
  private BinaryOperator p_RightOp;

  #endregion
}

/// <summary>
/// Interval from Left to Right, printed as "a .. b" without the surrounding parentheses that
/// BinaryValue uses.
/// </summary>
[Serializable]
public class RangeValue : Value
{
  public RangeValue()
  {
  }

  public RangeValue(Value aLeft, Value aRight)
  {
    if (aLeft == null) throw new ArgumentNullException("aLeft");
    if (aRight == null) throw new ArgumentNullException("aRight");

    p_Left = aLeft;
    p_Right = aRight;
  }

  public override String ToString()
  {
    string result;
    // A missing bound prints as empty text, so a range with only one bound shows as "a .. " or "
    // .. b".
    if(p_Left != null) result = p_Left.ToString(); else result = "";
    result += " .. ";
    if (p_Right != null) result += p_Right.ToString();
    return result;
  }

  public override ValueKind Kind { get { return ValueKind.Range; } }
  public Value Left { get { return p_Left; } set { p_Left = value; } }
  public Value Right { get { return p_Right; } set { p_Right = value; } }

  #region Implementation

  private Value p_Left;
  private Value p_Right;

  #endregion
}

/// <summary>
/// Refers to a type as a value; only the parameterless constructor allows a null type, which prints
/// as "typeof(nil)".
/// </summary>
[Serializable]
public class TypeOfValue : Value
{
  public TypeOfValue()
  {
  }

  public TypeOfValue(IType aType)
  {
    if (aType == null) throw new ArgumentNullException("aType");
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Type != null) return "typeof(" + p_Type.Fullname + ")";
    return "typeof(nil)";
  }

  public override ValueKind Kind { get { return ValueKind.TypeOf; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IType p_Type;

  #endregion
}

/// <summary>
/// Names a method as a value, optionally through a specific type and with explicit generic
/// arguments.
/// </summary>
[Serializable]
public class MethodOfValue : Value
{
  public MethodOfValue()
  {
  }

  public MethodOfValue(IMethod aMethod, IType aType, IEnumerable<IType> aGenericParameters)
  {
    if (aMethod == null) throw new ArgumentNullException("aMethod");
    p_Method = aMethod;
    p_Type = aType;
    // Copies the generic arguments into a new list, so later changes to the caller's sequence do
    // not reach this node; a null sequence leaves GenericParameters null rather than empty.
    if(aGenericParameters != null) p_GenericParameters = new List<IType>(aGenericParameters);
  }

  public override String ToString()
  {
    // A null method yields a text taken from ResourceManager. Otherwise the explicit type, when
    // present, takes precedence over the method's Owner as the printed qualifier. The generic
    // arguments are never printed.
    if (p_Method == null) return ResourceManager.eInvalidMethodOfValue;
    if (p_Type != null) return "methodof(" + p_Type.Fullname + "." + p_Method.Name + ")";
    return "methodof(" + p_Method.Owner.Fullname + "." + p_Method.Name + ")";
  }

  public List<IType> GenericParameters { get { return p_GenericParameters; } set { p_GenericParameters = value; } }
  public override ValueKind Kind { get { return ValueKind.MethodOf; } }
  public IMethod Method { get { return p_Method; } set { p_Method = value; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private List<IType> p_GenericParameters;
  private IMethod p_Method;
  private IType p_Type;

  #endregion
}

[Serializable]
public class FieldOfValue : Value
{
  public FieldOfValue()
  {
  }

  /// <summary>
  /// aType is optional; when it is null, ToString qualifies the field by its Owner instead.
  /// </summary>
  public FieldOfValue(IField aField, IType aType)
  {
    if (aField == null) throw new ArgumentNullException("aField");
    p_Field = aField;
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Field == null) return ResourceManager.eInvalidFieldOfValue;
    if (p_Type != null) return "fieldof(" + p_Type.Fullname + "." + p_Field.Name + ")";
    return "fieldof(" + p_Field.Owner.Fullname + "." + p_Field.Name + ")";
  }

  public IField Field { get { return p_Field; } set { p_Field = value; } }
  public override ValueKind Kind { get { return ValueKind.FieldOf; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IField p_Field;
  private IType p_Type;

  #endregion
}

[Serializable]
public class ConstructorOfValue : Value
{
  public ConstructorOfValue()
  {
  }

  /// <summary>
  /// Same shape as FieldOfValue: a non-null aType replaces the constructor's Owner in the printed
  /// name, and a null constructor prints a ResourceManager text.
  /// </summary>
  public ConstructorOfValue(IMethod aConstructor, IType aType)
  {
    if (aConstructor == null) throw new ArgumentNullException("aConstructor");
    p_Constructor = aConstructor;
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Constructor == null) return ResourceManager.eInvalidConstructorOfValue;
    if (p_Type != null) return "constructorof(" + p_Type.Fullname + "." + p_Constructor.Name + ")";
    return "constructorof(" + p_Constructor.Owner.Fullname + "." + p_Constructor.Name + ")";
  }

  public IMethod Constructor { get { return p_Constructor; } set { p_Constructor = value; } }
  public override ValueKind Kind { get { return ValueKind.ConstructorOf; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IMethod p_Constructor;
  private IType p_Type;

  #endregion
}

/// <summary>
/// Ordered list of element values. Every constructor creates the list, so Count and the indexer
/// work even on an empty array.
/// </summary>
[Serializable]
public class ArrayValue : Value
{
  public ArrayValue()
  {
  	fItems = new List<Value>();
  }

  /// <summary>
  /// A call with a single Value binds to this overload rather than the params one, so that single
  /// element is null-checked.
  /// </summary>
  public ArrayValue(Value aItem)
  {
  	if(aItem == null) throw new ArgumentNullException("aItem");
    fItems = new List<Value>();
    Add(aItem);
  }

  /// <summary>
  /// AddRange here does not check elements for null the way Add does; ToString skips null entries
  /// but still writes the comma for their slot. Calls with exactly one or two Value arguments bind
  /// to the dedicated overloads instead of this one.
  /// </summary>
  public ArrayValue(params Value[] aItems)
  {
  	fItems = new List<Value>();
    fItems.AddRange(aItems);
  }

  /// <summary>
  /// Two separate Value arguments bind here, and each one goes through Add's null check.
  /// </summary>
  public ArrayValue(Value aItem1, Value aItem2)
  {
    if (aItem1 == null) throw new ArgumentNullException("aItem1");
    if (aItem2 == null) throw new ArgumentNullException("aItem2");
    fItems = new List<Value>();
    Add(aItem1);
    Add(aItem2);
  }

  /// <summary>
  /// Returns the new element's index, which equals the count before adding; adding to a list of 2
  /// items returns 2.
  /// </summary>
  public Int32 Add(Value aValue)
  {
    if (aValue == null) throw new ArgumentNullException("aValue");
    fItems.Add(aValue);
    return fItems.Count - 1;
  }

  /// <summary>
  /// Removes only the first element equal to aValue, and does nothing if no element matches.
  /// </summary>
  public void Remove(Value aValue)
  {
    fItems.Remove(aValue);
  }

  /// <summary>
  /// Throws ArgumentOutOfRangeException for an index outside 0 to Count minus 1, as List.RemoveAt
  /// does.
  /// </summary>
  public void RemoveAt(Int32 no)
  {
    fItems.RemoveAt(no);
  }

  public Int32 Count { get { return fItems.Count; } }
  /// <summary>
  /// The setter does not check for null the way Add does.
  /// </summary>
  public Value this[Int32 i] { get { return fItems[i]; } set { fItems[i] = value; } }
  public override ValueKind Kind { get { return ValueKind.Array; } }

  /// <summary>
  /// Elements are comma-separated inside brackets; a null element keeps its slot, so a null between
  /// a and b prints as "[a, , b]".
  /// </summary>
  public override string ToString()
  {
    StringBuilder result = new StringBuilder();
    result.Append('[');
    for (int i = 0; i < fItems.Count; i++)
    {
      if(i != 0) result.Append(", ");
      if (fItems[i] != null) result.Append(fItems[i].ToString());
    }
    result.Append(']');
    return result.ToString();
  }

  #region Implementation

  private List<Value> fItems;

  #endregion
}

/// <summary>
/// A call or method reference on Self, identified either by a resolved IMethod or by a bare Name.
/// Arguments live in the inherited Parameters list and explicit generic arguments in
/// GenericParameters. Each constructor rejects a null Self and a null method or name, and none of
/// them sets both Method and Name.
/// </summary>
[Serializable]
public class ProcValue : ParameterizedValue
{
  public ProcValue()
  {
  }

  public ProcValue(Value aSelf, IMethod aMethod)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
  }

  /// <summary>
  /// Name-based form for a member not yet resolved to an IMethod; Method stays null, so ToString
  /// prints Name instead.
  /// </summary>
  public ProcValue(Value aSelf, String aName)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
  }

  /// <summary>
  /// The generic argument array is stored as given rather than copied, so later edits to the
  /// caller's array show up in this node.
  /// </summary>
  public ProcValue(Value aSelf, IMethod aMethod, IType[] aGenericParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    p_GenericParameters = aGenericParameters;
  }

  /// <summary>
  /// Arguments are appended to the Parameters list inherited from ParameterizedValue; a call with
  /// only Self and a method binds to the two-argument constructor instead.
  /// </summary>
  public ProcValue(Value aSelf, IMethod aMethod, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    Parameters.AddRange(aParameters);
  }

  public ProcValue(Value aSelf, String aName, IType[] aGenericParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Name = aName;
    p_GenericParameters = aGenericParameters;
  }

  public ProcValue(Value aSelf, String aName, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Name = aName;
    Parameters.AddRange(aParameters);
  }

  #region Mixed
  /// <summary>
  /// Combines explicit generic arguments with a call argument list.
  /// </summary>
  public ProcValue(Value aSelf, IMethod aMethod, IType[] aGenericParameters, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    p_GenericParameters = aGenericParameters;
    Parameters.AddRange(aParameters);
  }

  public ProcValue(Value aSelf, String aName, IType[] aGenericParameters, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
    p_GenericParameters = aGenericParameters;
    Parameters.AddRange(aParameters);
  }

  #endregion Mixed

  /// <summary>
  /// The Inherited flag is only stored here; ToString does not print it.
  /// </summary>
  public ProcValue(Value aSelf, IMethod aMethod, bool aInherited)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    p_Inherited = aInherited;
  }

  public ProcValue(Value aSelf, String aName, bool aInherited)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
    p_Inherited = aInherited;
  }

  public ProcValue(Value aSelf, IMethod aMethod, IType[] aGenericParameters, bool aInherited)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    p_GenericParameters = aGenericParameters;
    p_Inherited = aInherited;
  }

  public ProcValue(Value aSelf, IMethod aMethod, bool aInherited, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    Parameters.AddRange(aParameters);
    p_Inherited = aInherited;
  }

  public ProcValue(Value aSelf, String aName, IType[] aGenericParameters, bool aInherited)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
    p_GenericParameters = aGenericParameters;
    p_Inherited = aInherited;
  }

  public ProcValue(Value aSelf, String aName, bool aInherited, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
    p_Inherited = aInherited;
    Parameters.AddRange(aParameters);
  }

  public ProcValue(Value aSelf, IMethod aMethod, IType[] aGenericParameters, bool aInherited, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
    p_GenericParameters = aGenericParameters;
    p_Inherited = aInherited;
    Parameters.AddRange(aParameters);
  }

  public ProcValue(Value aSelf, String aName, IType[] aGenericParameters, bool aInherited, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
    p_GenericParameters = aGenericParameters;
    p_Inherited = aInherited;
    Parameters.AddRange(aParameters);
  }

  public IType[] GenericParameters { get { return p_GenericParameters; } set { p_GenericParameters = value; } }
  public override ValueKind Kind { get { return ValueKind.Proc; } }
  public IMethod Method { get { return p_Method; } set { p_Method = value; } }
  public String Name { get { return p_Name; } set { p_Name = value; } }
  public Boolean Inherited { get { return p_Inherited; } set { p_Inherited = value; } }
  public Value Self { get { return p_Self; } set { p_Self = value; } }
  public override string ToString()
  {
    StringBuilder result = new StringBuilder();
    // A Self whose Kind is NotNil is joined with ":" rather than "." before the member name,
    // giving "x:Foo(1)" instead of "x.Foo(1)". The else belongs to the inner if, so nothing is
    // written when Self is null.
    if (Self != null) if (Self.Kind == ValueKind.NotNil) result.Append(Self.ToString() + ":"); else result.Append(Self.ToString() + ".");
    // A resolved Method wins over Name; when Method is null, Name is appended, and a null Name
    // adds no text.
    if (Method != null) result.Append(Method.Name); else result.Append(Name);
    // Generic arguments print comma-separated with no space, using each argument's Fullname, so
    // two arguments A and B print as "<A,B>"; an empty array prints no brackets at all.
    if (GenericParameters != null && GenericParameters.Length > 0)
    {
      result.Append('<');
      for (int i = 0; i < GenericParameters.Length; i++)
      {
        if (i != 0) result.Append(',');
        if (GenericParameters[i] != null) result.Append(GenericParameters[i].Fullname);
      }
      result.Append('>');
    }
    result.Append('(');
    for (int i = 0; i < Parameters.Count; i++)
    {
      if (i != 0) result.Append(", ");
      // Appends the Value object directly; StringBuilder.Append(object) calls its ToString, giving
      // the same text as the other nodes.
      if (Parameters[i] != null) result.Append(Parameters[i]);
    }
    result.Append(')');
    return result.ToString();
  }

  #region Implementation

  private IType[] p_GenericParameters;
  private IMethod p_Method;
  private String p_Name;
  private Value p_Self;
  private Boolean p_Inherited;

  #endregion
}

/// <summary>
/// Indexing of Self by one or more index values held in Parameters, printed as "self[i, j]".
/// </summary>
[Serializable]
public class SubArrayValue : ParameterizedValue
{
  public SubArrayValue()
  {
  }

  /// <summary>
  /// Self is required, and the index values may be any number, including none.
  /// </summary>
  public SubArrayValue(Value aSelf, params Value[] aParameters)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    p_Self = aSelf;
    Parameters.AddRange(aParameters);
  }

  public override ValueKind Kind { get { return ValueKind.SubArray; } }
  public Value Self { get { return p_Self; } set { p_Self = value; } }
  public override string ToString()
  {
    StringBuilder result = new StringBuilder();
    if(Self != null) result.Append(Self.ToString());
    result.Append('[');
    for (int i = 0; i < Parameters.Count; i++)
    {
      if(i != 0) result.Append(", ");
      if (Parameters[i] != null) result.Append(Parameters[i].ToString());
    }
    result.Append(']');
    return result.ToString();
  }

  #region Implementation

  private Value p_Self;

  #endregion
}

/// <summary>
/// Reference to a method on Self without calling it, so it is printed without an argument list.
/// </summary>
[Serializable]
public class ProcPtrValue : Value
{
  public ProcPtrValue()
  {
  }

  public ProcPtrValue(Value aSelf, IMethod aMethod)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aMethod == null) throw new ArgumentNullException("aMethod");

    p_Self = aSelf;
    p_Method = aMethod;
  }

  public ProcPtrValue(Value aSelf, String aName)
  {
    if (aSelf == null) throw new ArgumentNullException("aSelf");
    if (aName == null) throw new ArgumentNullException("aName");

    p_Self = aSelf;
    p_Name = aName;
  }

  public override String ToString()
  {
    // Without a resolved method the Name is used, prefixed by Self and a dot when Self is present.
    if(p_Method == null)
    {
      if(p_Self == null) return p_Name;
      return p_Self.ToString() + "." + p_Name;
    }
    // With a method but no Self, the method's Owner qualifies the name, so a method Foo owned by T
    // prints as "T.Foo".
    if(p_Self == null) return p_Method.Owner.Fullname + "." + p_Method.Name;
    if (p_Self != null) return p_Self.ToString() + "." + p_Method.Name;
    return p_Method.Name;
  }

  public override ValueKind Kind { get { return ValueKind.ProcPtr; } }
  public IMethod Method { get { return p_Method; } set { p_Method = value; } }
  public String Name { get { return p_Name; } set { p_Name = value; } }
  public Value Self { get { return p_Self; } set { p_Self = value; } }

  #region Implementation

  private IMethod p_Method;
  private String p_Name;
  private Value p_Self;

  #endregion
}

/// <summary>
/// Inline conditional that picks the True or the False value by Condition, with an optional result
/// type.
/// </summary>
[Serializable]
public class IIfValue : Value
{
  public IIfValue()
  {
  }

  public IIfValue(Value aCondition, Value aTrue, Value aFalse)
  {
    if (aCondition == null) throw new ArgumentNullException("aCondition");
    if (aTrue == null) throw new ArgumentNullException("aTrue");
    if (aFalse == null) throw new ArgumentNullException("aFalse");

    p_Condition = aCondition;
    p_True = aTrue;
    p_False = aFalse;
  }

  public IIfValue(Value aCondition, Value aTrue, Value aFalse, IType aType)
  {
    if (aCondition == null) throw new ArgumentNullException("aCondition");
    if (aTrue == null) throw new ArgumentNullException("aTrue");
    if (aFalse == null) throw new ArgumentNullException("aFalse");

    p_Condition = aCondition;
    p_True = aTrue;
    p_False = aFalse;
    p_Type = aType;
  }

  public override String ToString()
  {
    // String.Format prints null arguments as empty text, so a node built with the parameterless
    // constructor shows as "IIF(, , )".
    return String.Format("IIF({0}, {1}, {2})", p_Condition, p_True, p_False);
  }

  public Value Condition { get { return p_Condition; } set { p_Condition = value; } }
  public Value False { get { return p_False; } set { p_False = value; } }
  public override ValueKind Kind { get { return ValueKind.IIf; } }
  public Value True { get { return p_True; } set { p_True = value; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private Value p_Condition;
  private Value p_False;
  private Value p_True;
  private IType p_Type;

  #endregion
}

[Serializable]
public class LengthValue : Value
{
  public LengthValue()
  {
  }

  public LengthValue(Value aSubValue)
  {
    if (aSubValue == null) throw new ArgumentNullException("aSubValue");
    p_SubValue = aSubValue;
  }

  public override String ToString()
  {
    // String concatenation turns a null SubValue into empty text, giving "length()".
    return "length(" + p_SubValue + ")";
  }

  public override ValueKind Kind { get { return ValueKind.Length; } }
  public Value SubValue { get { return p_SubValue; } set { p_SubValue = value; } }

  #region Implementation

  private Value p_SubValue;

  #endregion
}

[Serializable]
public class SizeOfValue : Value
{
  public SizeOfValue()
  {
  }

  /// <summary>
  /// This constructor does not reject a null type; ToString then prints "sizeof(null)".
  /// </summary>
  public SizeOfValue(IType aType)
  {
    p_Type = aType;
  }

  public override String ToString()
  {
    if (p_Type == null) return "sizeof(null)";
    return "sizeof(" + p_Type.Fullname + ")";
  }

  public override ValueKind Kind { get { return ValueKind.SizeOf; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }

  #region Implementation

  private IType p_Type;

  #endregion
}

/// <summary>
/// Holds candidate values in order in Parameters and prints them as "coalesce(a, b, c)".
/// </summary>
[Serializable]
public class CoalesceValue : ParameterizedValue
{
  public CoalesceValue()
  {
  }

  /// <summary>
  /// A call with no arguments binds to the parameterless constructor rather than to this params
  /// form.
  /// </summary>
  public CoalesceValue(params Value[] SubValues)
  {
    Parameters.AddRange(SubValues);
  }

  public override String ToString()
  {
    StringBuilder result = new StringBuilder();
    result.Append("coalesce(");
    for (int i = 0; i < Parameters.Count; i++)
    {
      if(i != 0) result.Append(", ");
      if (Parameters[i] != null) result.Append(Parameters[i].ToString());
    }
    result.Append(')');
    return result.ToString();
  }

  public override ValueKind Kind { get { return ValueKind.Coalesce; } }
}

/// <summary>
/// Pairs a Statement with a Value and prints the statement text, a space, then the value text. Its
/// only constructor checks neither argument, and a null part prints as empty text around the space.
/// </summary>
[Serializable]
public class StatementValue : Value
{
  public StatementValue(Statement aStatement, Value aPushValue)
  {
    p_Statement = aStatement;
    p_PushValue = aPushValue;
  }

  public override String ToString()
  {
    String result = "";
    if (p_Statement != null) result += p_Statement.ToString();
    result += " ";
    if (p_PushValue != null) result += p_PushValue.ToString();
    return result;
  }

  public override ValueKind Kind { get { return ValueKind.Statement; } }
  public Value PushValue { get { return p_PushValue; } set { p_PushValue = value; } }
  public Statement Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private Value p_PushValue;
  private Statement p_Statement;

  #endregion
}

/// <summary>
/// Object creation of Type, with positional arguments in Parameters and optional named arguments
/// stored as name/value pairs.
/// </summary>
[Serializable]
public class NewValue : ParameterizedValue
{
  public NewValue()
  {
  }

  /// <summary>
  /// This constructor and the params one accept a null type, which prints as "new ()"; only the
  /// named-argument constructor rejects it.
  /// </summary>
  public NewValue(IType aType)
  {
    p_Type = aType;
  }

  public NewValue(IType aType, params Value[] aParameters)
  {
    p_Type = aType;
    Parameters.AddRange(aParameters);
  }

  /// <summary>
  /// A null aParameters is tolerated here, and the array of named pairs is stored as given, without
  /// a copy.
  /// </summary>
  public NewValue(IType aType, Value[] aParameters, KeyValuePair<String, Value>[] aNamedParameters)
  {
    if (aType == null) throw new ArgumentNullException("aType");

    p_Type = aType;
    if(aParameters != null) Parameters.AddRange(aParameters);
    p_NamedArguments = aNamedParameters;
  }

  public override ValueKind Kind { get { return ValueKind.New; } }
  public KeyValuePair<String, Value>[] NamedArguments { get { return p_NamedArguments; } set { p_NamedArguments = value; } }
  public IType Type { get { return p_Type; } set { p_Type = value; } }
  public override string ToString()
  {
    StringBuilder result = new StringBuilder();
    result.Append("new ");
    if(Type != null) result.Append(Type.Fullname);
    result.Append("(");
    for (int i = 0; i < Parameters.Count; i++)
    {
      if (i != 0) result.Append(", ");
      if (Parameters[i] != null) result.Append(Parameters[i].ToString());
    }
    if (NamedArguments != null)
    {
      for (int i = 0; i < NamedArguments.Length; i++)
      {
        // A comma goes before every named argument except when it is the first item overall, so
        // one positional and one named argument print as "new T(a, Name := b)".
        if ((Parameters.Count + i) != 0) result.Append(", ");
        result.Append(NamedArguments[i].Key);
        result.Append(" := ");
        // Append(object) with a null Value appends nothing, leaving "Name := " with no value text.
        result.Append(NamedArguments[i].Value);
      }
    }
    result.Append(')');
    return result.ToString();
  }

  #region Implementation

  private KeyValuePair<String, Value>[] p_NamedArguments;
  private IType p_Type;

  #endregion
}
