/*
 * Emits stack code for unary expression nodes and for conversions through user-defined cast
 * operators. EmitUnaryNode first offers a non-lifted cast to EmitUserConversion. If none of the
 * operators found there fits, it pushes the operand (or a constant true) and then the opcodes for
 * the operator. EmitUserConversion searches the source and target types' operator lists in a fixed
 * order, and TryConversionOperators narrows each list and emits a static call to the first match.
 * For lifted operators the operand sits in a temporary, and code branches around the operator when
 * the nullable has no value.
 */
namespace App.Codegen
{
    using CoreModel;
    using OpCode = Metadata.OpCode;
    using ConstantNode = CodeModel.ConstantInitializer;
    using App.Semantics;

    internal partial class CodeGenerator
    {
        /// <summary>ExpressionEmitter.cs's name for EmitUnaryNode.</summary>
        internal static bool EmitUnaryOperation(EmitContext ctx, UnaryNode el)
        {
            return EmitUnaryNode(ctx, el);
        }

        internal static bool EmitUnaryNode(EmitContext ctx, UnaryNode el)
        {
            // The operand's type is resolved in the context of the scope's owner. Every later
            // decision about how to load and convert the operand is made on this type, while
            // resultType is the node's own type.
            TypeReference lValType = ctx.Resolver.ResolveInContext((TypeReference)ctx.Scope.Owner, ctx.Resolver.GetArgumentType(ctx.Scope, el.Operand));
            TypeReference resultType = el.Type;

            // Only a NoMatch result falls through to the built-in handling below; Failed and
            // Success end the method here.
            if ((el.Operator == OperatorKind.ExplicitCast || el.Operator == OperatorKind.Cast) && !el.Lifted) // Cast: as the parsers and resolvers make it
            {
                switch (EmitUserConversion(ctx, lValType, resultType, el.Operand))
                {
                    case ResolveResult.Failed:
                        return false;
                    case ResolveResult.Success:
                        return true;
                }
            }

            // A non-null exit and a resultSTO other than -1 are set together, only on the lifted
            // path, and the tail of the method checks them to finish that path.
            object exit = null;
            int resultSTO = -1;

            // A Not over an inner Not, or a Negate over an inner Negate, with the same result type
            // collapses to the inner operand, so only one operand is emitted and no operator.
            if (el.Operand != null && el.Operand.ValueKind == ValueKind.Unary && OverloadResolver.SameType(el.Type, ((UnaryNode)el.Operand).Type, false))
            {
                UnaryNode inner = (UnaryNode)el.Operand;
                if ((el.Operator == OperatorKind.Not && inner.Operator == OperatorKind.Not) || (el.Operator == OperatorKind.Negate && inner.Operator == OperatorKind.Negate))
                    return EmitNode(ctx, inner.Operand, EmitMode.Value);
            }

            // For Assigned on a nullable operand, a value-type operand is emitted by address and a
            // reference operand by value, and EmitLoadHasValue then reads whether it holds a
            // value. The Assigned case below adds no further test for these.
            if (lValType != null && lValType.IsNullable && el.Operator == OperatorKind.Assigned)
            {
                if (lValType.IsValueType)
                    EmitNode(ctx, el.Operand, EmitMode.Address);
                else
                    EmitNode(ctx, el.Operand, EmitMode.Value);
                EmitLoadHasValue(ctx, lValType);
            }
            else if (lValType == null || !lValType.IsValueType || lValType.IsEnum || lValType.TypeCode == 15 || lValType.TypeCode == 16 || el.Operator != OperatorKind.Assigned)
            {
                // Both nullable types are unwrapped to their first generic argument, so the switch
                // applies the operator to the underlying value. When HasValue is false, the branch
                // to exit skips the operator entirely.
                if (el.Lifted)
                {
                    exit = ctx.Builder.GetCodeGen();
                    if (lValType != null && lValType.IsNullable)
                        lValType = lValType.GetGenInstParam(0);
                    if (resultType != null && resultType.IsNullable)
                        resultType = resultType.GetGenInstParam(0);

                    TypeReference tempLValType = ctx.Resolver.GetArgumentType(ctx.Scope, el.Operand);
                    resultSTO = ctx.Scope.AllocTemp(tempLValType);
                    if (!EmitNode(ctx, el.Operand, EmitMode.Value))
                        return false;
                    ctx.Builder.EmitLdcI4(resultSTO);
                    ctx.Builder.EmitLoadLocal(resultSTO, true);
                    EmitLoadHasValue(ctx, tempLValType);
                    ctx.HasPendingBranch = true;
                    ctx.Builder.EmitBranch(ScopeKind.IfFalse, exit);
                    ctx.Builder.EmitLoadLocal(resultSTO, true);
                    EmitLoadValueOrDefault(ctx, tempLValType);
                }
                else if (!EmitNode(ctx, el.Operand, EmitMode.Value))
                {
                    return false;
                }
            }
            else
            {
                // A non-nullable value type that is not an enum and not type code 15 or 16 is not
                // evaluated at all. True is pushed instead, and the Assigned case breaks without
                // adding code, so the result is the constant true.
                ctx.AdjustStack(1);
                ctx.Builder.EmitLoadBool(true);
            }

            // Modifier wrappers are stripped so that the TypeCode, IsEnum and IsValueType checks
            // below see the underlying type.
            while (lValType != null && lValType.Kind == TypeKind.Modified)
                lValType = lValType.ModActualType;

            switch (el.Operator)
            {
                case OperatorKind.Assigned:
                    // For type codes 15 and 16, the constant 0 is converted to Single or Double
                    // respectively and compared equal with the operand, leaving the comparison
                    // result on the stack.
                    if (lValType != null && (lValType.TypeCode == 15 || lValType.TypeCode == 16))
                    {
                        ((IStackBuilder)ctx.Builder).EmitLoadConstant(0);
                        if (lValType.TypeCode == 15)
                            ctx.Builder.EmitConvert(NumericKind.Single);
                        else
                            ctx.Builder.EmitConvert(NumericKind.Double);
                        ctx.Builder.Emit(StackOp.CompareEqual);
                    }

                    // A non-enum value type needs nothing more. An enum has its type loaded and
                    // then gets CheckNotNull, since it is not nullable. A reference type that is
                    // not nullable also ends with CheckNotNull.
                    if (lValType != null && lValType.IsValueType)
                    {
                        if (!lValType.IsEnum)
                            break;
                        ctx.Builder.EmitLoadType(ctx.Module.GetTypeRef(lValType));
                    }
                    if (lValType != null && !lValType.IsNullable)
                        ctx.Builder.Emit(StackOp.CheckNotNull);
                    break;
                case OperatorKind.Not:
                    // LogicalNot is used when the type, or a nullable's underlying type, has type
                    // code 1. Every other type gets BitwiseNot.
                    if (el.Type.TypeCode == 1 || (el.Type.IsNullable && el.Type.GetGenInstParam(0).TypeCode == 1))
                        ctx.Builder.Emit(StackOp.LogicalNot);
                    else
                    {
                        ctx.Builder.Emit(StackOp.BitwiseNot);
                        if (el.Type.TypeCode == 4 || el.Type.TypeCode == 6) // a Byte's (a Word's) complement stays one: not 5 is 250, not -6
                            ctx.Builder.EmitConvert(el.Type.TypeCode == 4 ? NumericKind.Byte : NumericKind.UInt16);
                    }
                    break;
                case OperatorKind.Negate:
                    ctx.Builder.Emit(StackOp.Negate);
                    break;
                case OperatorKind.ExplicitCast:
                case OperatorKind.Cast:
                case OperatorKind.Convert:
                case OperatorKind.InterfaceCast: // a using's item as the IDisposable it is disposed through (LowerSpecialCall)
                    // No code is emitted when the types are the same, or when both are reference
                    // types and the target is compatible with the source.
                    if (OverloadResolver.SameType(resultType, lValType, false)
                        || (!resultType.IsValueType && lValType != null && !lValType.IsValueType && resultType.IsCompatibleWith(lValType, null))
                        || (resultType != null && resultType.IsEnum && OverloadResolver.SameType(resultType, lValType, false)))
                        break;

                    // Any cast that involves an unmanaged pointer ends here. A numeric conversion
                    // is emitted only from a pointer source to a value-type target; otherwise
                    // nothing is emitted.
                    if (resultType.IsUnmanagedPtr || (lValType != null && lValType.IsUnmanagedPtr))
                    {
                        if (lValType != null && lValType.IsUnmanagedPtr && resultType.IsValueType)
                            EmitNumericConversion(ctx, lValType, resultType);
                        break;
                    }

                    if (resultType.IsValueType)
                    {
                        // Numeric-like sources go through EmitNumericConversion. If it declines,
                        // an InvalidTypecast error is reported with the two display names joined
                        // by "|", and the method fails.
                        if (lValType != null && (Helpers.IsNumericTypeCode(lValType.TypeCode) || lValType.TypeCode == 203 || lValType.TypeCode == 2 || lValType.TypeCode == 1 || lValType.TypeCode == 16 || lValType.TypeCode == 15))
                        {
                            if (EmitNumericConversion(ctx, lValType, resultType))
                                break;
                            ctx.Resolver.ReportError(el, OpCode.InvalidTypecast, Helpers.GetDisplayTypeName(lValType) + "|" + Helpers.GetDisplayTypeName(resultType));
                            return false;
                        }

                        // An enum or Nullable target coming from a reference or unresolved source
                        // is first checked with a cast class, then unboxed.
                        if (resultType != null
                            && (resultType.IsEnum || (resultType.Kind == TypeKind.GenericInstance && OverloadResolver.SameType(resultType.GenInstType, ctx.Resolver.NullableTypeMarker, false)))
                            && (lValType == null || !lValType.IsValueType))
                        {
                            ctx.Builder.EmitCastClass(ctx.Module.GetTypeRef(resultType));
                            ctx.Builder.EmitUnbox(ctx.Module.GetTypeRef(resultType), true);
                            break;
                        }

                        // From type code 18 or string the value is unboxed; for a target neither an enum
                        // nor a generic parameter (which may stand for a class, as as's unbox takes it) EmitTypeLoad follows the unbox.
                        if (lValType.TypeCode == 18 || ReferenceEquals(lValType, ctx.Resolver.FValueTypeDef))
                        {
                            if (resultType.IsEnum || resultType.Kind == TypeKind.GenericParameter)
                            {
                                ctx.Builder.EmitUnbox(ctx.Module.GetTypeRef(resultType), true);
                                break;
                            }
                            ctx.Builder.EmitUnbox(ctx.Module.GetTypeRef(resultType), false);
                            EmitTypeLoad(ctx, resultType);
                            break;
                        }

                        // Between two different enums, the source type is loaded, converted to the
                        // target type and unboxed.
                        if (resultType != null && lValType != null && resultType.IsEnum && lValType.IsEnum)
                        {
                            ctx.Builder.EmitLoadType(ctx.Module.GetTypeRef(lValType));
                            ctx.Builder.EmitConvertTo(ctx.Module.GetTypeRef(resultType));
                            ctx.Builder.EmitUnbox(ctx.Module.GetTypeRef(resultType), true);
                            break;
                        }

                        // Any value-type target not handled above is rejected with the same
                        // InvalidTypecast report.
                        ctx.Resolver.ReportError(el, OpCode.InvalidTypecast, Helpers.GetDisplayTypeName(lValType) + "|" + Helpers.GetDisplayTypeName(resultType));
                        return false;
                    }

                    if (resultType.TypeCode == 13 && lValType.TypeCode == 2)
                    {
                        ctx.Builder.Emit(StackOp.Convert);
                        break;
                    }

                    // A value-type source going to a reference target gets its type loaded. A cast
                    // class follows only when the target is not type code 18 and the source is not
                    // compatible with it.
                    if (lValType != null && lValType.IsValueType)
                    {
                        ctx.Builder.EmitLoadType(ctx.Module.GetTypeRef(lValType));
                        if (resultType.TypeCode == 18 || lValType.IsCompatibleWith(resultType, null))
                            break;
                        ctx.Builder.EmitCastClass(ctx.Module.GetTypeRef(resultType));
                        break;
                    }

                    // A null literal goes to any reference target without a cast.
                    if (el.Operand.ValueKind == ValueKind.Null)
                        break;
                    ctx.Builder.EmitCastClass(ctx.Module.GetTypeRef(resultType));
                    break;
                // Unary plus emits nothing; the operand already on the stack is the result.
                case OperatorKind.Plus:
                    break;
                default:
                    // Any other operator is reported as an internal error, and false makes the
                    // caller stop emitting.
                    ctx.Resolver.ReportError(el, OpCode.InternalError, "D09");
                    return false;
            }

            if (exit != null)
            {
                // On the lifted path, EmitConstructorNew wraps the computed underlying value in
                // the node's type. The code at exit, reached directly or through the HasValue
                // branch, then loads the temporary and releases it.
                if (resultSTO != -1)
                {
                    ctx.AdjustStack(1);
                    ctx.AdjustStack(-1);
                    EmitConstructorNew(ctx, el.Type);
                    ctx.Builder.EmitLdcI4(resultSTO);
                }
                ctx.Builder.SetCodeGen(exit);
                if (resultSTO != -1)
                    ctx.Builder.EmitLoadLocal(resultSTO, false);
                ctx.Scope.FreeTemp(resultSTO);
            }

            return true;
        }

