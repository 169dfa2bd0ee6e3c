/*
 * Declares the read-only and editable interfaces for generic parameters, generic instantiations,
 * arrays, fields, events and attributes of a code model. Each editable variant, such as
 * IFieldDefinition, IAttributeDefinition or IEventDefinition, extends its read-only counterpart
 * and redeclares some of its properties so they gain setters. Code holding the definition can
 * change what other code reads through the base interface. Attributes are reached by index through
 * their providers, and so are an attribute's positional parameters and its named parameters (name,
 * value and a property flag).
 */
namespace BranoMex.Prirara.Cirrus;

using System;
using BranoMex.Prirara.Cirrus.Values;
using BranoMex.Prirara.Cirrus.Implementation;

public enum GenericParameterVariance
{
  None,
  Out,
  In
}

public interface IGenericParameterType : IType
{
	GenericParameterVariance Variance { get; }
	bool IsReferenceType { get; }
	bool IsValueType { get; }
	bool HasEmptyConstructor { get; }
	/// <summary>
	/// Constraints are read by index, with ConstraintCount giving how many there are.
	/// </summary>
	IType GetConstraint(int no);
	int ConstraintCount { get; }
}

public interface IGenericInstantiationType : IType
{
  IType GetParameter(Int32 no);
  IType GenericType { get; }
  Int32 ParameterCount { get; }
}

public interface IArrayType : IType
{
  IType SubType { get; }
}

public interface IField : IMember
{
  bool ReadOnly { get; }
  IType Type { get; }
  bool Volatile { get; }
}

public interface IFieldDefinition : IMemberDefinition, IField, IAttributeDefinitionProvider
{
  BranoMex.Prirara.Cirrus.Values.Value InitialValue {
    get;
    set;
  }
  /// <summary>
  /// Redeclared with new so an editable field gains a setter while IField users keep the read-only
  /// view; Type and Volatile below follow the same pattern.
  /// </summary>
  new bool ReadOnly {
    get;
    set;
  }
  new IType Type {
    get;
    set;
  }
  new bool Volatile {
    get;
    set;
  }
}

public enum ElementKind    {
  Type,
  Method,
  Field,
  Property,
  Event,
  Constant,
  Parameter
}

public interface IElementDefinition : IPosition
{
  ElementKind ElementKind { get; }
}

public interface IAttributesProvider
{
  IAttribute GetAttribute(Int32 no);
  Int32 AttributeCount { get; }
}

public interface IAttributeDefinitionProvider : IAttributesProvider
{
  IAttributeDefinition AddAttribute();
  IAttributeDefinition AddAttribute(IType aType, params Value[] aValues);
  void ClearAttributes();
  /// <summary>
  /// Same signature as IAttributesProvider.GetAttribute, but it returns the editable
  /// IAttributeDefinition so callers can change the attribute they get back.
  /// </summary>
  IAttributeDefinition GetAttribute(Int32 no);
  void RemoveAttribute(Int32 no);
}

public interface IAttribute
{
  /// <summary>
  /// Named parameters are addressed by index across these three getters, so one index selects the
  /// flag, name and value of the same entry.
  /// </summary>
  bool GetNamedParameterIsProperty(Int32 no);
  
  String GetNamedParameterName(Int32 no);
  
  BranoMex.Prirara.Cirrus.Values.Value GetNamedParameterValue(Int32 no);
  
  BranoMex.Prirara.Cirrus.Values.Value GetParameter(Int32 no);
  IMethod Constructor {
    get;
  }
  Int32 NamedParameterCount {
    get;
  }
  Int32 ParameterCount {
    get;
  }
  IType Type {
    get;
  }
}

public interface IAttributeDefinition : IAttribute
{
  void AddNamedParameter(String name, BranoMex.Prirara.Cirrus.Values.Value value);
  void AddParameter(BranoMex.Prirara.Cirrus.Values.Value value);
  void DeleteNamedParameter(Int32 no);
  void DeleteParameter(Int32 no);
  void ResolveMembers();
  void SetNamedParameterValue(Int32 no, BranoMex.Prirara.Cirrus.Values.Value value);
  void SetParameter(Int32 no, BranoMex.Prirara.Cirrus.Values.Value value);
  new IType Type {
    get;
    set;
  }
}

public interface IEvent : IMember
{
  IType Type {
    get;
  }
  IMethod AddMethod {
    get;
  }
  IMethod RemoveMethod {
    get;
  }
  IMethod RaiseMethod {
    get;
  }
}

public interface IEventDefinition : IMemberDefinition, IEvent, IAttributeDefinitionProvider
{
  bool ImplicitField {
    get;
  }
  IFieldDefinition GetImplicitField();
  
  void SetMember(IFieldDefinition field, Boolean aRaise);
  IType Type {
    set;
    get;
  }
  /// <summary>
  /// Redeclares the accessor methods as IMethodDefinition with setters, hiding the IMethod getters
  /// inherited from IEvent.
  /// </summary>
  IMethodDefinition AddMethod {
    set;
    get;
  }
  IMethodDefinition RemoveMethod {
    set;
    get;
  }
  IMethodDefinition RaiseMethod {
    get;
    set;
  }
}
