/*
 * Declares the interfaces a code generator writes through. ITypeBuilder creates fields, methods,
 * properties, events and nested types, and each of these has its own builder. IMethodBuilder also
 * emits the method body as stack operations through IStackBuilder. ITypeScope is the common type
 * handle, so a type still being built can be passed wherever a type operand is expected. The enums
 * pick a branch condition, a call form or a target feature, and several of their members are
 * aliases that share one value. Exception blocks are tied together by the object EndTry returns,
 * which every handler call for that try receives.
 */
namespace App.Codegen;

#region Import Directives

using System;
#endregion

/// <summary>
/// The alias members (True, False and the two one-letter names) reuse existing values, so True
/// equals IfTrue (2); a switch may label each value only once, under either name.
/// </summary>
public enum ScopeKind : int {
  Always = 0,
  IfFalse = 1,
  IfTrue = 2,
  Leave = 3,
  UnlessLess = 4,
  UnlessGreater = 5,
  UnlessEqual = 6,
  UnlessNotEqual = 7,
  // an unsigned range test (ExpressionEmitter's subrange check: value - low <= high - low)
  IfLessOrEqualUnsigned = 8,
  // the codegen files' names
  True = IfTrue,
  False = IfFalse,
  // ExpressionPumper's: a null operand's jump (brfalse), the jump over the null handler
  ㄅ = IfFalse, キ = Always,
}

/// <summary>
/// Only three values exist, and each capability name equals one of Value0 to Value2, so EnumBlob
/// and Value0 are the same value, 0.
/// </summary>
public enum LinkKind : int {
  Value0 = 0,
  Value1 = 1,
  Value2 = 2,
  // What a target platform may support (CodeGenerator.Supports): an array of enum items stored as
  // a read-only blob, the same for a static (bounded) array, a value type's constructor called on
  // its storage in place.
  EnumBlob = Value0, StaticArrayEnumBlob = Value1, InPlaceValueTypeInit = Value2,
}

/// <summary>
/// IStackBuilder.MarkSequencePoint takes this as its document argument, and
/// IMethodBuilder.EmitBranchTarget takes it as its writer.
/// </summary>
public interface IResourceWriter {
  void WriteSignature(string value);
  void SetModuleId(Guid id);
  void SetAssemblyId(Guid id);
  void SetTypeId(Guid id);
}

public enum RefKind : int {
  Call = 0,
  NewObject = 1,
  /// <summary>
  /// Virtual is an alias of this value, 2, while Direct and the one-letter name are aliases of
  /// Call, 0.
  /// </summary>
  CallVirtual = 2,
  // the codegen files' names
  Direct = Call,
  // ExpressionPumper: an array's Get/Set/Address method, called on the instance
  ᑹ = Call,
  Virtual = CallVirtual,
}

public interface IReference {
  IReference MakeGeneric(ITypeScope[] arguments);
}

/// <summary>
/// ITypeBuilder extends this interface, so a type under construction is accepted by SetBaseType,
/// EmitNewArray, EmitCastClass and every other call that takes an ITypeScope.
/// </summary>
public interface ITypeScope {
  IReference ResolveType(CoreModel.MethodSymbol symbol);
  IMemberReference ResolveMember(CoreModel.MemberDefinition symbol);
  int GetTypeCode();
  bool IsValueType();
  ITypeScope GetUnderlyingType();
}

public interface ITypeBuilder : ITypeScope {
  void SetLocation(CoreModel.SourcePosition span);
  IFieldBuilder AddField(string name, bool isStatic);
  IMethodBuilder DefineMethod(string name, bool isStatic);
  IEnumMemberBuilder DefineEnumMember(string name);
  /// <summary>
  /// Returns an ITypeBuilder, so a nested type is filled in with the same calls as the type that
  /// contains it.
  /// </summary>
  ITypeBuilder AddNestedType(string name);
  IPropertyBuilder DefineProperty(string name);
  IEventBuilder DefineEvent(string name);
  IGenericParamBuilder DefineGenericParameter(string name);
  IGenericParamBuilder GetGenericParameter(int index);
  void SetVisibility(CoreModel.MemberVisibility visibility, bool nested);
  void SetSealed(bool value);
  void SetCategory(TypeCategory category);
  void SetLayout(TypeLayout layout);
  void SetAbstract(bool value);
  void SetInterface(bool value);
  void SetBaseType(ITypeScope type);
  void SetSerializable(bool value);
  void AddAttribute(ICustomAttribute attribute);
  void AddInterface(ITypeScope type);
  void AddMethodOverride(IReference body, IReference declaration);
  void EmitInt(int value);
  bool Finish();
  int GetOffset();
}

/// <summary>
/// Extends IMemberReference, so a field being built can be handed straight to EmitLoadField,
/// EmitStoreField and the static field calls.
/// </summary>
public interface IFieldBuilder : IMemberReference {
  void SetVisibility(CoreModel.MemberVisibility visibility);
  void SetStatic(bool value);
  void SetSpecialName(bool value);
  void SetLiteral(bool value);
  void SetFieldType(ITypeScope type);
  bool IsLiteral();
  void SetInitOnly(bool value);
  /// <summary>A literal field's value (a constant of the field's type).</summary>
  void SetConstant(object value);
}

