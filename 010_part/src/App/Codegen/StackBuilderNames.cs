namespace App.Codegen;

/// <summary>
/// The names the codegen files (App/Codegen/*) call IStackBuilder's instructions by, each the
/// instruction of Builders.cs it emits (MethodDefinitionNode implements them): the files were
/// written against the emitter under several vocabularies.
/// </summary>
internal static class StackBuilderNames {
  public static void Emit(this IStackBuilder builder, Operation op) { builder.EmitOperation(op); }
  public static void EmitOp(this IStackBuilder builder, Operation op) { builder.EmitOperation(op); }
  public static void Ԧ(this IStackBuilder builder, Operation op) { builder.EmitOperation(op); }

  public static object DefineLabel(this IStackBuilder builder) { return builder.GetCodeGen(); }
  public static void MarkLabel(this IStackBuilder builder, object label) { builder.SetCodeGen(label); }
  public static void EmitJump(this IStackBuilder builder, ScopeKind kind, object label) { builder.EmitBranch(kind, label); }
  public static void キ(this IStackBuilder builder, ScopeKind kind, object label) { builder.EmitBranch(kind, label); }

  public static void EmitLoadArgument(this IStackBuilder builder, int index, bool address) { builder.EmitLoadArg(index, address); }
  public static void LoadLocal(this IStackBuilder builder, int index, bool address) { builder.EmitLoadLocal(index, address); }
  public static void ゟ(this IStackBuilder builder, int index, bool address) { builder.EmitLoadLocal(index, address); }
  /// <summary>A store into a local (Builders.cs's EmitLdcI4 writes stloc).</summary>
  public static void StoreLocal(this IStackBuilder builder, int index) { builder.EmitLdcI4(index); }
  /// <summary>A store into an argument (starg).</summary>
  public static void ゞ(this IStackBuilder builder, int index) { builder.EmitStoreArg(index); }

  public static void EmitInt(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitInt(this IStackBuilder builder, uint value) { builder.EmitInt32(value); }
  public static void EmitInteger(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitLoadConstant(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void ィ(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void PushInt32(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitLong(this IStackBuilder builder, long value) { builder.EmitInt64(value); }
  public static void EmitLong(this IStackBuilder builder, ulong value) { builder.EmitInt64(value); }
  public static void EmitBool(this IStackBuilder builder, bool value) { builder.EmitBoolean(value); }
  public static void EmitLoadBool(this IStackBuilder builder, bool value) { builder.EmitBoolean(value); }
  public static void EmitLoadNull(this IStackBuilder builder) { builder.EmitNull(); }

  public static void EmitConversion(this IStackBuilder builder, ConversionTarget target) { builder.EmitConvert(target); }
  public static void ォ(this IStackBuilder builder, ConversionTarget target) { builder.EmitConvert(target); }

  public static void EmitMember(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }
  public static void EmitInvoke(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }
  public static void EmitMethodCall(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }
  public static void オ(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }

  /// <summary>box (Builders.cs's EmitLoadType writes box).</summary>
  public static void EmitBox(this IStackBuilder builder, ITypeScope type) { builder.EmitLoadType(type); }
  public static void EmitCastValue(this IStackBuilder builder, ITypeScope type, bool any) { builder.EmitUnbox(type, any); }
  public static void EmitConvertTo(this IStackBuilder builder, ITypeScope type) { builder.EmitCastClass(type); }
  public static void EmitCastResult(this IStackBuilder builder, ITypeScope type) { builder.EmitCastClass(type); }
  public static void EmitIsInstance(this IStackBuilder builder, ITypeScope type) { builder.EmitIsInst(type); }
  public static void EmitInitObject(this IStackBuilder builder, ITypeScope type) { builder.EmitInitObj(type); }
  /// <summary>
  /// The value of type at the address on the stack (ldind/ldobj): EmitTypeLoad's, after the unbox
  /// of a boxed value to its address.
  /// </summary>
  public static void EmitTypeToken(this IStackBuilder builder, ITypeScope type) { builder.EmitLoadIndirect(type); }

  // A typed reference (ExpressionPumper): its address read out, the value loaded or stored through
  // it, and an address made into one.
  public static void コ(this IStackBuilder builder, ITypeScope type) { builder.EmitRefAnyVal(type); }
  public static void ゲ(this IStackBuilder builder, ITypeScope type) { builder.EmitLoadIndirect(type); }
  public static void サ(this IStackBuilder builder, ITypeScope type) { builder.EmitStoreIndirect(type); }
  public static void ゴ(this IStackBuilder builder, ITypeScope type) { builder.EmitMkRefAny(type); }

  // ExpressionPumper's field and array instructions (its member access, static field, new-array
  // and element cases).
  public static void ヂ(this IStackBuilder builder, IMemberReference field, bool address) { builder.EmitLoadField(field, address); }
  public static void ツ(this IStackBuilder builder, IMemberReference field) { builder.EmitStoreField(field); }
  public static void ッ(this IStackBuilder builder, IMemberReference field, bool address) { builder.EmitLoadStaticField(field, address); }
  public static void ヅ(this IStackBuilder builder, IMemberReference field) { builder.EmitStoreStaticField(field); }
  public static void シ(this IStackBuilder builder, ITypeScope type) { builder.EmitNewArray(type); }
  public static void ジ(this IStackBuilder builder, ITypeScope type, bool address) { builder.EmitLoadElement(type, address); }
  public static void ス(this IStackBuilder builder, ITypeScope type) { builder.EmitStoreElement(type); }
  public static void ズ(this IStackBuilder builder, ITypeScope type, object field) { builder.EmitInitializeArray(type, field); }

  // ExpressionPumper's typeof/methodof/fieldof/constructorof cases, a method's address and a
  // nullable null made in a temporary.
  public static void セ(this IStackBuilder builder, ITypeScope type) { builder.EmitTypeOf(type); }
  public static void ゼ(this IStackBuilder builder, ITypeScope type, IReference method) { builder.EmitMethodOf(type, method); }
  public static void ゾ(this IStackBuilder builder, ITypeScope type, IMemberReference field) { builder.EmitFieldOf(type, field); }
  public static void ソ(this IStackBuilder builder, ITypeScope type, IReference constructor) { builder.EmitConstructorOf(type, constructor); }
  public static void タ(this IStackBuilder builder, IReference method, bool isVirtual) { builder.EmitLoadFunction(method, isVirtual); }
  public static void ザ(this IStackBuilder builder, ITypeScope type) { builder.EmitInitObj(type); }
}

/// <summary>
/// ExpressionEmitter's and ExpressionPumper's names for more of IStackBuilder's instructions.
/// </summary>
internal static class StackBuilderNames2 {
  /// <summary>sizeof (ExpressionPumper's ReturnExpression case).</summary>
  public static void チ(this IStackBuilder builder, ITypeScope type) { builder.EmitSizeOf(type); }

  /// <summary>A bounded array's storage as a pointer to its first element (the fixed buffer's address).</summary>
  public static void EmitArrayStart(this IStackBuilder builder, CoreModel.TypeReference array) { builder.EmitFixedBufferAddress(array); }

  /// <summary>
  /// The message argument of the range-check error's constructor: nil, so the exception keeps its
  /// own message (the compiler's message texts are not in this build).
  /// </summary>
  public static void EmitPushValue(this IStackBuilder builder) { builder.EmitNull(); }
}
