namespace BranoMex.Prirara.Cirrus.Values;

using System;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Implementation;

/// <summary>
/// A local of the method by its index in the method's local list.
/// </summary>
[Serializable]
public class LocalValue : Value
{
  public LocalValue()
  {
  }

  public LocalValue(Int32 aLocalNo)
  {
    p_LocalNo = aLocalNo;
  }

  public override String ToString()
  {
    return String.Format(ResourceManager.eLocalNo, p_LocalNo);
  }

  public override ValueKind Kind { get { return ValueKind.LocalVar; } }
  public Int32 LocalNo { get { return p_LocalNo; } set { p_LocalNo = value; } }

  #region Implementation

  private Int32 p_LocalNo;

  #endregion
}

/// <summary>
/// A parameter of the method by its index; the generated aspect handlers use 0 for the services
/// and 1 for the target definition.
/// </summary>
[Serializable]
public class ParamValue : Value
{
  public ParamValue()
  {
  }

  public ParamValue(Int32 aParamNo)
  {
    p_ParamNo = aParamNo;
  }

  public override String ToString()
  {
    return String.Format(ResourceManager.eParamNo, p_ParamNo);
  }

  public override ValueKind Kind { get { return ValueKind.ParamVar; } }
  public Int32 ParamNo { get { return p_ParamNo; } set { p_ParamNo = value; } }

  #region Implementation

  private Int32 p_ParamNo;

  #endregion
}

/// <summary>
/// A local found by name in the statements around the place the value is used.
/// </summary>
[Serializable]
public class NamedLocalValue : Value
{
  public NamedLocalValue()
  {
  }

  public NamedLocalValue(String aName)
  {
    if (aName == null) throw new ArgumentNullException("aName");
    p_Name = aName;
  }

  public override String ToString()
  {
    return p_Name;
  }

  public override ValueKind Kind { get { return ValueKind.NamedLocalValue; } }
  public String Name { get { return p_Name; } set { p_Name = value; } }

  #region Implementation

  private String p_Name;

  #endregion
}

/// <summary>
/// A local declared in a BeginStatement's Locals; LocalNo is that declaration.
/// </summary>
[Serializable]
public class BeginLocalValue : Value
{
  public BeginLocalValue()
  {
  }

  public BeginLocalValue(LocalVariable aLocal)
  {
    if (aLocal == null) throw new ArgumentNullException("aLocal");
    p_LocalNo = aLocal;
  }

  public override String ToString()
  {
    if (p_LocalNo == null) return ResourceManager.eInvalidLocal;
    return p_LocalNo.Name;
  }

  public override ValueKind Kind { get { return ValueKind.BeginLocalVar; } }
  public LocalVariable LocalNo { get { return p_LocalNo; } set { p_LocalNo = value; } }

  #region Implementation

  private LocalVariable p_LocalNo;

  #endregion
}

/// <summary>
/// The exception variable of an "on" clause.
/// </summary>
[Serializable]
public class ExceptLocalValue : Value
{
  public ExceptLocalValue()
  {
  }

  public ExceptLocalValue(ExceptStatementItem aStatement)
  {
    if (aStatement == null) throw new ArgumentNullException("aStatement");
    p_Statement = aStatement;
  }

  public override String ToString()
  {
    if (p_Statement == null || p_Statement.Name == null) return ResourceManager.eInvalidLocal;
    return p_Statement.Name;
  }

  public override ValueKind Kind { get { return ValueKind.ExceptLocalVar; } }
  public ExceptStatementItem Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private ExceptStatementItem p_Statement;

  #endregion
}

/// <summary>
/// The variable a using statement binds.
/// </summary>
[Serializable]
public class UsingLocalValue : Value
{
  public UsingLocalValue()
  {
  }

  public UsingLocalValue(UsingStatement aStatement)
  {
    if (aStatement == null) throw new ArgumentNullException("aStatement");
    p_Statement = aStatement;
  }

  public override String ToString()
  {
    if (p_Statement == null) return ResourceManager.eInvalidLocal;
    return p_Statement.Name;
  }

  public override ValueKind Kind { get { return ValueKind.UsingLocalVar; } }
  public UsingStatement Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private UsingStatement p_Statement;

  #endregion
}

/// <summary>
/// The variable a locking statement binds.
/// </summary>
[Serializable]
public class LockingLocalValue : Value
{
  public LockingLocalValue()
  {
  }

  public LockingLocalValue(LockingStatement aStatement)
  {
    if (aStatement == null) throw new ArgumentNullException("aStatement");
    p_Statement = aStatement;
  }

  public override String ToString()
  {
    if (p_Statement == null) return ResourceManager.eInvalidLocal;
    return p_Statement.Name;
  }

  public override ValueKind Kind { get { return ValueKind.LockingLocalVar; } }
  public LockingStatement Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private LockingStatement p_Statement;

  #endregion
}

/// <summary>
/// One item of a with statement.
/// </summary>
[Serializable]
public class WithLocalValue : Value
{
  public WithLocalValue()
  {
  }

  public WithLocalValue(WithItem anItem)
  {
    if (anItem == null) throw new ArgumentNullException("anItem");
    p_Item = anItem;
  }

  public override String ToString()
  {
    if (p_Item == null) return ResourceManager.eInvalidLocal;
    return p_Item.Name;
  }

  public override ValueKind Kind { get { return ValueKind.WithLocalVar; } }
  public WithItem Item { get { return p_Item; } set { p_Item = value; } }

  #region Implementation

  private WithItem p_Item;

  #endregion
}

/// <summary>
/// The counter of a for statement.
/// </summary>
[Serializable]
public class ForLocalValue : Value
{
  public ForLocalValue()
  {
  }

  public ForLocalValue(ForStatement aStatement)
  {
    if (aStatement == null) throw new ArgumentNullException("aStatement");
    p_Statement = aStatement;
  }

  public override String ToString()
  {
    if (p_Statement == null) return ResourceManager.eInvalidLocal;
    return p_Statement.Name;
  }

  public override ValueKind Kind { get { return ValueKind.ForLocalVar; } }
  public ForStatement Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private ForStatement p_Statement;

  #endregion
}

/// <summary>
/// The item variable of a for-each statement, or its index variable when Index is set.
/// </summary>
[Serializable]
public class ForInLocalValue : Value
{
  public ForInLocalValue()
  {
  }

  public ForInLocalValue(ForInStatement aStatement, Boolean aIndex = false)
  {
    if (aStatement == null) throw new ArgumentNullException("aStatement");
    p_Statement = aStatement;
    p_Index = aIndex;
  }

  public override String ToString()
  {
    if (p_Statement == null) return ResourceManager.eInvalidLocal;
    return p_Index ? p_Statement.IndexName : p_Statement.Name;
  }

  public Boolean Index { get { return p_Index; } set { p_Index = value; } }
  public override ValueKind Kind { get { return ValueKind.ForInLocalVar; } }
  public ForInStatement Statement { get { return p_Statement; } set { p_Statement = value; } }

  #region Implementation

  private Boolean p_Index;
  private ForInStatement p_Statement;

  #endregion
}