        internal static ResolveResult TryConversionOperators(EmitContext ctx, TypeReference owner, MethodList list, TypeReference lType, TypeReference rType, ExpressionNode el)
        {
            // The loop runs backwards so that RemoveAt never shifts an entry that has not been
            // checked yet. It keeps only operators with exactly one parameter whose type equals
            // lType and whose result type equals rType, both resolved in owner's context.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                MethodSymbol symbol = list.GetItem(i);
                if (symbol.ParameterCount != 1)
                    list.RemoveAt(i);
                else if (!OverloadResolver.SameType(ctx.Resolver.ResolveInContext(owner, symbol.GetParameter(0).Type), lType, false))
                    list.RemoveAt(i);
                else if (symbol.Result == null || !OverloadResolver.SameType(ctx.Resolver.ResolveInContext(owner, symbol.Result.Type), rType, false))
                    list.RemoveAt(i);
            }

            // NoMatch is returned only when the list has been emptied. This lets
            // EmitUserConversion reuse the same list for its next search.
            if (list.Count == 0)
                return ResolveResult.NoMatch;

            // The first surviving operator is called as a static method of owner, with el as its
            // single argument, and the call's result type is set to rType.
            CallNode call = new CallNode();
            call.Method = list.GetItem(0);
            call.Kind = CallKind.Static;
            call.DeclaringType = owner;
            ArgumentSlot argument = call.Arguments.Add();
            argument.Type = ctx.Resolver.ResolveInContext(owner, lType);
            argument.Node = el;
            call.ResultType = rType;

