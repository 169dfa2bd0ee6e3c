namespace App.Codegen;

using System;

// The back end's kinds and node contracts that Builders.cs and BackEnd.MethodDefinitionNode name but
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

  // The codegen files' names (StackOp.X, Operation.X, SimpleOpCode.X, OpKind.X): the plain forms are the
  // signed/float ones; the Integer forms are chosen where Helpers.IsIntegerKindCode (the unsigned
  // kinds) holds, so they are the unsigned instructions.
  Sub = Subtract, Mul = Multiply, Div = Divide, Rem = Remainder, Shl = ShiftLeft, Shr = ShiftRight,
  AddInteger = AddUnsigned, SubInteger = SubtractUnsigned, MulInteger = MultiplyUnsigned,
  DivInteger = DivideUnsigned, RemInteger = RemainderUnsigned, ShrInteger = ShiftRightUnsigned,
  SubUnsigned = SubtractUnsigned, MulUnsigned = MultiplyUnsigned, DivUnsigned = DivideUnsigned,
  Ceq = Equal, CompareEqual = Equal, Cne = NotEqual, Clt = Less, Cgt = Greater, Cle = LessOrEqual, Cge = GreaterOrEqual,
  CltInteger = LessUnsigned, CgtInteger = GreaterUnsigned, CleInteger = LessOrEqualUnsigned, CgeInteger = GreaterOrEqualUnsigned,
  NotNull = IsNotNull, BitwiseNot = Not, Duplicate = Dup,
  // Emitter's name for Assigned (assigned() of a reference: not nil).
  CheckNotNull = Assigned,
  // A Char (type code 2) made a String (13): new string(c, 1), the helper constructor call.
  ConvertToString = NewHelperObject, ConvertToPointer = NewHelperObject, Convert = NewHelperObject,
  // ExpressionPumper: the two operands of an address computation combined into one.
  ݯ = Add,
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

  // The codegen files' names (ConvOpCode.X, NumericConversion.X, ConversionKind.X).
  ConvChar = Char, ConvI1 = SByte, ConvU1 = Byte, ConvI2 = Int16, ConvU2 = UInt16, ConvI4 = Int32, ConvU4 = UInt32,
  ConvI8 = Int64, ConvU8 = UInt64, ConvR4 = Single, ConvR8 = Double, ConvI = IntPtr, ConvU = UIntPtr,
  NativeInt = IntPtr, ToNativeInt = IntPtr,
  // ExpressionPumper: an array index of another kind than Int32 (kind code 7) made an Int32.
  ヶ = Int32,
  // ExpressionPumper: a pointer nil literal (0) made a native int.
  ヾ = IntPtr,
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
  /// <summary>Names and types the parameter (a var/out parameter's type is its by-reference type).</summary>
  void Define(string name, ITypeScope type);
}

public interface ILocalBuilder {
  void Define(string name, ITypeScope type);
}

public interface IGenericParamBuilder {
  /// <summary>A type the argument must derive from or implement.</summary>
  void AddConstraint(ITypeScope type);
  /// <summary>The class, record (value type) and new() constraints.</summary>
  void SetKindConstraints(bool referenceType, bool valueType, bool defaultConstructor);
}

public interface IEnumMemberBuilder {
  /// <summary>The member's value, of the enum's underlying type.</summary>
  void SetConstant(object value);
}

public interface IPropertyBuilder {
  /// <summary>The property's type and its read and write methods (either may be null).</summary>
  void Define(ITypeScope type, IReference getter, IReference setter);
}

public interface IEventBuilder {
  /// <summary>The event's delegate type and its add, remove and raise methods (raise may be null).</summary>
  void Define(ITypeScope type, IReference adder, IReference remover, IReference raiser);
}

/// <summary>A custom attribute: its constructor and its encoded arguments.</summary>
public interface ICustomAttribute {
  IReference Constructor { get; }
  byte[] Data { get; }
}