/// <summary>
/// Extending IReference lets the method be the target of EmitCall or EmitLoadFunction, and
/// extending IStackBuilder means its body is emitted on the builder itself.
/// </summary>
public interface IMethodBuilder : IReference, IStackBuilder {
  void SetVisibility(CoreModel.MemberVisibility visibility);
  void MarkSpecialName(bool value);
  void MarkRTSpecialName(bool value);
  void MarkFinal(bool value);
  void SetSpecialName(SpecialMethodType kind);
  void SetMethodFlags(CoreModel.MethodFlags flags);
  void AddParams(int count);
  void Complete();
  /// <summary>
  /// Reads a parameter by index among those AddParams declared; GetLocalAt does the same for the
  /// locals from AddLocals.
  /// </summary>
  IParameterBuilder GetParamAt(int index);
  void SetReturnType(ITypeScope type);
  void SetImplementation(ImplementationKind kind);
  void CommitLocals();
  void SetMaxStack(int size);
  ILocalBuilder GetLocalAt(int index);
  object GetCilWriter();
  void AddLocals(int count);
  void BeginCode(EmitContext context);
  IGenericParamBuilder AddGenericParameter(string name);
  IGenericParamBuilder GetGenericParameter(int index);
  void EmitTypeToken(Core.IBuildInfo info);
  void EmitBranchTarget(IResourceWriter writer);
  /// <summary>Makes the method the executable's entry point.</summary>
  void DeclareEntryPoint();
}

public interface IStackBuilder {
  object GetCodeGen();
  void SetCodeGen(object codeGen);
  object PopCodeGen();
  void EmitLoadArg(int index, bool address);
  void EmitStoreArg(int index);
  void EmitLoadLocal(int index, bool address);
  void EmitLdcI4(int value);
  void EmitOperation(Operation code);
  void EmitNull();
  void EmitBoolean(bool value);
  void EmitInt32(int value);
  void EmitInt64(long value);
  /// <summary>
  /// The uint and ulong overloads sit beside the int and long ones, and the compiler picks by the
  /// argument's static type, so 5u goes to EmitInt32(uint) and 5 goes to EmitInt32(int).
  /// </summary>
  void EmitInt32(uint value);
  void EmitInt64(ulong value);
  void EmitString(string value);
  void EmitDouble(double value);
  void EmitSingle(float value);
  void EmitChar(char value);
  void EmitConvert(ConversionTarget target);
  void EmitCall(RefKind kind, IReference target);
  void EmitConstrainedCall(ITypeScope type, IReference target);
  /// <summary>
  /// kind picks the condition from ScopeKind, and the label is passed as an untyped object.
  /// </summary>
  void EmitBranch(ScopeKind kind, object label);
  void EmitLoadType(ITypeScope type);
  void EmitUnbox(ITypeScope type, bool any);
  void EmitCastClass(ITypeScope type);
  void EmitIsInst(ITypeScope type);
  void EmitLoadIndirect(ITypeScope type);
  void EmitRefAnyVal(ITypeScope type);
  void EmitNewArray(ITypeScope type);
  void EmitMkRefAny(ITypeScope type);
  void EmitStoreElement(ITypeScope type);
  void EmitTypeOf(ITypeScope type);
  /// <summary>
  /// With address set to true the call asks for the element's address rather than its value;
  /// EmitLoadArg, EmitLoadLocal and the field loads take the same flag.
  /// </summary>
  void EmitLoadElement(ITypeScope type, bool address);
  void EmitStoreIndirect(ITypeScope type);
  void EmitInitializeArray(ITypeScope type, object field);
  void EmitSizeOf(ITypeScope type);
  void EmitMethodOf(ITypeScope type, IReference target);
  void EmitConstructorOf(ITypeScope type, IReference target);
  void EmitFieldOf(ITypeScope type, IMemberReference field);
  void EmitLoadFunction(IReference method, bool isVirtual);
  void EmitInitObj(ITypeScope type);
  void EmitLoadField(IMemberReference field, bool address);
  void EmitLoadStaticField(IMemberReference field, bool address);
  void EmitStoreField(IMemberReference field);
  void EmitStoreStaticField(IMemberReference field);
  void EmitGenericHelperCall(CoreModel.TypeReference type);
  void EmitFixedBufferAddress(CoreModel.TypeReference type);
  void EmitArgList(object[] args);
  void OpenScope();
  /// <summary>
  /// Closes the try part; the returned block is what BeginFinally, BeginCatch and the filter calls take.
  /// </summary>
  object EndTry();
  void EndFinally(object block);
  /// <summary>
  /// Like BeginCatch and BeginFinally, this takes the block EndTry returned, so all handlers of one
  /// try share that object.
  /// </summary>
  void BeginFilter(object block);
  void BeginCatch(object block, ITypeScope type);
  void EndCatch(object block, ITypeScope type);
  void BeginFilterHandler(object block);
  /// <summary>
  /// Returns the filter's start label, which EndFilterHandler takes.
  /// </summary>
  object EndFilter(object block);
  void BeginFinally(object block);
  void EndFilterHandler(object block, object filterLabel);
  void BeginTry();
  void EmitDebugLocal(int index, string name);
  void CloseScope();
  /// <summary>
  /// Takes a start line and column, an end line and column, and the document the span belongs to.
  /// </summary>
  void MarkSequencePoint(int startLine, int startColumn, int endLine, int endColumn, IResourceWriter document);
}
