namespace App.Codegen;

using System;

// The back end's kinds and node contracts that Builders.cs and Ӕ.MethodDefinitionNode name but
// nothing declared. MethodDefinitionNode's IAstType/ITypeRef are ITypeScope, IMethodNode is
// IReference, IFieldNode is IMemberReference, IGenericParameterNode is IGenericParamBuilder,
// ILocalNode is ILocalBuilder, IParameterNode is IParameterBuilder, IMethodDefinitionNode is
// IMethodBuilder, ITypeDefinition is ITypeBuilder and IEmitContext is EmitContext.

/// <summary>
/// The stack operations IStackBuilder.Emit writes; the comparisons and Assigned stay pending so
/// that a following EmitBranch can fold them into one compare-and-branch.
/// </summary>
public enum Operation : int {
  None,
  Volatile,
  Nop,
  NewHelperObject,
  Return,
  Pop,
  Add,
  Subtract,
  Multiply,
  AddWrapped,
  DivideWrapped,
  SubtractWrapped,
  MultiplyWrapped,
  AddUnsigned,
  SubtractUnsigned,
  MultiplyUnsigned,
  Divide,
  Remainder,
  Less,
  Greater,
  LessUnsigned,
  GreaterUnsigned,
  LessOrEqual,
  GreaterOrEqual,
  LessOrEqualUnsigned,
  GreaterOrEqualUnsigned,
  Equal,
  NotEqual,
  DivideUnsigned,
  RemainderUnsigned,
  And,
  Or,
  Xor,
  ShiftLeft,
  ShiftRight,
  ShiftRightUnsigned,
  IsNotNull,
  IsNull,
  Rethrow,
  Throw,
  Dup,
  LogicalNot,
  Not,
  Negate,
  Assigned,
}

/// <summary>What a condition is known to be before it runs (a boolean constant decides it).</summary>
public enum AccessKind : int {
  Unknown,
  AlwaysTrue,
  AlwaysFalse,
  Always = AlwaysTrue,
  Never = AlwaysFalse,
}

/// <summary>The primitive a conv instruction converts the top of the stack to.</summary>
public enum ConversionTarget : int {
  None,
  Boolean,
  Char,
  SByte,
  Byte,
  Int16,
  UInt16,
  Int32,
  UInt32,
  Int64,
  UInt64,
  Single,
  Double,
  IntPtr,
  UIntPtr,
}

/// <summary>A method whose name and flags the runtime fixes (.ctor, .cctor, Finalize).</summary>
public enum SpecialMethodType : int {
  None,
  Ctor,
  Cctor,
  Finalizer,
}

/// <summary>Whether a method body is IL (Managed) or supplied by the runtime (delegates).</summary>
public enum ImplementationKind : int {
  Managed,
  Runtime,
}

/// <summary>What a defined type is: a class, or a record (a value type).</summary>
public enum TypeCategory : int {
  Class,
  Record,
}

public enum TypeLayout : int {
  Auto,
  Sequential,
  Explicit,
}

/// <summary>A field, or another member that an instruction takes as a token.</summary>
public interface IMemberReference {
}

public interface IParameterBuilder {
}

public interface ILocalBuilder {
}

public interface IGenericParamBuilder {
}

public interface IEnumMemberBuilder {
}

public interface IPropertyBuilder {
}

public interface IEventBuilder {
}

/// <summary>A custom attribute: its constructor and its encoded arguments.</summary>
public interface ICustomAttribute {
  IReference Constructor { get; }
  byte[] Data { get; }
}
