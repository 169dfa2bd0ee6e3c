/*
 * Generates stack code for one resolved call node, covering ordinary, virtual, constrained,
 * constructor, delegate-construction, accessor, array-creation and lifted calls. EmitCall runs in
 * a fixed order: the prologue, then array and value-type setup, then the receiver, then each
 * parameter's value in declared parameter order, then the invoke, by-reference write-backs, a
 * result cast, named-argument stores, and the epilogue. Every push and pop is mirrored through
 * context.AdjustStack so the tracked stack depth stays in step with the emitted code. Temps taken
 * from context.Scope are released once the code that reads them has been emitted. The small
 * classes after the generator only hold values passed between code paths.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection.Emit;
using App.Semantics;
using CoreModel;
using OpCode = Metadata.OpCode;
using FieldRef = App.Codegen.IMemberReference;
namespace App.Codegen
{
    internal partial class CodeGenerator
    {
        /// <summary>
        /// Returns false as soon as any step fails; errors are reported through context.Resolver or
        /// by setting Module.HasErrors. A lifted call saves a label for its end, and for a
        /// value-type result a temp, before the prologue runs, because a parameter with no value
        /// jumps straight to that label.
        /// </summary>
        internal static bool EmitCall(EmitContext context, CallNode call)
        {
            // Stays null unless a multi-dimensional array is created. Otherwise it holds each
            // dimension's highest index counted from zero, and those values are pushed as
            // constructor arguments.
            int[] upperBounds = null;
            if (call.Method == null)
            {
                context.Resolver.ReportError(call, OpCode.InternalError, "nullproc");
                return false;
            }
            object endLabel = null;
            int resultTemp = -1;
            // Only a lifted call needs the end label and the result temp; every other kind leaves
            // endLabel null and resultTemp at -1.
            if (call.Kind == CallKind.Lifted)
            {
                endLabel = context.Builder.GetCodeGen();
                if (call.ResultType.IsValueType)
                {
                    resultTemp = context.Scope.AllocateTemp(call.ResultType);
                    // The address of the result temp is pushed now, under everything the call
                    // pushes later. The lifted end path reads the temp again after the label.
                    context.Builder.EmitLoadLocal(resultTemp, true);
                    context.AdjustStack(1);
                }
            }
            if (!EmitCallPrologue(context, call, false))
            {
                return false;
            }
            // new T() on a generic parameter has no constructor to call, so it is handed off whole
            // to EmitGenericConstruction.
            if (call.Kind == CallKind.Constructor && call.Method.DeclaringType.Kind == TypeKind.GenericParameter)
            {
                return EmitGenericConstruction(context, call, (GenericParameterSymbol)call.Method.DeclaringType);
            }
            if (call.Method.DeclaringType.IsArray)
            {
                // A one-dimensional array with zero or one argument is built with a single
                // new-array instruction of its element type, and EmitCall returns at once. Other
                // arrays fall through to the general constructor path.
                if (call.Method.DeclaringType.ArrayDim == 1
                    && call.Arguments.Count <= 1)
                {
                    int[] lowBounds = call.Method.DeclaringType.LowBounds;
                    if (call.Arguments.Count == 0)
                    {
                        // With no argument the length comes from the declared bounds. High bound
                        // 10 and low bound 1 give 10 + 1 - 1 = 10 elements.
                        int length = call.Method.DeclaringType.HighBounds[0] + 1;
                        if (lowBounds != null
                            && lowBounds.Length > 0)
                        {
                            length -= lowBounds[0];
                        }
                        ((IStackBuilder)context.Builder).EmitLoadConstant(length);
                        context.AdjustStack(1);
                    }
                    else
                    {
                        // With one argument, that argument is converted to Int32. When the first
                        // low bound is nonzero, the bound is subtracted from it: argument 5 with
                        // low bound 1 gives 4.
                        if (!EmitNode(context, call.Arguments[0].Expression, EmitMode.Value))
                        {
                            return false;
                        }
                        if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, call.Arguments[0].Expression), context.Resolver.FInt32TypeDef, true))
                        {
                            return false;
                        }
                        if (lowBounds != null && lowBounds.Length > 0
                            && lowBounds[0] != 0)
                        {
                            ((IStackBuilder)context.Builder).EmitLoadConstant(lowBounds[0]);
                            context.Builder.EmitOp(SimpleOpCode.Sub);
                            context.AdjustStack(1);
                            context.AdjustStack(-1);
                        }
                    }
                    context.Builder.EmitNewArray(context.Module.GetTypeRef(call.Method.DeclaringType.SubType));
                    return true;
                }
                // For any other array the declared high bounds are copied first, so rebasing them
                // does not change the type's own array. The loop reads LowBounds at every index,
                // so it must exist and be at least as long as HighBounds.
                upperBounds = call.Method.DeclaringType.HighBounds;
                if (upperBounds != null)
                {
                    int[] bounds = new int[upperBounds.Length];
                    System.Array.Copy(upperBounds, bounds, bounds.Length);
                    upperBounds = bounds;
                    bounds = call.Method.DeclaringType.LowBounds;
                    for (var i = 0; i < upperBounds.Length; i++)
                    {
                        // Each bound is rebased to zero. High 9 and low 2 give 7, and 7 + 1 = 8 is
                        // pushed later for that dimension.
                        upperBounds[i] = upperBounds[i] - bounds[i];
                    }
                }
            }
            int selfTemp = -1;
            MethodSymbol method = call.Method;
            // A default-kind method on a value type is built in a temp only when the target cannot
            // initialize value types in place, or when named arguments follow, since those need a
            // receiver to store into. The temp is zeroed with initobj and its address is pushed.
            // The constructor is then invoked with a plain call, and the temp is loaded and
            // released after the named arguments.
            if (method.DeclaringType.IsValueType
                && method.Kind == MethodKind2.Default)
            {
                if (!context.Module.Target.Supports(LinkKind.InPlaceValueTypeInit)
                    || (call.NamedArguments != null
                        && call.NamedArguments.Count > 0))
                {
                    // The temp takes the local variable's own type, or the generic instance the
                    // method is called on. Failing both, it takes the declaring type, so a generic
                    // receiver keeps its type arguments.
                    if (call.Self != null && call.Self.ValueKind == ValueKind.LocalVariable)
                    {
                        selfTemp = context.Scope.AllocateTemp(((LocalVariableExpression)call.Self).ExpressionType);
                    }
                    else if (call.SelfType != null && call.SelfType.Kind == TypeKind.GenericInstance)
                    {
                        selfTemp = context.Scope.AllocateTemp(call.SelfType);
                    }
                    else
                    {
                        selfTemp = context.Scope.AllocateTemp(method.DeclaringType);
                    }
                    context.Builder.EmitLoadLocal(selfTemp, true);
                    context.Builder.EmitInitObj(context.Module.GetTypeRef(context.Scope.Temps[selfTemp].Type));
                    context.Builder.EmitLoadLocal(selfTemp, true);
                    context.AdjustStack(1);
                }
            }
            TypeReference selfType = null;
            int temp = -1;
            if (call.Self != null && method.IsStatic && call.Kind != CallKind.Constructor)
            {
                // A class method named through a value: the value is run, then dropped.
                if (!EmitNode(context, call.Self, EmitMode.Value))
                {
                    return false;
                }
                context.Builder.EmitOp(SimpleOpCode.Pop);
                context.AdjustStack(-1);
            }
            else if (call.Self != null)
            {
                // Only instance calls reach here. The receiver's type decides whether its address
                // or its value is pushed.
                selfType = context.Resolver.GetArgumentType(context.Scope, call.Self);
                if (selfType == null)
                {
                    context.Resolver.ReportError(call, OpCode.InternalError, "0004");
                    return false;
                }
                // A receiver typed by a generic parameter is always dispatched virtually, through
                // a constrained call on its address; only a constructor keeps its kind.
                if (selfType.Kind == TypeKind.GenericParameter)
                {
                    if (call.Kind != CallKind.Constructor)
                    {
                        call.Kind = CallKind.Virtual;
                    }
                    if (!EmitNode(context, call.Self, EmitMode.Address))
                    {
                        return false;
                    }
                }
                else
                {
                    if (selfType.IsValueType)
                    {
                        if (call.Method.DeclaringType.IsValueType)
                        {
                            // A computed value-type receiver (a call's result, or another value with
                            // no place of its own) has no address, so it is stored to a temp and the
                            // temp's address is used. A nullable receiver is
                            // unwrapped to its underlying type first, unless the method is Nullable's own (get_Value). The temp is released only
                            // after the call, so the arguments emitted in between cannot reuse its
                            // slot.
                            if (call.Self.ValueKind == ValueKind.Computed || !context.Resolver.IsAddressable(context.Scope, call.Self, false))
                            {
                                if (selfType.IsNullable && call.Method.DeclaringType != context.Resolver.NullableTypeMarker)
                                {
                                    selfType = ((NullableType)selfType).UnderlyingType;
                                }
                                temp = context.Scope.AllocateTemp(selfType);
                                context.AdjustStack(1);
                                if (!EmitNode(context, call.Self, EmitMode.Value))
                                {
                                    return false;
                                }
                                context.AdjustStack(-1);
                                // EmitLdcI4 is given the temp's index, and then the temp's address
                                // is pushed as the receiver.
                                context.Builder.EmitLdcI4(temp);
                                context.Builder.EmitLoadLocal(temp, true);
                            }
                            else
                            {
                                if (!EmitNode(context, call.Self, EmitMode.Address))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // A value-type receiver calling a method declared on a non-value type
                            // has its value pushed, followed by EmitLoadType for selfType.
                            // EmitLoadType is skipped only when the receiver is Self and the
                            // declaring type is assignable from selfType.
                            if (!EmitNode(context, call.Self, EmitMode.Value))
                            {
                                return false;
                            }
                            if (!(call.Self != null && call.Self.ValueKind == ValueKind.Self
                                && OverloadResolver.IsAssignableTo(call.Method.DeclaringType, selfType, false)))
                            {
                                context.Builder.EmitLoadType(context.Module.GetTypeRef(selfType));
                            }
                        }
                    }
                    else
                    {
                        if (!EmitNode(context, call.Self, EmitMode.Value))
                        {
                            return false;
                        }
                    }
                }
            }
            // argumentOrder has one slot per declared parameter. Each slot holds the index of the
            // written argument that fills that parameter, or -1 when the parameter's default value
            // is used instead.
            int[] argumentOrder;
            if (call.Method is MethodDefinition)
            {
                argumentOrder = new int[((MethodDefinition)call.Method).Signature.ParameterCount];
            }
            else
            {
                argumentOrder = new int[call.Method.ParameterCount];
            }
            int index;
            if (call.Arguments.Order == null)
            {
                for (index = 0; index < argumentOrder.Length; index++)
                {
                    argumentOrder[index] = index;
                }
            }
            else
            {
                for (index = 0; index < argumentOrder.Length; index++)
                {
                    argumentOrder[index] = -1;
                }
                // Order maps each written argument to a parameter. With three parameters and Order
                // {2, 0}, argumentOrder becomes {1, -1, 0}: parameter 0 takes argument 1,
                // parameter 1 takes its default, and parameter 2 takes argument 0.
                for (index = 0; index < call.Arguments.Order.Length; index++)
                {
                    argumentOrder[call.Arguments.Order[index]] = index;
                }
            }
            // The dimension sizes are pushed before the ordinary arguments, so they come first in
            // the constructor's argument list.
            if (upperBounds != null)
            {
                for (index = 0; index < upperBounds.Length; index++)
                {
                    ((IStackBuilder)context.Builder).EmitLoadConstant(upperBounds[index] + 1);
                    context.AdjustStack(1);
                }
            }
            for (index = 0; index < argumentOrder.Length; index++)
            {
                if (argumentOrder[index] == -1)
                {
                    // An unfilled parameter gets its declared default value, converted to the
                    // parameter's type. A parameter with no usable default stops the call with an
                    // internal error.
                    if (!EmitDefaultParameter(context, call.Method.GetParameter(index).DefaultValue))
                    {
                        context.Resolver.ReportError(call, OpCode.InternalError, "pd1");
                        return false;
                    }
                    context.AdjustStack(1);
                    if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, call.Method.GetParameter(index).DefaultValue), call.Method.GetParameter(index).Type, true))
                    {
                        return false;
                    }
                }
                else
                {
                    ArgumentSlot argument = call.Arguments[argumentOrder[index]];
                    if (argument.Mode == ParameterMode.In)
                    {
                        // The kind of a literal argument is set from the parameter type.
                        // Pointer-like parameters get a nil pointer. A nullable parameter gets a
                        // new NullableExpr that keeps the literal's source location. Anything else
                        // gets a nil reference.
                        if (argument.Expression.ValueKind == ValueKind.Literal)
                        {
                            if (argument.ParameterType != null
                                && (argument.ParameterType.TypeCode == 16
                                    || argument.ParameterType.TypeCode == 15))
                            {
                                ((LiteralNode)argument.Expression).Kind = LiteralKind.NilPointer;
                            }
                            else if (argument.ParameterType != null
                                && argument.ParameterType.IsUnmanagedPtr)
                            {
                                ((LiteralNode)argument.Expression).Kind = LiteralKind.NilPointer;
                            }
                            else if (argument.ParameterType != null && argument.ParameterType.IsNullable)
                            {
                                ExpressionNode nullable = new NullableExpr(argument.ParameterType);
                                nullable.Location.CopyFrom(argument.Expression.Location);
                                argument.Expression = nullable;
                            }
                            else
                            {
                                ((LiteralNode)argument.Expression).Kind = LiteralKind.NilReference;
                            }
                        }
                        // a constant is fitted to the parameter (in place) before its type is read
                        PrepareArgument(context, argument.ParameterType, argument.Expression);
                        TypeReference argumentType = context.Resolver.GetArgumentType(context.Scope, argument.Expression);
                        TypeReference parameterType = context.Resolver.InstantiateType(call.SelfType, call.Method.GetParameter(index).Type);
                        // A conversion node is inserted only when CanConvert fails with its last
                        // flag false but succeeds with it true. If InsertConversion fails, the
                        // module is marked as erroneous and emission goes on with the expression
                        // that was returned.
                        if (argumentType != null
                            && !context.Resolver.CanConvert(parameterType, argumentType, null, false)
                            && context.Resolver.CanConvert(parameterType, argumentType, null, true))
                        {
                            ExpressionNode converted = argument.Expression;
                            if (!InsertConversion(context, null, ref converted, parameterType, argumentType))
                            {
                                context.Module.HasErrors = true;
                            }
                            argument.Expression = converted;
                            argumentType = context.Resolver.GetArgumentType(context.Scope, argument.Expression);
                        }
                        // An array literal takes its array type from the parameter. A sequence
                        // instance gives a simple array of its first type argument. A parameter
                        // that is an array or a set is used as it stands. Any other parameter
                        // keeps the literal's own type, or an object array if the literal has
                        // none.
                        if (argument.Expression.ValueKind == ValueKind.ArrayLiteral)
                        {
                            if (argument.ParameterType.Kind == TypeKind.GenericInstance && ((GenericInstance)argument.ParameterType).GenericType == context.Resolver.SequenceType)
                            {
                                ((ArrayExpression)argument.Expression).ArrayType = ((GenericInstance)argument.ParameterType).Arguments[0].GetAsSimpleArray();
                            }
                            else
                            {
                                if (!argument.ParameterType.IsArray && argument.ParameterType.IsSet <= 0)
                                {
                                    ((ArrayExpression)argument.Expression).ArrayType = (((ArrayExpression)argument.Expression).ArrayType == null ? context.Resolver.FObjectTypeDef.GetAsSimpleArray() : ((ArrayExpression)argument.Expression).ArrayType);
                                }
                                else
                                {
                                    ((ArrayExpression)argument.Expression).ArrayType = argument.ParameterType;
                                }
                            }
                        }
                        if (!ResolveNode(context, argument.Expression, EmitMode.Value)
                            || !EmitNode(context, argument.Expression, EmitMode.Value))
                        {
                            return false;
                        }
                        // In a lifted call each nullable argument is stored in a temp and its
                        // HasValue is tested. With no value, the arguments already pushed for
                        // earlier parameters (index of them) are popped. Then a default result is
                        // produced (initobj for a value-type result, null otherwise) and control
                        // jumps to the end label. With a value, the underlying value is loaded,
                        // and the argument is converted from its first type argument.
                        if (call.Kind == CallKind.Lifted
                            && argumentType != null
                            && argumentType.IsNullable)
                        {
                            int nullableTemp;
                            nullableTemp = context.Scope.AllocateTemp(argumentType);
                            context.Builder.EmitLdcI4(nullableTemp);
                            context.Builder.EmitLoadLocal(nullableTemp, true);
                            EmitLoadHasValue(context, argumentType);
                            object hasValueLabel;
                            hasValueLabel = context.Builder.GetCodeGen();
                            context.NeedsLabels = true;
                            context.Builder.EmitBranch(ScopeKind.IfTrue, hasValueLabel);
                            for (int popped = 0; popped < index; popped++)
                            {
                                context.Builder.EmitOp(SimpleOpCode.Pop);
                            }
                            if (resultTemp != -1)
                            {
                                context.Builder.EmitInitObj(context.Module.GetTypeRef(call.ResultType));
                            }
                            else
                            {
                                context.Builder.EmitLoadNull();
                            }
                            context.Builder.EmitBranch(ScopeKind.Always, endLabel);
                            context.Builder.SetCodeGen(hasValueLabel);
                            context.Builder.EmitLoadLocal(nullableTemp, true);
                            EmitLoadValueOrDefault(context, argumentType);
                            argumentType = argumentType.GetGenInstParam(0);
                            context.Scope.ReleaseTemp(nullableTemp);
                        }
                        if (!EmitTypeConversion(context, argumentType, argument.ParameterType, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A by-reference parameter whose modified base type is Void gets an
                        // object-typed temp. The argument is wrapped in a ByRefArgument holding
                        // that temp, and the inner value is emitted. The temp's address is what
                        // the call receives; after the call the temp is written back into the
                        // original place.
                        if (argument.ParameterType.Kind == TypeKind.Modified && ((ModifiedType)argument.ParameterType).BaseType == context.Resolver.VoidType)
                        {
                            ByRefArgument byRef = new ByRefArgument();
                            byRef.TempHandle = new ConstantHandle(context.Scope.AllocateTemp(context.Resolver.FObjectTypeDef));
                            byRef.Inner = argument.Expression;
                            argument.Expression = byRef;
                            if (!EmitNode(context, byRef.Inner, EmitMode.Value))
                            {
                                return false;
                            }
                            context.Builder.EmitLdcI4(((ConstantHandle)byRef.TempHandle).Index);
                            context.AdjustStack(-1);
                        }
                        // Other out and var parameters receive the address of their argument; a
                        // plain value is not enough there.
                        if (!EmitNode(context, argument.Expression, EmitMode.Address))
                        {
                            return false;
                        }
                    }
                }
            }
            // A virtual call to a final method cannot be overridden, so it becomes a direct call.
            if (method.IsFinal && call.Kind == CallKind.Virtual)
            {
                call.Kind = CallKind.Direct;
            }
            // A failed method lookup is reported with the method's name, and no invoke is emitted.
            // Generic method arguments are applied afterwards to the resolved reference.
            IReference methodRef = context.Module.GetMethodRef(call.Kind == CallKind.Extension ? null : context.Resolver.GetDeclaringInstance(call.SelfType, method) as GenericInstance, method); // an extension method is its static class's, not the receiver's
            if (methodRef == null)
            {
                context.Resolver.ReportError(call, OpCode.UnknownMember, method.ToString());
                return false;
            }
            if (call.Arguments.GenericArguments != null)
            {
                methodRef = context.Module.MakeGenericMethod(methodRef, call.Arguments.GenericArguments);
            }
            // An accessor (a property's, an event's add and remove) is dispatched as a method is: a virtual one (an interface's) on its receiver, unless inherited's.
            switch ((call.Kind == CallKind.PropertyGetter || call.Kind == CallKind.PropertySetter || call.Kind == CallKind.EventAdd || call.Kind == CallKind.EventRemove) && method.IsVirtual && !method.IsFinal && !call.IsInherited && call.Self != null && call.Self.ValueKind != ValueKind.Inherited ? CallKind.Virtual : call.Kind)
            {
            // With a temp, the constructor is called on the temp's address and pushes nothing, so
            // only its arguments leave the stack. NewObject pops its arguments and pushes the new
            // object, so two arguments give a net change of -1.
            case CallKind.Constructor:
            case CallKind.DelegateConstruction: // new D(instance, method), as FindValidDelegateMethod binds it
                if (selfTemp != -1)
                {
                    context.Builder.EmitInvoke(RefKind.Call, methodRef);
                    context.AdjustStack(-argumentOrder.Length);
                }
                else
                {
                    context.Builder.EmitInvoke(RefKind.NewObject, methodRef);
                    context.AdjustStack(-(argumentOrder.Length - 1));
                }
                break;
            // A virtual call on a sealed, non-delegate type is emitted as a plain call. A
            // generic-parameter receiver uses a constrained call with its type, and everything
            // else uses callvirt.
            case CallKind.Virtual:
                if (method.DeclaringType.IsSealed
                    && !method.DeclaringType.IsDelegate)
                {
                    context.Builder.EmitInvoke(RefKind.Call, methodRef);
                }
                else
                {
                    if (selfType.Kind == TypeKind.GenericParameter)
                    {
                        context.Builder.EmitConstrainedCall(context.Module.GetTypeRef(selfType), methodRef);
                    }
                    else
                    {
                        context.Builder.EmitInvoke(RefKind.CallVirtual, methodRef);
                    }
                }
                // The depth falls by the argument count, rises by one for a result, and falls by
                // one for the receiver. For a method with two arguments, a result and a receiver,
                // the net change is -2.
                context.AdjustStack(-argumentOrder.Length);
                if (call.ResultType != null)
                {
                    context.AdjustStack(1);
                }
                if (call.Self != null)
                {
                    context.AdjustStack(-1);
                }
                break;
            default:
                context.Builder.EmitInvoke(RefKind.Call, methodRef);
                context.AdjustStack(-argumentOrder.Length);
                if (call.ResultType != null)
                {
                    context.AdjustStack(1);
                }
                // A static call's receiver was popped right after it was evaluated, so only an
                // instance call removes it here.
                if (call.Self != null && !method.IsStatic)
                {
                    context.AdjustStack(-1);
                }
                break;
            }
            context.Scope.ReleaseTemp(temp);
            // Each Void-based by-reference argument is written back after the call. The object
            // temp is dereferenced, converted implicitly into the original inner expression, and
            // then released.
            for (index = 0; index < argumentOrder.Length; index++)
            {
                if (argumentOrder[index] != -1)
                {
                    ArgumentSlot byRefSlot = call.Arguments[argumentOrder[index]];
                    if (byRefSlot.ParameterType != null
                        && byRefSlot.ParameterType.Kind == TypeKind.Modified
                        && ((ModifiedType)byRefSlot.ParameterType).BaseType == context.Resolver.VoidType
                        && byRefSlot.Expression.ValueKind == ValueKind.ByRef)
                    {
                        UnaryNode writeBack = new UnaryNode();
                        writeBack.ExpressionType = context.Resolver.GetArgumentType(context.Scope, ((ByRefArgument)byRefSlot.Expression).Inner);
                        writeBack.Operand = ((ByRefArgument)byRefSlot.Expression).TempHandle;
                        writeBack.Operator = OperatorKind.Dereference;
                        if (!EmitImplicitConversion(context, writeBack, ((ByRefArgument)byRefSlot.Expression).Inner))
                        {
                            return false;
                        }
                        context.Scope.ReleaseTemp(((ConstantHandle)((ByRefArgument)byRefSlot.Expression).TempHandle).Index);
                    }
                }
            }
            // The dimension sizes pushed for a multi-dimensional array were consumed by its
            // constructor, so they leave the tracked depth here.
            if (upperBounds != null)
            {
                context.AdjustStack(-upperBounds.Length);
            }
            TypeReference returnType = method.Result.Type;
            // The call result is cast when the method's declared return type differs from and is
            // not compatible with the expected type, unless the return type is a generic parameter
            // or a generic instance. A lifted call compares against the nullable's underlying
            // type, because the nullable value is only rebuilt later, by
            // EmitDefaultConstructorCall.
            if (call.Kind == CallKind.Lifted && call.ResultType.IsNullable)
            {
                if (call.ResultType.GetGenInstParam(0) != returnType && method.Kind == MethodKind2.Default && !call.ResultType.GetGenInstParam(0).IsCompatibleWith(returnType, null) && method.Result.Type.Kind != TypeKind.GenericParameter && method.Result.Type.Kind != TypeKind.GenericInstance)
                {
                    context.Builder.EmitCastResult(context.Module.GetTypeRef(call.ResultType.GetGenInstParam(0)));
                }
            }
            else if (call.ResultType != returnType && method.Kind == MethodKind2.Default && !call.ResultType.IsCompatibleWith(returnType, null)
                && method.Result.Type.Kind != TypeKind.GenericParameter && method.Result.Type.Kind != TypeKind.GenericInstance)
            {
                context.Builder.EmitCastResult(context.Module.GetTypeRef(call.ResultType));
            }
            if (call.NamedArguments != null)
            {
                // Each named argument needs the receiver below its value. It uses argument 0 when
                // the receiver is Self, a Dup of the new object when no temp exists, or the temp's
                // address otherwise. The value is converted to the field's type or to the setter's
                // first parameter type, and then stored or passed to the setter. That consumes
                // both pushes, hence the -2.
                for (int namedIndex = 0; namedIndex < call.NamedArguments.Count; namedIndex++)
                {
                    NamedArgument namedArgument = call.NamedArguments[namedIndex];
                    if (call.Self != null
                        && call.Self.ValueKind == ValueKind.Self)
                    {
                        context.Builder.EmitLoadArgument(0, false);
                    }
                    else if (selfTemp == -1)
                    {
                        context.Builder.EmitOp(SimpleOpCode.Dup);
                    }
                    else
                    {
                        context.Builder.EmitLoadLocal(selfTemp, true);
                    }
                    context.AdjustStack(1);
                    if (!ResolveNode(context, namedArgument.Value, EmitMode.Value)
                        || !EmitNode(context, namedArgument.Value, EmitMode.Value))
                    {
                        // A failing value or an incompatible type marks the module as erroneous,
                        // but the remaining named arguments are still emitted. A field that cannot
                        // be referenced stops the call.
                        context.Module.HasErrors = true;
                    }
                    TypeReference memberType;
                    if (namedArgument.DeclaringScope is FieldSymbol)
                    {
                        memberType = namedArgument.DeclaringScope.MemberType;
                    }
                    else
                    {
                        memberType = ((MethodSymbol)namedArgument.DeclaringScope).GetParameter(0).Type;
                    }
                    memberType = context.Resolver.InstantiateType(call.SelfType, call.Arguments.GenericArguments, memberType);
                    if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, namedArgument.Value), memberType, namedArgument.Value.ValueKind == ValueKind.Constant))
                    {
                        context.Resolver.ReportError(namedArgument, OpCode.IncompatibleTypes, context.Resolver.GetDisplayName(context.Scope, namedArgument.Value) + "|" + TypeFormatter.GetDisplayTypeName(memberType));
                        context.Module.HasErrors = true;
                    }
                    if (namedArgument.DeclaringScope is FieldSymbol)
                    {
                        FieldRef fieldRef = context.Module.GetFieldRef(namedArgument.ValueType, (FieldSymbol)namedArgument.DeclaringScope);
                        if (fieldRef == null)
                        {
                            context.Resolver.ReportError(namedArgument.Location, OpCode.UnknownMember, ((FieldSymbol)namedArgument.DeclaringScope).ToString());
                            return false;
                        }
                        context.Builder.EmitStoreField(fieldRef);
                    }
                    else
                    {
                        context.Builder.EmitInvoke(((MethodSymbol)namedArgument.DeclaringScope).IsVirtual ? RefKind.CallVirtual : RefKind.Call, context.Module.GetMethodRef(namedArgument.ValueType as GenericInstance, (MethodSymbol)namedArgument.DeclaringScope));
                    }
                    context.AdjustStack(-2);
                }
            }
            if (selfTemp != -1)
            {
                // The fully built value-type temp is loaded by value as the call's result, and its
                // slot is released.
                context.Builder.EmitLoadLocal(selfTemp, false);
                context.Scope.ReleaseTemp(selfTemp);
            }
            if (!EmitCallEpilogue(context, call, false))
            {
                return false;
            }
            // On the path where every argument had a value, a lifted value-type result is rebuilt
            // by EmitDefaultConstructorCall before the end label. Both paths then meet at the
            // label, and the result temp's value is loaded and released.
            if (endLabel != null)
            {
                if (resultTemp != -1)
                {
                    EmitDefaultConstructorCall(context, call.ResultType);
                }
                context.Builder.SetCodeGen(endLabel);
                if (resultTemp != -1)
                {
                    context.Builder.EmitLoadLocal(resultTemp, false);
                    context.Scope.ReleaseTemp(resultTemp);
                    context.AdjustStack(-1);
                }
            }
            return true;
        }
        /// <summary>
        /// new T() for a generic parameter T (its constructor constraint): Activator.CreateInstance&lt;T&gt;(),
        /// the call's result pushed.
        /// </summary>
        internal static bool EmitGenericConstruction(EmitContext context, CallNode call, GenericParameterSymbol type)
        {
            // Looks up the CreateInstance overload on the type found by the name SYSTEM.ACTIVATOR
            // that has no parameters and exactly one generic parameter; the first match found is
            // used.
            MethodList methods = new MethodList();
            TypeReference activator = context.Resolver.FindType("SYSTEM.ACTIVATOR");
            if (activator != null)
            {
                activator.GetMethods(TypeFindMethodsMask.None, "CREATEINSTANCE", methods);
            }
            MethodSymbol createInstance = null;
            for (int i = 0; i < methods.Count; i++)
            {
                if (methods.GetItem(i).ParameterCount == 0 && methods.GetItem(i).GenericParameterCount == 1)
                {
                    createInstance = methods.GetItem(i);
                    break;
                }
            }
            // If the type or the overload is not found, an internal error is reported and nothing
            // is emitted.
            if (createInstance == null)
            {
                context.Resolver.ReportError(call, Metadata.OpCode.InternalError, "gnew");
                return false;
            }
            // The method is instantiated with the generic parameter itself, so the created value
            // has the parameter's type; the pushed result then goes through the usual call
            // epilogue.
            IReference method = context.Module.MakeGenericMethod(context.Module.GetMethodRef(createInstance), new TypeReference[] { type });
            context.Builder.EmitCall(RefKind.Call, method);
            context.AdjustStack(1);
            return EmitCallEpilogue(context, call, false);
        }
        /// <summary>
        /// Pushes the type token of the module's reference for the given type.
        /// </summary>
        internal static void EmitTypeLoad(EmitContext context, TypeReference type)
        {
            context.Builder.EmitTypeToken(context.Module.GetTypeRef(type));
        }
        /// <summary>
        /// Holds a conversion member with its receiver, its argument and an untyped tag. When no
        /// receiver is given, the argument serves as the receiver, so Receiver is non-null whenever
        /// an argument is.
        /// </summary>
        internal class ConversionInfo
        {
            public ExpressionRef Member;
            public bool IsResolved;
            public object Receiver;
            public object Argument;
            public object Tag;

            public ConversionInfo() {}
            public ConversionInfo(object receiver, object argument, object tag, ExpressionRef member)
            {
                if (receiver == null)
                {
                    receiver = argument;
                }
                Receiver = receiver;
                Argument = argument;
                Tag = tag;
                Member = member;
            }
        }
    }
    /// <summary>
    /// Holds a generic reference together with the type arguments it is instantiated with; both are
    /// public fields that callers set directly.
    /// </summary>
    internal class GenericContext
    {
        public IReference gen;
        public System.Collections.Generic.IList<TypeReference> TypeArguments;
        public GenericContext() { }
    }
    /// <summary>
    /// Pairs an expression with an array of slot indices. The constructor copies the array, so
    /// later changes to the caller's array do not reach the map, and Indices returns that same
    /// copy.
    /// </summary>
    internal class LocalMap
    {
        public ExpressionNode Signature;
        public int[] Slots;
        /// <summary>The element's index in each dimension (CodeGenerator's name for Slots).</summary>
        public int[] Indices { get { return Slots; } }

        public LocalMap() { }
        public LocalMap(ExpressionNode signature, int[] slots)
        {
            Signature = signature;
            Slots = new int[slots.Length];
            System.Array.Copy(slots, Slots, slots.Length);
        }
    }
    /// <summary>
    /// Holds two untyped values, exposed as Primary and Secondary, with no checks on what is
    /// stored.
    /// </summary>
    internal class StateBag
    {
        private object primary;
        private object secondary;

        public StateBag() { }

        public object Primary
        {
            get { return primary; }
            set { primary = value; }
        }

        public object Secondary
        {
            get { return secondary; }
            set { secondary = value; }
        }
    }
}
