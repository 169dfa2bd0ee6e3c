namespace BranoMex.Prirara.Cirrus.Values;

using System;
using System.Collections.Generic;

/// <summary>
/// Base of every node in a code tree's expressions. Serializable, so trees built by an aspect in
/// its own application domain reach the compiler by value. ToString gives the value as source text.
/// </summary>
[Serializable]
public abstract class Value
{
  public abstract ValueKind Kind { get; }
}

/// <summary>
/// A value that carries an ordered argument list, such as a call, a constructor call or an index.
/// </summary>
[Serializable]
public abstract class ParameterizedValue : Value
{
  public List<Value> Parameters { get { return p_Parameters; } }

  #region Implementation

  private List<Value> p_Parameters = new List<Value>();

  #endregion
}