            if (!EmitCall(ctx, call))
                return ResolveResult.Failed;
            return ResolveResult.Success;
        }

        internal static ResolveResult EmitUserConversion(EmitContext ctx, TypeReference lType, TypeReference rType, ExpressionNode el)
        {
            // A missing type on either side means there is nothing to search, so the cast falls
            // back to built-in handling.
            if (lType == null || rType == null)
                return ResolveResult.NoMatch;

            lType = ctx.Resolver.ResolveInContext((TypeReference)ctx.Scope.Owner, lType);
            rType = ctx.Resolver.ResolveInContext((TypeReference)ctx.Scope.Owner, rType);

            MethodList list = new MethodList();
            // The search order is explicit operators on the source, explicit on the target,
            // implicit on the source, then implicit on the target. The first search that matches,
            // or fails, decides the result.
            lType.GetUnOperators(OperatorKind.ExplicitCast, list);

            ResolveResult e1 = TryConversionOperators(ctx, lType, list, lType, rType, el);
            if (e1 != ResolveResult.NoMatch)
                return e1;

            rType.GetUnOperators(OperatorKind.ExplicitCast, list);

            e1 = TryConversionOperators(ctx, rType, list, lType, rType, el);
            if (e1 != ResolveResult.NoMatch)
                return e1;

            lType.GetUnOperators(OperatorKind.ImplicitCast, list);

            e1 = TryConversionOperators(ctx, lType, list, lType, rType, el);
            if (e1 != ResolveResult.NoMatch)
                return e1;

            rType.GetUnOperators(OperatorKind.ImplicitCast, list);

            // The last search's NoMatch is passed straight back to EmitUnaryNode, which then emits
            // the cast itself.
            return TryConversionOperators(ctx, rType, list, lType, rType, el);
        }

        /// <summary>CodeGenerator.CodeEmitter.Binary.cs's name for GetConstantAccessKind.</summary>
        private static AccessKind EvaluateConstant(ExpressionNode element)
        {
            return GetConstantAccessKind(element);
        }

        private static AccessKind GetConstantAccessKind(ExpressionNode element)
        {
            // Only a constant node whose value has type code 1 can be classified. For it,
            // BoolValue true gives Always and false gives Never; anything else gives Unknown.
            if (element.ValueKind != ValueKind.Constant || ((ConstantNode)element).Value.TypeCode != 1)
                return AccessKind.Unknown;

            if (((ConstantNode)element).Value.BoolValue)
                return AccessKind.Always;

            return AccessKind.Never;
        }
    }
}
