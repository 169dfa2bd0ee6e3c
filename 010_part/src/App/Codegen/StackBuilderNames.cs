namespace App.Codegen;

/// <summary>
/// The names the codegen files (App/Codegen/*) call IStackBuilder's instructions by, each the
/// instruction of Builders.cs it emits (MethodDefinitionNode implements them): the files were
/// written against the emitter under several vocabularies.
/// </summary>
internal static class StackBuilderNames {
  public static void Emit(this IStackBuilder builder, Operation op) { builder.EmitOperation(op); }
  public static void EmitOp(this IStackBuilder builder, Operation op) { builder.EmitOperation(op); }

  public static object DefineLabel(this IStackBuilder builder) { return builder.GetCodeGen(); }
  public static void MarkLabel(this IStackBuilder builder, object label) { builder.SetCodeGen(label); }
  public static void EmitJump(this IStackBuilder builder, ScopeKind kind, object label) { builder.EmitBranch(kind, label); }

  public static void EmitLoadArgument(this IStackBuilder builder, int index, bool address) { builder.EmitLoadArg(index, address); }
  public static void LoadLocal(this IStackBuilder builder, int index, bool address) { builder.EmitLoadLocal(index, address); }
  /// <summary>A store into a local (Builders.cs's EmitLdcI4 writes stloc).</summary>
  public static void StoreLocal(this IStackBuilder builder, int index) { builder.EmitLdcI4(index); }

  public static void EmitInt(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitInt(this IStackBuilder builder, uint value) { builder.EmitInt32(value); }
  public static void EmitInteger(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitLoadConstant(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void PushInt32(this IStackBuilder builder, int value) { builder.EmitInt32(value); }
  public static void EmitLong(this IStackBuilder builder, long value) { builder.EmitInt64(value); }
  public static void EmitLong(this IStackBuilder builder, ulong value) { builder.EmitInt64(value); }
  public static void EmitBool(this IStackBuilder builder, bool value) { builder.EmitBoolean(value); }
  public static void EmitLoadBool(this IStackBuilder builder, bool value) { builder.EmitBoolean(value); }
  public static void EmitLoadNull(this IStackBuilder builder) { builder.EmitNull(); }

  public static void EmitConversion(this IStackBuilder builder, ConversionTarget target) { builder.EmitConvert(target); }

  public static void EmitMember(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }
  public static void EmitInvoke(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }
  public static void EmitMethodCall(this IStackBuilder builder, RefKind kind, IReference target) { builder.EmitCall(kind, target); }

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
}

/// <summary>
/// ExpressionEmitter's names for more of IStackBuilder's instructions.
/// </summary>
internal static class StackBuilderNames2 {
  /// <summary>A bounded array's storage as a pointer to its first element (the fixed buffer's address).</summary>
  public static void EmitArrayStart(this IStackBuilder builder, CoreModel.TypeReference array) { builder.EmitFixedBufferAddress(array); }

  /// <summary>
  /// The message argument of the range-check error's constructor: nil, so the exception keeps its
  /// own message (the compiler's message texts are not in this build).
  /// </summary>
  public static void EmitPushValue(this IStackBuilder builder) { builder.EmitNull(); }
}
