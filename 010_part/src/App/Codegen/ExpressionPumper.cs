/*
 * Turns expression trees into stack instructions, and statements into branches, try blocks and
 * iterator resume points. EmitNode dispatches on a node's ValueKind and on an EmitMode that asks
 * for the value, its address or a store. PrepareNode pushes what a store consumes (a receiver, an
 * array and its indices, an address) before the stored value is emitted, so a store runs
 * PrepareNode, then the value, then EmitNode in set_value. StatementEmitter builds each statement
 * from EmitNode, EmitImplicitConversion and the node factory's binary tests. They share
 * EmitContext's stack depth, try depth, loop labels, resume list and scope temporaries.
 */
namespace App.Codegen
{
    using System;
    using System.Linq;
    using BranoMex.Prirara.Cirrus;
    using BranoMex.Prirara.Compiler.Properties;
    using CoreModel;
    using Prirara.Compiler;
    using OpCode = Metadata.OpCode;

    internal partial class CodeGenerator
    {
        /// <summary>
        /// Returns false once a diagnostic is reported or a nested emit fails, and true once node's
        /// instructions for mode are emitted. Cases that break reach the shared tail, which adds 1
        /// to the tracked depth for every mode but set_value and subtracts 1 for set_value. Cases
        /// that return directly leave the depth as their own calls and adjustments set it.
        /// </summary>
        internal static Boolean EmitNode(EmitContext context, ExpressionNode node, EmitMode mode)
        {
            // A null node is reported with the same internal error code, D03, as an unknown
            // ValueKind in the default case, and the diagnostic is given the null node itself.
            if (node == null)
            {
                context.Resolver.AddDiagnostic(node, OpCode.GenInternalError, "D03");
                return false;
            }

            TypeReference type;
            ConstantHandle local;
            int index;
            // An address is wanted for a value with no storage of its own, so the value is stored
            // into a new temporary and the temporary's address is pushed. This path returns before
            // the shared tail, which is why the address's +1 is counted here.
            if (mode == EmitMode.get_or_address && !context.Resolver.IsAddressable(context.Scope, node, false))
            {
                // A type that resolves to null cannot get a temporary, so it is reported as a
                // void-versus-any-type mismatch before anything is emitted.
                type = OverloadResolver.UnwrapLink(context.Resolver.GetArgumentType(context.Scope, node));
                if (type == null)
                {
                    context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatchAssign, Resources.COVoid + "|" + Resources.COAnyType);
                    return false;
                }
                // The ConstantHandle names the new local, and EmitImplicitConversion uses it as
                // the store target for node's value, converted to the local's type.
                local = new ConstantHandle();
                local.LocalIndex = context.Scope.AllocateTemp(type);
                if (!EmitImplicitConversion(context, node, local))
                    return false;
                // The temporary is not released after its address is loaded: the address may be held
                // past this expression (a with's typed reference, a call's receiver while its
                // arguments are emitted), so no later temporary may take its slot.
                context.Builder.EmitLoadLocal(local.LocalIndex, true);
                context.AdjustStack(1);
                return true;
            }
            // Most cases check first which modes they accept, and report an unsupported mode as
            // GenTypeMismatch and return false before anything is emitted.
            switch (node.ValueKind)
            {
                // A node of this kind is always rejected with EcgUnquotingNotSupportedHere,
                // whatever the mode.
                case ValueKind.ᘣ:
                    context.Resolver.AddDiagnostic(node, OpCode.EcgUnquotingNotSupportedHere, "");
                    return false;
                // Only get_value is accepted: the block's prelude statements are emitted first,
                // then its result expression. The result's own EmitNode counts the pushed value,
                // so the case returns without the shared tail.
                case ValueKind.ᘊ:{
                        if (mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                        StatementEmitter.EmitStatement(context, ((BlockNode)node).Prelude);
                        return EmitNode(context, ((BlockNode)node).ResultExpression, EmitMode.get_value);
                    }

                // Only get_value is accepted, and the node goes whole to EmitAssignment, whose
                // result is returned.
                case ValueKind.ᗾ:{
                        if (mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                        return EmitAssignment(context, (ConditionalExpression2)node);
                    }

                // The node's value is its operand's address, so the operand is emitted in
                // get_or_address. The depth change is the operand's, since the case returns
                // directly.
                case ValueKind.ᘑ:{
                        if (((ConstNode)node).RequiresPin)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenAddressOfMustBePinned, "");
                            return false;
                        }
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                        return EmitNode(context, ((ConstNode)node).Operand, EmitMode.get_or_address);
                    }

                // The operand's value is used as an address. Get modes load through it with the
                // node's type. get_or_address leaves the address as the result. A store expects
                // the address and the value already on the stack, stores through it and drops
                // both. No tail adjustment follows: the operand's EmitNode counted the pointer,
                // and the indirect load replaces it one for one.
                case ValueKind.ᘒ:{
                        type = context.Resolver.GetArgumentType(context.Scope, node);
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                        {
                            if (!EmitNode(context, ((AddressOfExpression)node).Operand, EmitMode.get_value))
                                return false;

                            context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(type));
                        }
                        else
                            if (mode == EmitMode.get_or_address)
                            {
                                if (!EmitNode(context, ((AddressOfExpression)node).Operand, EmitMode.get_value))
                                    return false;
                            }
                            else
                            {
                                context.AdjustStack(-2);
                                context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(type));
                            }

                        return true;
                    }

                // Target and Value are combined by Operation.ݯ into one address. Get modes then
                // load through it, get_or_address keeps it, and a store writes through an address
                // and a value already pushed. Trace for a get from depth d: Value reaches d+1,
                // Target d+2, the operation d+1, and the indirect load stays at d+1.
                case ValueKind.ᘐ:{
                        type = context.Resolver.GetArgumentType(context.Scope, node);
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                        {
                            // The PrepareNode pre-pass runs on both operands before either is emitted. The
                            // second operand is then pushed before the first, so the order of the
                            // two EmitNode calls matters.
                            if (!PrepareNode(context, ((AssignOpNode)node).Target, EmitMode.get_value) || !PrepareNode(context, ((AssignOpNode)node).Value, EmitMode.get_value) || !EmitNode(context, ((AssignOpNode)node).Value, EmitMode.get_value) || !EmitNode(context, ((AssignOpNode)node).Target, EmitMode.get_value))
                                return false;

                            context.Builder.EmitOperation(Operation.ݯ);
                            context.AdjustStack(-1);
                            context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(type));
                        }
                        else
                            if (mode == EmitMode.get_or_address)
                            {
                                if (!PrepareNode(context, ((AssignOpNode)node).Target, EmitMode.get_value) || !PrepareNode(context, ((AssignOpNode)node).Value, EmitMode.get_value) || !EmitNode(context, ((AssignOpNode)node).Value, EmitMode.get_value) || !EmitNode(context, ((AssignOpNode)node).Target, EmitMode.get_value))
                                    return false;

                                context.Builder.EmitOperation(Operation.ݯ);
                                context.AdjustStack(-1);
                            }
                            else
                            {
                                // A store finds the address and the value on the stack. The -2
                                // covers both, and the case returns without the tail.
                                context.AdjustStack(-2);
                                context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(type));
                            }

                        return true;
                    }

                // Yields the type's default value: a new temporary is initialised in place through
                // its address, then read as a value. From depth d the +1 reaches d+1, the -1
                // returns to d, and the tail counts the loaded value, giving d+1. The temporary is
                // released at once, since its value is now on the stack.
                case ValueKind.ᘆ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                        // The temporary gets the node's type and is loaded by address. The
                        // instruction emitted through EmitInitObj works on that address. The temporary is
                        // then loaded as a value and released.
                        index = context.Scope.AllocateTemp(((NullableExpr)node).Type);
                        context.AdjustStack(1);
                        context.Builder.EmitLoadLocal(index, true);
                        context.Builder.EmitInitObj(context.Module.GetTypeRef(((NullableExpr)node).Type));
                        context.AdjustStack(-1);
                        context.Builder.EmitLoadLocal(index, false);
                        context.Scope.ReleaseTemp(index);
                        break;
                    }

                case ValueKind.ᘀ:{
                        var arrayExpr = (ArrayExpression)node;
                        // Storage holds either an element descriptor still to be emitted or an Int32
                        // local index from an earlier pass. Null means neither is available, which
                        // is reported as an internal error.
                        if (arrayExpr.Storage == null)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenInternalError, "A01");
                            return false;
                        }
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                        // When PrepareNode has run first it has put a local's index into Storage,
                        // and the else branch reads that local. This branch builds the array
                        // directly from the element descriptor.
                        if (! (arrayExpr.Storage is Int32))
                        {
                            // A multi-dimensional array of kind ᓵ that NeedsNestedArray is created
                            // by pushing each dimension as an Int32 and calling its array type's
                            // constructor. For two dimensions the +2 counts both lengths, and 1 -
                            // 2 leaves the single new array in their place.
                            if (arrayExpr.Type.Kind == CoreModel.TypeKind.ᓵ && NeedsNestedArray(arrayExpr.Type))
                            {
                                context.AdjustStack(arrayExpr.Dimensions.Length);
                                index = 0;
                                for (; index < arrayExpr.Dimensions.Length; index++)
                                    ((IStackBuilder)context.Builder).EmitInt32(arrayExpr.Dimensions[index]);

                                context.Builder.EmitCall(RefKind.NewObject, context.Module.GetMethodRef(((ArrayType)arrayExpr.Type).Constructor));
                                context.AdjustStack(1 - arrayExpr.Dimensions.Length);
                            }
                            else
                            {
                                ((IStackBuilder)context.Builder).EmitInt32(arrayExpr.Count);
                                context.AdjustStack(1);
                                context.Builder.EmitNewArray(context.Module.GetTypeRef(arrayExpr.Type.SubType));
                            }
                            // The following EmitInitializeArray call presumably consumes the array and leaves the
                            // result, so this +1 is paired with that use.
                            context.AdjustStack(1);
                            context.Builder.EmitInitializeArray(context.Module.GetTypeRef(arrayExpr.Type), arrayExpr.Storage);
                        }
                        else
                        {
                            // Storage already holds a local index here, so the value is loaded from that
                            // local. The local is then released, and Storage is cleared so that a second
                            // emission cannot reuse the released slot.
                            context.Builder.EmitLoadLocal((Int32)arrayExpr.Storage, false);
                            context.Scope.ReleaseTemp((Int32)arrayExpr.Storage);
                            arrayExpr.Storage = null;
                        }

                        break;
                    }

                // The operand is prepared and emitted as a value. A value-type operand then calls
                // TargetType straight away. Any other operand is tested first, and on the
                // ScopeKind.ㄅ branch the value is replaced by Int32 0 instead of being passed to
                // the call. The case returns without the tail, since the operand's EmitNode
                // counted the value.
                case ValueKind.Cast:{
                        if (!PrepareNode(context, ((CastExpression)node).Operand, EmitMode.get_value) || !EmitNode(context, ((CastExpression)node).Operand, EmitMode.get_value))
                            return false;

                        TypeReference operandType = context.Resolver.GetArgumentType(context.Scope, ((CastExpression)node).Operand);
                        if (operandType != null && operandType.IsValueType)
                        {
                            // The cast's owner is Type when present, otherwise TargetType's
                            // declaring type. EmitLoadType with the operand's type is emitted only
                            // when that owner is a different type from the operand's.
                            if ((((CastExpression)node).Type != null ? ((CastExpression)node).Type : ((CastExpression)node).TargetType.DeclaringType) != operandType)
                                context.Builder.EmitLoadType(context.Module.GetTypeRef(operandType));

                            context.Builder.EmitCall(((CastExpression)node).TargetType.IsVirtual ? RefKind.Virtual : RefKind.Direct, context.Module.GetMethodRef(((CastExpression)node).Type as GenericInstance, ((CastExpression)node).TargetType));
                        }
                        else
                        {
                            // The duplicate is counted for the branch that consumes it, and
                            // dropped again right after the labels are made, so both paths leave
                            // one value: the call's result, or the pushed 0.
                            context.AdjustStack(1);
                            context.Builder.EmitOperation(Operation.Dup);
                            object nullLabel = context.Builder.GetCodeGen();
                            object endLabel = context.Builder.GetCodeGen();
                            context.AdjustStack(-1);
                            context.Builder.EmitBranch(ScopeKind.ㄅ, nullLabel);
                            context.HasBranches = true;
                            context.Builder.EmitCall(((CastExpression)node).TargetType.IsVirtual ? RefKind.Virtual : RefKind.Direct, context.Module.GetMethodRef(((CastExpression)node).Type as GenericInstance, ((CastExpression)node).TargetType));
                            context.Builder.EmitBranch(ScopeKind.キ, endLabel);
                            context.Builder.SetCodeGen(nullLabel);
                            context.Builder.EmitOperation(Operation.Pop);
                            ((IStackBuilder)context.Builder).EmitInt32(0);
                            context.Builder.SetCodeGen(endLabel);
                        }

                        return true;
                    }

                // Target.MethodKind ᐒ marks an item held by reference, whose Value holds a typed
                // reference. In get modes the typed reference is emitted, its address is taken
                // with EmitRefAnyVal, and the item is loaded through that address unless the
                // address itself was asked for. Any other MethodKind forwards to the wrapped value
                // in the same mode.
                case ValueKind.ᗼ:{
                        var call = (ExpressionWrapper)node;
                        if (call.Target.MethodKind == MethodKind.ᐒ)
                        {
                            // For an indirect store, the first call is emitted through EmitMkRefAny with the
                            // element type. The inner expression is then stored in set_value mode.
                            if (mode == EmitMode.set_indirect)
                            {
                                context.Builder.EmitMkRefAny(context.Module.GetTypeRef(call.Target.Type));
                                if (!EmitNode(context, (ExpressionNode)call.Target.Value, EmitMode.set_value))
                                    return false;
                            }
                            else
                                if (mode == EmitMode.set_value)
                                    context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(call.Target.Type));
                                else
                                {
                                    if (!EmitNode(context, (ExpressionNode)call.Target.Value, EmitMode.get_value))
                                        return false;

                                    context.Builder.EmitRefAnyVal(context.Module.GetTypeRef(call.Target.Type));
                                    if (mode != EmitMode.get_or_address)
                                        context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(call.Target.Type));
                                }
                        }
                        else
                            if (!EmitNode(context, (ExpressionNode)call.Target.Value, mode))
                                return false;

                        return true;
                    }

                // Pushes the runtime type token of the node's Type, and only as a value.
                case ValueKind.ᘏ:{
                        if (mode == EmitMode.get_value)
                            context.Builder.EmitTypeOf(context.Module.GetTypeRef(((ParameterExpression)node).Type));
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Pushes a method token as a value. The method is taken as a member of the generic
                // instance that GetDeclaringInstance finds for the receiver, and a callee with no
                // reference is reported as removed. The paired +2 and -2 leave the depth where it
                // was, and the tail then counts the one pushed token.
                case ValueKind.ᘖ:{
                        GenericInstance owner;
                        IReference method;
                        if (mode == EmitMode.get_value)
                        {
                            owner = context.Resolver.GetDeclaringInstance(((CallExpression)node).Receiver, (ITypedMember)((CallExpression)node).Callee) as GenericInstance;
                            method = context.Module.GetMethodRef(owner, ((CallExpression)node).Callee);
                            if (method == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenElementWasRemovedButIsStillReference, ((CallExpression)node).Callee.ToString());
                                return false;
                            }

                            // Generic method arguments, when there are any, turn the reference
                            // into its instantiated method before the token is emitted.
                            if (((CallExpression)node).Arguments != null && ((CallExpression)node).Arguments.Count > 0)
                                method = context.Module.MakeGenericMethod(method, ((CallExpression)node).Arguments);

                            context.AdjustStack(2);
                            context.AdjustStack(-2);
                            // With no generic owner found, the callee's declaring type is given as
                            // the token's owning type.
                            context.Builder.EmitMethodOf(context.Module.GetTypeRef(owner == null ? ((CallExpression)node).Callee.DeclaringType : owner), method);
                        }
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Pushes a field token as a value. On this node Target is the receiver whose
                // instance is looked up, and Value is the field itself.
                case ValueKind.ᘗ:{
                        GenericInstance owner;
                        IMemberReference field;
                        if (mode == EmitMode.get_value)
                        {
                            owner = context.Resolver.GetDeclaringInstance(((AssignmentExpression)node).Target, (ITypedMember)((AssignmentExpression)node).Value) as GenericInstance;
                            context.AdjustStack(2);
                            context.AdjustStack(-2);
                            field = context.Module.GetFieldRef(owner, ((AssignmentExpression)node).Value);
                            if (field == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenElementWasRemovedButIsStillReference, ((AssignmentExpression)node).Value.ToString());
                                return false;
                            }

                            context.Builder.EmitFieldOf(context.Module.GetTypeRef(owner == null ? ((AssignmentExpression)node).Value.DeclaringType : owner), field);
                        }
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Pushes a constructor token for Target. The owning type is Index when set,
                // otherwise Target's declaring type, and the tail counts the token.
                case ValueKind.ᘘ:{
                        IReference method;
                        if (mode == EmitMode.get_value)
                        {
                            method = context.Module.GetMethodRef(((IndexExpression)node).Target);
                            if (method == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenElementWasRemovedButIsStillReference, ((IndexExpression)node).Target.ToString());
                                return false;
                            }

                            context.Builder.EmitConstructorOf(context.Module.GetTypeRef(((IndexExpression)node).Index == null ? ((IndexExpression)node).Target.DeclaringType : ((IndexExpression)node).Index), method);
                            context.AdjustStack(1);
                            context.AdjustStack(-1);
                        }
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Only get_value is accepted, and the node goes to EmitConditionalPair, which does
                // its own emission and stack accounting.
                case ValueKind.ᘃ:{
                        if (mode == EmitMode.get_value)
                            return EmitConditionalPair(context, (ConditionalExpression)node);
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }
                    }

                // Creates a one-dimensional array from a single length expression; any other
                // number of dimensions is a type mismatch. The length is checked against Int32
                // only after it has been emitted, then converted. From depth d the length reaches
                // d+1, the -1 drops it as the array replaces it, and the tail counts the array,
                // giving d+1.
                case ValueKind.ᘁ:{
                        if (((ArrayAccessNode)node).Dimensions.Count != 1)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                        {
                            if (!EmitNode(context, ((ArrayAccessNode)node).Dimensions[0].Value, EmitMode.get_value))
                                return false;

                            if (!context.Resolver.IsAssignable(context.Resolver.FInt32TypeDef, context.Resolver.GetArgumentType(context.Scope, ((ArrayAccessNode)node).Dimensions[0].Value), null))
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(context.Resolver.GetArgumentType(context.Scope, ((ArrayAccessNode)node).Dimensions[0].Value)) + "|Integer");
                                return false;
                            }

                            if (!EmitTypeConversion(context, context.Resolver.GetArgumentType(context.Scope, ((ArrayAccessNode)node).Dimensions[0].Value), context.Resolver.FInt32TypeDef, false))
                                return false;

                            context.AdjustStack(-1);
                            context.Builder.EmitNewArray(context.Module.GetTypeRef(((ArrayAccessNode)node).Type.SubType));
                        }
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Pushes a function pointer to Method. It is taken as a member of InstanceType
                // when that is a generic instance, and it is instantiated when GenericArguments
                // are given. A missing Method is reported as a type mismatch, and a method with no
                // reference as removed.
                case ValueKind.ᘈ:{
                        IReference method;
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                        {
                            if (((MethodCallNode)node).Method == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                                return false;
                            }

                            method = context.Module.GetMethodRef(((MethodCallNode)node).InstanceType as GenericInstance, ((MethodCallNode)node).Method);
                            if (method == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenElementWasRemovedButIsStillReference, ((MethodCallNode)node).Method.ToString());
                                return false;
                            }

                            if (((MethodCallNode)node).GenericArguments != null && ((MethodCallNode)node).GenericArguments.Count > 0)
                                method = context.Module.MakeGenericMethod(method, ((MethodCallNode)node).GenericArguments);

                            // The second argument is true only when the target method has the IsVirtual
                            // flag.
                            context.Builder.EmitLoadFunction(method, ((MethodCallNode)node).Method != null && ((MethodCallNode)node).Method.IsVirtual);
                        }
                        else
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        break;
                    }

                // Self lives in argument 0. For a value type, argument 0 holds self's address: get
                // modes load through it with SelfType's own type, and get_or_address pushes that
                // address as it is. For a reference type, get_or_address also pushes argument 0 as
                // a value.
                case ValueKind.Փ:{
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                        {
                            context.Builder.EmitLoadArgument(0, false);
                            if (context.Scope.SelfType.IsValueType)
                                context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(context.Scope.SelfType.SelfType));
                        }
                        else
                            if (mode == EmitMode.get_or_address)
                                context.Builder.EmitLoadArgument(0, false);
                            else
                                if (context.Scope.SelfType.IsValueType)
                                {
                                    context.AdjustStack(-1);
                                    context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(context.Scope.SelfType.SelfType));
                                }
                                else
                                {
                                    context.Resolver.AddDiagnostic(node, OpCode.GenCannotAssignToReadonlyVariable, "self");
                                    return false;
                                }

                        break;
                    }

                // Adds nothing of its own: the inner expression is emitted in the caller's mode,
                // so a by-reference argument's address comes from get_or_address on Inner.
                case ValueKind.ᘉ:{
                        return EmitNode(context, ((ByRefArgument)node).Inner, mode);
                    }

                // Pushes the size of the node's Type as a value. The tail counts it.
                case ValueKind.ᗻ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        context.Builder.EmitSizeOf(context.Module.GetTypeRef(((ReturnExpression)node).Type));
                        break;
                    }

                // Only get modes are accepted, and any literal of this kind that is not a pointer
                // literal pushes null.
                case ValueKind.ᘅ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        // A pointer literal is pushed as the integer 0 and then converted with EmitConvert.
                        if (((LiteralNode)node).Kind == LiteralKind.Pointer)
                        {
                            ((IStackBuilder)context.Builder).EmitInt32(0);
                            context.Builder.EmitConvert(ConversionTarget.ヾ);
                        }
                        else
                            context.Builder.EmitNull();

                        break;
                    }

                // The unary node's operator is emitted by EmitUnaryNode, which does the operand
                // and stack accounting itself, so the case returns without the tail.
                case ValueKind.ᗽ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        if (!EmitUnaryNode(context, (UnaryNode)node))
                            return false;

                        return true;
                    }

                // EmitBinaryOperation does the whole binary node, so no tail adjustment follows
                // here.
                case ValueKind.ጞ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        if (!EmitBinaryOperation(context, (BinaryNode)node))
                            return false;

                        return true;
                    }

                // EmitCall does the whole call node, including its result on the stack, so the
                // case returns directly.
                case ValueKind.ᒆ:{
                        if (mode != EmitMode.get_default && mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        if (!EmitCall(context, (CallNode)node))
                            return false;

                        return true;
                    }

                // Only get_value is accepted. A failed EmitConstant is reported as internal error
                // D02, and the case still continues to the shared tail.
                case ValueKind.ඨ:{
                        if (mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        if (!EmitConstant(context, (CodeModel.ConstantInitializer)node))
                            context.Resolver.AddDiagnostic(node, OpCode.GenInternalError, "D02");

                        break;
                    }

                // A static field. A volatile field gets the Volatile prefix just before its load
                // or store. Get modes load the value, get_or_address loads the field's address,
                // and any other mode stores the value on the stack into it.
                case ValueKind.ᘋ:{
                        if (((FieldAccessExpression)node).Field.IsVolatile)
                            context.Builder.EmitOperation(Operation.Volatile);

                        IMemberReference field = context.Module.GetFieldRef(((FieldAccessExpression)node).Type, ((FieldAccessExpression)node).Field);
                        if (field == null)
                        {
                            // The diagnostic is reported at node.Position rather than at the node.
                            context.Resolver.AddDiagnostic(node.Position, OpCode.GenElementWasRemovedButIsStillReference, ((FieldAccessExpression)node).Field.ToString());
                            return false;
                        }

                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                            context.Builder.EmitLoadStaticField(field, false);
                        else
                            if (mode == EmitMode.get_or_address)
                                context.Builder.EmitLoadStaticField(field, true);
                            else
                                context.Builder.EmitStoreStaticField(field);

                        break;
                    }

                // An instance field. Outside set_value, the conditional-access step runs first and
                // the receiver is pushed here. In set_value, PrepareNode has already pushed it. A
                // kind ᓶ receiver is pushed as a value and passed to EmitLoadType. Any other
                // value-type receiver is pushed by address, so the field is read in place. All
                // other receivers are pushed as values.
                case ValueKind.ᘂ:{
                        var member = (ParamRefNode)node;
                        var targetType = context.Resolver.GetArgumentType(context.Scope, member.Instance);
                        if (mode != EmitMode.set_value)
                        {
                            // The BeginConditionalAssignment pre-step runs before the receiver is emitted, and the matching
                            // EndConditionalAssignment step runs after the access.
                            if (!BeginConditionalAssignment(context, (ExpressionRef)node, mode == EmitMode.get_or_address))
                                return false;

                            if (targetType != null && targetType.Kind == CoreModel.TypeKind.ᓶ)
                            {
                                if (!EmitNode(context, member.Instance, EmitMode.get_value))
                                    return false;

                                context.Builder.EmitLoadType(context.Module.GetTypeRef(targetType));
                            }
                            else
                                if (targetType != null && targetType.IsValueType)
                                {
                                    if (!EmitNode(context, member.Instance, EmitMode.get_or_address))
                                        return false;
                                }
                                else
                                    if (!EmitNode(context, member.Instance, EmitMode.get_value))
                                        return false;
                        }

                        // Depth trace. For a get from d, the receiver brings it to d+1, the +1 to
                        // d+2, the -2 back to d, and the tail to d+1, one field value. For
                        // set_value, receiver and value are at d+2, the +1 gives d+3, the -2 d+1,
                        // and the tail's -1 d, both consumed.
                        context.AdjustStack(1);
                        IMemberReference target = context.Module.GetFieldRef(targetType, member.Member);
                        if (target == null)
                        {
                            context.Resolver.AddDiagnostic(node.Position, OpCode.GenElementWasRemovedButIsStillReference, member.Member.ToString());
                            return false;
                        }

                        if (member.Member.IsVolatile)
                            context.Builder.EmitOperation(Operation.Volatile);

                        // When the parent node is an ᘟ node, the field is loaded as a value
                        // whatever the mode, set_value and get_or_address included.
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value || ((ExpressionRef)node).Parent != null && ((ExpressionRef)node).Parent.ValueKind == ValueKind.ᘟ)
                            context.Builder.EmitLoadField(target, false);
                        else
                            if (mode == EmitMode.get_or_address)
                                context.Builder.EmitLoadField(target, true);
                            else
                                context.Builder.EmitStoreField(target);

                        context.AdjustStack(-2);
                        // EndConditionalAssignment closes what BeginConditionalAssignment opened,
                        // with the same address flag. A store skips both, since it never ran the
                        // opening step.
                        if (mode != EmitMode.set_value)
                            if (!EndConditionalAssignment(context, (ExpressionRef)node, mode == EmitMode.get_or_address))
                                return false;

                        break;
                    }

                // Element access takes one of three shapes. A BoundedArray goes through an element
                // address. A kind ᓵ array that NeedsNestedArray calls its Get, Set or Address
                // method. Any other array uses the element instructions with one zero-based index.
                case ValueKind.ᘌ:{
                        var arrayAccess = (ArgumentsNode)node;
                        type = context.Resolver.GetArgumentType(context.Scope, arrayAccess.ArrayOperand);
                        if (type is BoundedArray)
                        {
                            // For a store, PrepareNode has pushed the element address and the
                            // value is above it. The -2 covers both, and the case returns without
                            // the tail.
                            if (mode == EmitMode.set_value)
                            {
                                context.AdjustStack(-2);
                                context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(context.Resolver.GetArgumentType(context.Scope, node)));
                            }
                            else
                            {
                                // The array operand is prepared and its address pushed.
                                // EmitArrayElementAddress then turns it into the element's
                                // address, which get modes load through with the element's type.
                                if (!PrepareNode(context, arrayAccess.ArrayOperand, EmitMode.get_or_address) || !EmitNode(context, arrayAccess.ArrayOperand, EmitMode.get_or_address) || !EmitArrayElementAddress(context, (BoundedArray)type, arrayAccess))
                                    return false;

                                if (mode != EmitMode.get_or_address)
                                    context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(context.Resolver.GetArgumentType(context.Scope, node)));
                            }

                            return true;
                        }

                        int[] boundsExpr;
                        TypeReference indexType;
                        int[] bounds;
                        if (type.Kind == CoreModel.TypeKind.ᓵ && NeedsNestedArray(type))
                        {
                            if (mode != EmitMode.set_value)
                            {
                                // LowBounds has one entry per dimension, so its length is the
                                // number of indices required. The count is reported when it
                                // differs.
                                boundsExpr = ((ArrayType)type).LowBounds;
                                if (boundsExpr.Length != arrayAccess.Count)
                                {
                                    context.Resolver.AddDiagnostic(arrayAccess, OpCode.EcgWrongNumberOfIndices, ((ArrayType)type).LowBounds.Length.ToString());
                                    return false;
                                }

                                if (!EmitNode(context, arrayAccess.ArrayOperand, EmitMode.get_value))
                                    return false;

                                index = 0;
                                for (; index < arrayAccess.Count; index++)
                                {
                                    indexType = context.Resolver.GetArgumentType(context.Scope, arrayAccess[index]);
                                    // An index is accepted when its type is an integer kind, has
                                    // TypeCode 1 or 2, or is an enum. Anything else, or an
                                    // unresolved type, is reported against the ordinal type.
                                    if (indexType == null || !Helpers.IsIntegerKind(indexType.TypeCode) && indexType.TypeCode != 2 && !indexType.IsEnum && indexType.TypeCode != 1)
                                    {
                                        context.Resolver.AddDiagnostic(arrayAccess[index], OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(indexType) + "|" + Resources.COOrdinalType);
                                        return false;
                                    }

                                    if (!EmitNode(context, arrayAccess[index], EmitMode.get_value))
                                        return false;

                                    // Indices whose kind code is not 7 are converted with EmitConvert before
                                    // use.
                                    if (indexType.TypeCode != 7)
                                        context.Builder.EmitConvert(ConversionTarget.ヶ);

                                    // A non-zero low bound is subtracted so the index passed on is
                                    // zero-based. With a low bound of 5, an index of 7 becomes 2.
                                    if (boundsExpr[index] != 0)
                                    {
                                        context.AdjustStack(1);
                                        ((IStackBuilder)context.Builder).EmitInt32(boundsExpr[index]);
                                        context.AdjustStack(-1);
                                        context.Builder.EmitOperation(Operation.Sub);
                                    }
                                }
                            }

                            // The accessor call consumes the array and all indices. For two
                            // indices in a get from d, the pushes reach d+3, the -(2+1) gives d,
                            // and the tail gives d+1. In set_value, PrepareNode pushed the array
                            // and indices and the value sits above them, so d+4 drops to d+1 and
                            // the tail's -1 to d.
                            switch (mode)
                            {
                                case EmitMode.set_value :
                                    context.Builder.EmitCall(RefKind.ᑹ, context.Module.GetMethodRef(((ArrayType)type).SetMethod));
                                    context.AdjustStack(-(arrayAccess.Count + 1));

                                    break;

                                case EmitMode.get_default :
                                case EmitMode.get_value :
                                    context.Builder.EmitCall(RefKind.ᑹ, context.Module.GetMethodRef(((ArrayType)type).GetMethod));
                                    context.AdjustStack(-(arrayAccess.Count + 1));

                                    break;

                                case EmitMode.get_or_address :
                                    context.Builder.EmitCall(RefKind.ᑹ, context.Module.GetMethodRef(((ArrayType)type).AddressMethod));
                                    context.AdjustStack(-(arrayAccess.Count + 1));

                                    break;

                                // set_indirect has no accessor here, so it returns false without a
                                // diagnostic.
                                default :
                                    return false;
                            }
                        }
                        else
                        {
                            if (mode != EmitMode.set_value)
                            {
                                // A one-dimensional array takes exactly one index, and any other
                                // count is reported with 1 as the expected number.
                                if (arrayAccess.Count != 1)
                                {
                                    context.Resolver.AddDiagnostic(arrayAccess, OpCode.EcgWrongNumberOfIndices, "1");
                                    return false;
                                }

                                if (!EmitNode(context, arrayAccess.ArrayOperand, EmitMode.get_value))
                                    return false;

                                bounds = type.LowBounds;
                                type = context.Resolver.GetArgumentType(context.Scope, arrayAccess[0]);
                                if (type == null || !Helpers.IsIntegerKind(type.TypeCode) && type.TypeCode != 1 && !type.IsEnum && type.TypeCode != 2)
                                {
                                    context.Resolver.AddDiagnostic(arrayAccess[0], OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(type) + "|" + Resources.COOrdinalType);
                                    return false;
                                }

                                // A constant index with a non-zero low bound is folded at compile
                                // time. Constant 7 with low bound 5 pushes 2, with no conversion
                                // or subtraction emitted.
                                if (bounds != null && bounds.Length > 0 && bounds[0] != 0 && arrayAccess[0].ValueKind == ValueKind.ඨ)
                                {
                                    ((IStackBuilder)context.Builder).EmitInt32(((CodeModel.ConstantInitializer)arrayAccess[0]).Value.AsInt32 - bounds[0]);
                                    context.AdjustStack(1);
                                }
                                else
                                {
                                    if (!EmitNode(context, arrayAccess[0], EmitMode.get_value))
                                        return false;

                                    // Non-constant indices whose TypeCode is not 7 are converted
                                    // with ConversionTarget.ヶ before any low bound is subtracted,
                                    // as in the multi-dimensional path.
                                    if (type.TypeCode != 7)
                                        context.Builder.EmitConvert(ConversionTarget.ヶ);

                                    if (bounds != null && bounds.Length > 0 && bounds[0] != 0)
                                    {
                                        ((IStackBuilder)context.Builder).EmitInt32(bounds[0]);
                                        context.Builder.EmitOperation(Operation.Sub);
                                        context.AdjustStack(1);
                                        context.AdjustStack(-1);
                                    }
                                }
                            }

                            // The array's type is looked up again because `type` was overwritten
                            // by the index's type above, and the element instructions need the
                            // array's SubType.
                            type = context.Resolver.GetArgumentType(context.Scope, arrayAccess.ArrayOperand);
                            if (type == null)
                            {
                                context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatchAssign, Resources.COVoid + "|" + Resources.COAnyType);
                                return false;
                            }

                            // The -2 drops the array and index. A get from d therefore goes d+2,
                            // d, and d+1 after the tail. A set, with the value above them, goes
                            // d+3, d+1, and d after the tail's -1.
                            context.AdjustStack(-2);
                            if (mode == EmitMode.get_or_address)
                                context.Builder.EmitLoadElement(context.Module.GetTypeRef(type.SubType), true);
                            else
                                if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                                    context.Builder.EmitLoadElement(context.Module.GetTypeRef(type.SubType), false);
                                else
                                    context.Builder.EmitStoreElement(context.Module.GetTypeRef(type.SubType));
                        }

                        break;
                    }

                // Only get_value is accepted. The target's value is copied into a temporary unless
                // the target already is a local of kind ᘄ, or a wrapper around one.
                // EmitElementAddress then builds a node from that local and Member, and the node
                // is emitted as a value.
                case ValueKind.ᘍ:{
                        if (mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        type = context.Resolver.GetArgumentType(context.Scope, ((MemberAccessExpression)node).Target);
                        if (type == null)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatchAssign, Resources.COVoid + "|" + Resources.COAnyType);
                            return false;
                        }

                        if (((MemberAccessExpression)node).Target.ValueKind == ValueKind.ᘄ || ((MemberAccessExpression)node).Target.ValueKind == ValueKind.ᗼ && ((ExpressionWrapper)((MemberAccessExpression)node).Target).Target.Value is ExpressionNode && ((ExpressionNode)((ExpressionWrapper)((MemberAccessExpression)node).Target).Target.Value).ValueKind == ValueKind.ᘄ)
                            local = null;
                        else
                        {
                            local = new ConstantHandle(context.Scope.AllocateTemp(type));
                            local.Position.Assign(node.Position);
                            EmitImplicitConversion(context, ((MemberAccessExpression)node).Target, local);
                        }

                        var stmt = EmitElementAddress(context, local == null ? ((MemberAccessExpression)node).Target : local, ((MemberAccessExpression)node).Member);
                        if (stmt == null)
                            return false;

                        // A failure of the built node only marks the module as having errors. The
                        // case still releases the temporary and returns true, and that node's
                        // EmitNode has counted its value.
                        if (!EmitNode(context, stmt, EmitMode.get_value))
                            context.Module.HasErrors = true;

                        if (local != null)
                            context.Scope.ReleaseTemp(local.LocalIndex);

                        return true;
                    }

                case ValueKind.ᇥ:{
                        // Stands for the method's result: context.ResultNode is emitted in the
                        // caller's mode.
                        return EmitNode(context, context.ResultNode, mode);
                    }

                // A local by index. Get modes load its value, and get_or_address loads its
                // address. The other modes hand the local's index to EmitLdcI4.
                case ValueKind.ᘄ:{
                        if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                            context.Builder.EmitLoadLocal(((ConstantHandle)node).LocalIndex, false);
                        else
                            if (mode == EmitMode.get_or_address)
                                context.Builder.EmitLoadLocal(((ConstantHandle)node).LocalIndex, true);
                            else
                                context.Builder.EmitLdcI4(((ConstantHandle)node).LocalIndex);

                        break;
                    }

                case ValueKind.ᘇ:{
                        index = ((ArgumentLoad)node).Index;
                        // When IsStatic is false, the index is shifted by one because slot 0 is taken by
                        // self.
                        if (!context.Scope.IsStatic)
                            index++;

                        // A parameter whose Modifier is not Positional holds an address in its
                        // argument slot. Get modes load through it, get_or_address pushes it as it
                        // is, and a store writes through it. Parameters is indexed with the
                        // unshifted Index, while the argument slot uses the shifted one.
                        var outerParameter = !(context.Scope.Parameters[((ArgumentLoad)node).Index].Modifier == ParameterMode.Positional);
                        if (outerParameter)
                        {
                            if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                            {
                                context.Builder.EmitLoadArgument(index, false);
                                context.Builder.EmitLoadIndirect(context.Module.GetTypeRef(context.Scope.Parameters[((ArgumentLoad)node).Index].Type));
                            }
                            else
                                if (mode == EmitMode.get_or_address)
                                    context.Builder.EmitLoadArgument(index, false);
                                else
                                {
                                    // The address was pushed by PrepareNode's ᘇ case, and the
                                    // value is above it. This -1 and the tail's -1 drop both.
                                    context.AdjustStack(-1);
                                    context.Builder.EmitStoreIndirect(context.Module.GetTypeRef(context.Scope.Parameters[((ArgumentLoad)node).Index].Type));
                                }
                        }
                        else
                            if (mode == EmitMode.get_default || mode == EmitMode.get_value)
                                context.Builder.EmitLoadArgument(index, false);
                            else
                                if (mode == EmitMode.get_or_address)
                                    context.Builder.EmitLoadArgument(index, true);
                                else
                                    context.Builder.EmitStoreArg(index);

                        break;
                    }

                case ValueKind.ৼ:{
                        // A type identifier has no value, so it is reported as a mismatch with the
                        // type-identifier text whatever the mode.
                        context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, Resources.COTypeIdentifier);
                        return false;
                    }

                case ValueKind.ᘚ:{
                        // A ParameterIndex value of -1 stands for no result slot, so a default value is emitted
                        // instead.
                        if (((ConstantNode)node).ParameterIndex == -1)
                            return EmitNode(context, new DefaultValueNode(), mode);

                        // Otherwise the node stands for the parameter at ParameterIndex. A new
                        // ArgumentLoad at the node's position is emitted in the same mode, so
                        // by-reference handling applies as for any parameter.
                        var resultParameter = new ArgumentLoad(((ConstantNode)node).ParameterIndex);
                        resultParameter.Position.Assign(node.Position);
                        return EmitNode(context, resultParameter, mode);
                    }

                // Only get_value is accepted. Source is emitted as a value and EmitNullCheck then
                // works on it, both with their own stack accounting, so the case returns directly.
                case ValueKind.ᘟ:{
                        if (mode == EmitMode.get_value)
                        {
                            context.Resolver.GetArgumentType(context.Scope, ((AssignmentTarget)node).Source);
                            context.Resolver.GetArgumentType(context.Scope, node);
                            if (!EmitNode(context, ((AssignmentTarget)node).Source, mode))
                                return false;

                            if (!EmitNullCheck(context, (AssignmentTarget)node))
                                return false;

                            return true;
                        }

                        context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                        return false;
                    }

                // Only get_value is accepted, and the node is built whole by EmitCompositeValue.
                case ValueKind.ᘢ:{
                        if (mode != EmitMode.get_value)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatch, "");
                            return false;
                        }

                        return EmitCompositeValue(context, (CompositeValue)node);
                    }

                case ValueKind.ᘙ:{
                        // Emitted as its BaseType node in the caller's mode.
                        return EmitNode(context, ((CodeModel.TypeSymbol)node).BaseType, mode);
                    }

                case ValueKind.ᘔ:{
                        // Emitted as the value its Field holds, in the caller's mode. PrepareNode
                        // follows the same value for a store.
                        return EmitNode(context, ((AnonymousFieldValue)node).Field.Value, mode);
                    }

                default:
                    // Any ValueKind with no case here is reported as internal error D03, the same
                    // code as a null node.
                    context.Resolver.AddDiagnostic(node, OpCode.GenInternalError, "D03");
                    return false;
            }
            // The shared tail for cases that break. set_value has consumed one more value than it
            // pushed, and every other mode has left one more.
            if (mode == EmitMode.set_value)
                context.AdjustStack(-1);
            else
                context.AdjustStack(1);

            return true;
        }
            /// <summary>
        /// The step before a store: EmitNode in set_value mode expects what the store consumes
        /// besides the value already on the stack (a field's receiver, an array and its indices, a
        /// bounded-array element's or a dereference's address). PrepareNode pushes those, before the
        /// value is emitted; get modes and stores into locals, parameters and statics need nothing.
        /// </summary>
        internal static Boolean PrepareNode(EmitContext context, ExpressionNode node, EmitMode mode)
        {
            // An array or set literal read as a value is built first, in the local its emission
            // loads (EmitNode's InlineArray case).
            ArrayExpression literal = node as ArrayExpression;
            // Only a literal with a known type whose Storage is still null, read in a get mode, is
            // built here. A set literal goes to EmitSetLiteral. Any other literal gets a local
            // from context.Locals stored in Storage, and EmitArrayValue fills it, so a later
            // EmitNode loads and releases that local.
            if (literal != null && literal.Type != null && literal.Storage == null && (mode == EmitMode.get_value || mode == EmitMode.get_default))
            {
                if (literal.Type.IsSet > 0)
                    return CodeGenerator.EmitSetLiteral(context, literal);
                literal.Storage = context.Locals.Allocate(literal.Type);
                return CodeGenerator.EmitArrayValue(context, literal);
            }
            // Get modes, other than the literal case above, need nothing pushed beforehand, and
            // neither does a null node. Only set_value and set_indirect go on.
            if (node == null || mode != EmitMode.set_value && mode != EmitMode.set_indirect)
                return true;

            TypeReference type;
            switch (node.ValueKind)
            {
                case ValueKind.ᘇ:
                    // A var or out parameter is stored through the address it holds (EmitNode's set
                    // path), pushed as its address is read.
                    return context.Scope.Parameters[((ArgumentLoad)node).Index].Modifier == ParameterMode.Positional || EmitNode(context, node, EmitMode.get_or_address);

                case ValueKind.ᘂ:{
                        var member = (ParamRefNode)node;
                        type = context.Resolver.GetArgumentType(context.Scope, member.Instance);
                        // A value-type receiver is addressed, so that the field is stored in place.
                        return EmitNode(context, member.Instance, type != null && type.IsValueType ? EmitMode.get_or_address : EmitMode.get_value);
                    }

                case ValueKind.ᘔ:
                    // A captured value, inside its anonymous method, is stored as the value its entry holds (EmitNode's case).
                    return PrepareNode(context, ((AnonymousFieldValue)node).Field.Value, mode);

                // A wrapper of any other MethodKind prepares its wrapped value in the same mode,
                // matching EmitNode's forwarding.
                case ValueKind.ᗼ:{
                        var call = (ExpressionWrapper)node;
                        if (call.Target.MethodKind != MethodKind.ᐒ)
                            return PrepareNode(context, (ExpressionNode)call.Target.Value, mode);

                        // An indirect store (mkrefany) then stores into the inner expression; a
                        // plain store (stobj) takes the pointer.
                        if (mode == EmitMode.set_indirect)
                            return PrepareNode(context, (ExpressionNode)call.Target.Value, EmitMode.set_value);

                        // For set_value the wrapped value is pushed as a value, and EmitNode's
                        // store then writes the item's type through it.
                        return EmitNode(context, (ExpressionNode)call.Target.Value, EmitMode.get_value);
                    }

                case ValueKind.ᘌ:{
                        var arrayAccess = (ArgumentsNode)node;
                        type = context.Resolver.GetArgumentType(context.Scope, arrayAccess.ArrayOperand);
                        // A BoundedArray store needs the element's address: the array operand's
                        // address is pushed and turned into the element address, which EmitNode's
                        // set path writes through.
                        if (type is BoundedArray)
                            return EmitNode(context, arrayAccess.ArrayOperand, EmitMode.get_or_address) && EmitArrayElementAddress(context, (BoundedArray)type, arrayAccess);

                        if (type == null)
                        {
                            context.Resolver.AddDiagnostic(node, OpCode.GenTypeMismatchAssign, Resources.COVoid + "|" + Resources.COAnyType);
                            return false;
                        }

                        // The array and its zero-based native-int indices, as EmitNode's get path
                        // pushes them; set_value then calls the array's setter or stores the element.
                        int[] bounds = type.Kind == CoreModel.TypeKind.ᓵ && NeedsNestedArray(type) ? ((ArrayType)type).LowBounds : type.LowBounds;
                        // The multi-dimensional shape takes one index per low bound, and the
                        // one-dimensional shape takes one. A count mismatch is reported with the
                        // expected number.
                        int count = type.Kind == CoreModel.TypeKind.ᓵ && NeedsNestedArray(type) ? bounds.Length : 1;
                        if (arrayAccess.Count != count)
                        {
                            context.Resolver.AddDiagnostic(arrayAccess, OpCode.EcgWrongNumberOfIndices, count.ToString());
                            return false;
                        }

                        if (!EmitNode(context, arrayAccess.ArrayOperand, EmitMode.get_value))
                            return false;

                        // Each index is checked, emitted, converted unless its TypeCode is 7, and
                        // made zero-based as in EmitNode's get path. For LowBounds {1, 0}, indices
                        // (3, 4) are pushed as 2 and 4.
                        for (int index = 0; index < count; index++)
                        {
                            TypeReference indexType = context.Resolver.GetArgumentType(context.Scope, arrayAccess[index]);
                            if (indexType == null || !Helpers.IsIntegerKind(indexType.TypeCode) && indexType.TypeCode != 1 && indexType.TypeCode != 2 && !indexType.IsEnum)
                            {
                                context.Resolver.AddDiagnostic(arrayAccess[index], OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(indexType) + "|" + Resources.COOrdinalType);
                                return false;
                            }

                            if (!EmitNode(context, arrayAccess[index], EmitMode.get_value))
                                return false;

                            if (indexType.TypeCode != 7)
                                context.Builder.EmitConvert(ConversionTarget.ヶ);

                            if (bounds != null && index < bounds.Length && bounds[index] != 0)
                            {
                                context.AdjustStack(1);
                                ((IStackBuilder)context.Builder).EmitInt32(bounds[index]);
                                context.AdjustStack(-1);
                                context.Builder.EmitOperation(Operation.Sub);
                            }
                        }

                        // a record element (no stelem of its own) is stored in place: EmitStoreElement's stobj takes its address
                        TypeReference element = count == 1 ? type.SubType : null;
                        // Only a one-dimensional array's element qualifies: a value type that is
                        // not an enum and has a TypeCode outside 1 to 12, 15 and 16. Its address
                        // replaces the array and index on the stack, hence the -1. Every other
                        // element keeps the array and index for the element store.
                        if (element != null && element.IsValueType && !element.IsEnum && !(element.TypeCode >= 1 && element.TypeCode <= 12 || element.TypeCode == 15 || element.TypeCode == 16))
                        {
                            context.Builder.EmitLoadElement(context.Module.GetTypeRef(element), true);
                            context.AdjustStack(-1);
                        }
                        return true;
                    }
            }

            return true;
        }

        /// <summary>ILMethods' name for PrepareNode (before an argument or a named member's value is emitted).</summary>
        internal static Boolean ResolveNode(EmitContext context, ExpressionNode node, EmitMode mode)
        {
            return PrepareNode(context, node, mode);
        }

        /// <summary>
        /// The steps around a call, as around a member access (BeginConditionalAssignment/EndConditionalAssignment): a call on a conditional
        /// receiver (x?.f()) gets its null-test labels before and its join after.
        /// </summary>
        internal static Boolean EmitCallPrologue(EmitContext context, CallNode call, bool isAddress)
        {
            return BeginConditionalAssignment(context, call, isAddress);
        }

        internal static Boolean EmitCallEpilogue(EmitContext context, CallNode call, bool isAddress)
        {
            // Closes what EmitCallPrologue opened for the same call, and should receive the same
            // isAddress, as EmitNode's field access passes the same flag to both steps.
            return EndConditionalAssignment(context, call, isAddress);
        }
    }

    /// <summary>
    /// The statement emitter (ExpressionPumper's StatementEmitter.EmitStatement: a block expression's statements, run
    /// before its value): a block's statements in order, an assignment (a call statement when it
    /// has no target: its value, if any, is dropped), if, case, while, repeat, for and for each,
    /// with, using and locking, try with its except (and where filters) and finally parts, exit,
    /// raise, break, continue, goto and labels, and an iterator's yield (a resume point of its
    /// MoveNext). A statement it cannot emit is reported as an internal error (S + its kind).
    /// </summary>
    internal static class StatementEmitter
    {
        /// <summary>
        /// Returns false once a diagnostic is reported or a nested emit fails. A null statement,
        /// like an Empty one, emits nothing and succeeds.
        /// </summary>
        internal static Boolean EmitStatement(EmitContext context, CodeModel.ElementBase2 statement)
        {
            if (statement == null)
                return true;
            switch (statement.Kind)
            {
                case CodeModel.NodeKind2.Empty:
                    return true;
                case CodeModel.NodeKind2.Block:
                    {
                        // The locals the block declares (var x := v) get a temporary each (Temp)
                        // for the block's statements: a use of one reads its item's Value, which
                        // held the initializer (the block's assignment of it stays). One of an
                        // array type with bounds and no initializer is created in it, as a var
                        // section's local is (MemberBuilder.CaptureOuterVariables).
                        var block = (BlockNode2)statement;
                        var locals = block.Locals;
                        var initializers = new ExpressionNode[locals.Count];
                        var result = true;
                        // Each declared local's initializer is saved in initializers and its
                        // item's Value is pointed at a temporary while the statements are emitted.
                        // Locals with no declaration target are skipped. A temporary is a hoisted
                        // field when the method is an iterator that yields.
                        for (var i = 0; i < locals.Count; i++)
                        {
                            var item = locals[i].Declaration == null ? null : locals[i].Declaration.Target;
                            if (item == null)
                                continue;
                            initializers[i] = item.Value;
                            item.Value = Temp(context, locals[i].DeclaredType ?? item.Type);
                            // A local with no initializer whose declared type IsUntypedValueNode
                            // gets an assignment of a constructor call for that type. The type is
                            // cast to ArrayType to reach its Constructor. A failure here lowers
                            // result without stopping the loop.
                            if (initializers[i] == null && MemberBuilder.IsUntypedValueNode(locals[i].DeclaredType))
                                result = EmitStatement(context, new AssignNode(block) { Target = locals[i].Declaration, Value = new CallNode { CallKind = CallKind.Constructor, Method = ((ArrayType)locals[i].DeclaredType).Constructor, Type = locals[i].DeclaredType } }) && result;
                        }
                        for (var i = 0; i < block.Count; i++) // each statement's mistakes are reported
                            result = EmitStatement(context, block[i]) && result;
                        // Afterwards each item gets its initializer back, so the tree is as it was
                        // before emission, and a local temporary is freed for reuse. Hoisted
                        // fields stay.
                        for (var i = 0; i < locals.Count; i++)
                        {
                            var item = locals[i].Declaration == null ? null : locals[i].Declaration.Target;
                            if (item != null)
                            {
                                ReleaseTemp(context, item.Value);
                                item.Value = initializers[i];
                            }
                        }
                        return result;
                    }
                // A missing value emits nothing. With a target, CheckAssignment may replace the
                // value, the replacement is kept on the node, and EmitImplicitConversion stores
                // it. With no target the value is emitted and everything above the starting depth
                // is popped: a call returning a value leaves one extra and gets one pop, a void
                // call gets none.
                case CodeModel.NodeKind2.Assignment:
                    {
                        var assign = (AssignNode)statement;
                        if (assign.Value == null)
                            return true;
                        if (assign.Target != null)
                        {
                            var value = assign.Value;
                            if (!CodeGenerator.CheckAssignment(context, assign.Target, ref value))
                                return false;
                            assign.Value = value;
                            return CodeGenerator.EmitImplicitConversion(context, assign.Value, assign.Target);
                        }
                        var depth = context.StackDepth;
                        if (!CodeGenerator.EmitNode(context, assign.Value, EmitMode.get_value))
                            return false;
                        for (; context.StackDepth > depth; context.AdjustStack(-1))
                            context.Builder.Emit(StackOp.Pop);
                        return true;
                    }
                case CodeModel.NodeKind2.If:
                    {
                        var node = (ExprNodeC)statement;
                        // EmitCondition jumps to elseLabel when the condition is false. With no
                        // else part that label simply marks the end. With one, the then part first
                        // jumps over the else part to endLabel.
                        var elseLabel = context.Builder.GetCodeGen();
                        if (!EmitCondition(context, node.Condition, elseLabel) || !EmitStatement(context, node.ThenStatement))
                            return false;
                        if (node.ElseStatement == null)
                        {
                            context.Builder.SetCodeGen(elseLabel);
                            return true;
                        }
                        var endLabel = context.Builder.GetCodeGen();
                        context.Builder.EmitBranch(ScopeKind.Always, endLabel);
                        context.Builder.SetCodeGen(elseLabel);
                        if (!EmitStatement(context, node.ElseStatement))
                            return false;
                        context.Builder.SetCodeGen(endLabel);
                        return true;
                    }
                case CodeModel.NodeKind2.Case:
                    return EmitCase(context, (ExprNodeF)statement);
                case CodeModel.NodeKind2.For:
                    return EmitFor(context, (ConditionalNode)statement);
                case CodeModel.NodeKind2.PairNode:
                    return EmitTry(context, (PairNode)statement);
                case CodeModel.NodeKind2.With:
                    return EmitWith(context, (StatementBlock)statement);
                case CodeModel.NodeKind2.ForIn:
                    return EmitForEach(context, (NegatedConditional)statement);
                case CodeModel.NodeKind2.LeafContext:
                    // A label statement places its label here. GetLabel gives the object that a
                    // goto on the same statement jumps to.
                    context.Builder.SetCodeGen(context.GetLabel(statement));
                    return true;
                case CodeModel.NodeKind2.ScopedContext:
                    context.HasBranches = true;
                    // A goto branches to its scope's label. Inside any try block it uses Leave,
                    // since a plain branch may not exit a protected region.
                    context.Builder.EmitBranch(context.TryDepth > 0 ? ScopeKind.Leave : ScopeKind.Always, context.GetLabel(((ScopedContext)statement).Scope));
                    return true;
                case CodeModel.NodeKind2.While:
                    {
                        // The condition is tested at top and jumps to end when false. A continue
                        // goes back to top and retests, and a break goes to end.
                        var loop = (WrappedOperand)statement;
                        var top = context.Builder.GetCodeGen();
                        var end = context.Builder.GetCodeGen();
                        context.Builder.SetCodeGen(top);
                        if (!EmitCondition(context, loop.Value, end) || !EmitLoopBody(context, loop.Statement, end, top))
                            return false;
                        context.Builder.EmitBranch(ScopeKind.Always, top);
                        context.Builder.SetCodeGen(end);
                        return true;
                    }
                case CodeModel.NodeKind2.Repeat:
                    {
                        // repeat body until condition: the body runs again while the condition is false.
                        var loop = (StateExpression)statement;
                        // Continue goes to next, where the condition is tested, and break goes to
                        // end. EmitCondition jumps back to top while the condition is false, and
                        // falls through to end once it is true.
                        var top = context.Builder.GetCodeGen();
                        var next = context.Builder.GetCodeGen();
                        var end = context.Builder.GetCodeGen();
                        context.Builder.SetCodeGen(top);
                        if (!EmitLoopBody(context, loop.Statement, end, next))
                            return false;
                        context.Builder.SetCodeGen(next);
                        if (!EmitCondition(context, loop.Value, top))
                            return false;
                        context.Builder.SetCodeGen(end);
                        return true;
                    }
                case CodeModel.NodeKind2.Return:
                    {
                        // An exit with a value in a method without a result is reported. The value
                        // is stored into the result before leaving.
                        var exit = (ReferenceTemp)statement;
                        var value = exit.Value;
                        if (value != null && context.ResultNode == null)
                        {
                            context.Resolver.ReportError(statement, Metadata.OpCode.MethodDoesNotHaveAResult, "");
                            return false;
                        }
                        // the value is stored in Result, checked as an assignment's is
                        if (value != null && (!CodeGenerator.CheckAssignment(context, context.ResultNode, ref value) || !CodeGenerator.EmitImplicitConversion(context, value, context.ResultNode)))
                            return false;
                        // With an exit label, control branches to it, using Leave inside a try
                        // block. Without one, an exit inside a try block is an internal error,
                        // since a return cannot be emitted there. Otherwise the result, when there
                        // is one, is pushed and returned, and the -1 counts the value the return
                        // consumes.
                        if (context.ExitLabel != null)
                        {
                            context.HasBranches = true;
                            context.Builder.EmitBranch(context.TryDepth > 0 ? ScopeKind.Leave : ScopeKind.Always, context.ExitLabel);
                            return true;
                        }
                        if (context.TryDepth > 0)
                        {
                            context.Resolver.ReportError(statement, Metadata.OpCode.GenInternalError, "S" + (int)statement.Kind);
                            return false;
                        }
                        if (context.ResultNode != null)
                        {
                            if (!CodeGenerator.EmitNode(context, context.ResultNode, EmitMode.get_value))
                                return false;
                            context.AdjustStack(-1);
                        }
                        context.Builder.Emit(StackOp.Return);
                        return true;
                    }
                case CodeModel.NodeKind2.Raise:
                    {
                        var raise = (ExprNodeD)statement;
                        // A raise with no exception rethrows the one being handled. Otherwise the
                        // exception is pushed and thrown, and the throw consumes it.
                        if (raise.Exception == null)
                        {
                            context.Builder.Emit(StackOp.Rethrow);
                            return true;
                        }
                        if (!CodeGenerator.EmitNode(context, raise.Exception, EmitMode.get_value))
                            return false;
                        context.Builder.Emit(StackOp.Throw);
                        context.AdjustStack(-1);
                        return true;
                    }
                case CodeModel.NodeKind2.Break:
                case CodeModel.NodeKind2.Continue:
                    {
                        // A break or continue outside any loop has no label and is reported as
                        // GenNotInLoop.
                        var target = statement.Kind == CodeModel.NodeKind2.Break ? context.BreakLabel : context.ContinueLabel;
                        if (target == null)
                        {
                            context.Resolver.ReportError(statement, Metadata.OpCode.GenNotInLoop, "");
                            return false;
                        }
                        context.HasBranches = true;
                        // Leave is needed only when a try block was entered inside the loop. A
                        // loop at try depth 0 whose break sits in a try at depth 1 leaves with
                        // Leave, while a break at depth 0 branches plainly.
                        context.Builder.EmitBranch(context.TryDepth > context.LoopTryDepth ? ScopeKind.Leave : ScopeKind.Always, target);
                        return true;
                    }
                case CodeModel.NodeKind2.Yield:
                    {
                        // yield: its value becomes Current, @State its number (where MoveNext resumes), and MoveNext returns true
                        var iterator = context.Scope.ClosureClass == null ? null : context.Scope.Iterator;
                        // A yield's number is its 1-based position in the iterator's
                        // YieldStatements, so the third yield is 3. A yield it does not find gets
                        // 0 and is reported, as is one outside a resumable block or at a different
                        // try depth than that block's.
                        var number = iterator == null ? -1 : iterator.YieldStatements.IndexOf((YieldStatement)statement) + 1;
                        if (number <= 0 || context.Resumes == null || context.TryDepth != context.ResumeDepth)
                        {
                            context.Resolver.ReportError(statement, Metadata.OpCode.GenInternalError, "S" + (int)statement.Kind);
                            return false;
                        }
                        // The yield stores its value into Current, sets @State to its number, and
                        // emits an exit returning true through the Return case. The resume label
                        // placed just after is recorded in Resumes, so the next MoveNext call
                        // jumps here and first sets @State back to -1.
                        if (!CodeGenerator.EmitImplicitConversion(context, ((YieldStatement)statement).Value, context.Scope.ClosureClass.Current)
                            || !SetState(context, number)
                            || !EmitStatement(context, new ReferenceTemp(statement, new CodeModel.ConstantInitializer(context.Resolver.FindType("SYSTEM.BOOLEAN"), true))))
                            return false;
                        context.Builder.SetCodeGen(context.GetLabel(statement));
                        context.Resumes.Add(new System.Collections.Generic.KeyValuePair<int, object>(number, context.GetLabel(statement)));
                        return SetState(context, -1);
                    }
                default:
                    context.Resolver.ReportError(statement, Metadata.OpCode.GenInternalError, "S" + (int)statement.Kind);
                    return false;
            }
        }

        private static ParamRefNode StateField(MethodDefinition moveNext)
        {
            // A field access node for the @STATE variable of the closure class, with a
            // NullExpression receiver. It is built fresh for each use by SetState and
            // EmitStateTest.
            return new ParamRefNode(moveNext.ClosureClass.GetVar((TypeFindMethodsMask)2, "@STATE"), new NullExpression());
        }

        /// <summary>@State := state (-1: running or ended, which GetEnumerator, testing for 0, does not hand out again).</summary>
        private static Boolean SetState(EmitContext context, int state)
        {
            // The state is stored as an Int32 constant through an ordinary implicit conversion
            // into @State.
            return CodeGenerator.EmitImplicitConversion(context, new CodeModel.ConstantInitializer(context.Resolver.FindType("SYSTEM.INT32"), state), StateField(context.Scope));
        }

        /// <summary>
        /// An iterator's MoveNext (body) returns false when its @State is -1 (ended); from 0 (the start) it
        /// sets -1 and runs the body, and with a yield's number it goes on after that yield (EmitResumable).
        /// </summary>
        internal static Boolean EmitResumePoints(EmitContext context, MethodDefinition method, Func<bool> body)
        {
            // A method with no closure class, or an iterator without yields, emits its body
            // unchanged. Otherwise @State -1 goes straight to the exit label, and the body is
            // wrapped so the first run sets -1 and runs it. With @State 2, the wrapper dispatches
            // to the second yield's resume label.
            if (method.ClosureClass == null || method.Iterator.YieldStatements.Count == 0)
                return body();
            return EmitStateTest(context, -1, OperatorKind.Equal, context.ExitLabel)
                && EmitResumable(context, () => SetState(context, -1) && body(), context.ExitLabel);
        }

        /// <summary>
        /// A block a yield resumes in (an iterator's body, or a try block with a finally part, which a jump
        /// enters only at its start): resuming, it goes from its start to its resume points after it, each a
        /// yield's own or the start of the inner try block holding the yield; then on to after.
        /// </summary>
        private static Boolean EmitResumable(EmitContext context, Func<bool> block, object after)
        {
            // The outer Resumes and ResumeDepth are saved, and a fresh list collects this block's
            // resume points. They are restored before result is checked, so a failure still leaves
            // the context as the caller had it.
            var outer = context.Resumes;
            var outerDepth = context.ResumeDepth;
            var resumes = context.Resumes = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, object>>();
            context.ResumeDepth = context.TryDepth;
            var start = context.Builder.GetCodeGen();
            var dispatch = context.Builder.GetCodeGen();
            context.Builder.SetCodeGen(start);
            // At the block's start, any @State above 0 jumps to the dispatch code that follows the
            // block. @State 0 or -1 runs the block from the top.
            var result = EmitStateTest(context, 0, OperatorKind.Greater, dispatch) && block();
            context.Resumes = outer;
            context.ResumeDepth = outerDepth;
            if (!result)
                return false;
            // When the block falls through, it jumps over the dispatch code to after, using Leave
            // inside a try block.
            context.Builder.EmitBranch(context.TryDepth > 0 ? ScopeKind.Leave : ScopeKind.Always, after);
            context.Builder.SetCodeGen(dispatch);
            // Dispatch compares @State with each recorded number and jumps to that resume label.
            // Each number is also added to the outer list with this block's start, so an outer
            // dispatcher enters a try block only at its start and this dispatcher goes on from
            // there.
            foreach (var resume in resumes)
            {
                if (!EmitStateTest(context, resume.Key, OperatorKind.Equal, resume.Value))
                    return false;
                if (outer != null)
                    outer.Add(new System.Collections.Generic.KeyValuePair<int, object>(resume.Key, start));
            }
            // A state that matches no recorded number falls through to after.
            context.Builder.EmitBranch(context.TryDepth > 0 ? ScopeKind.Leave : ScopeKind.Always, after);
            return true;
        }

        /// <summary>A jump to label when @State compares (kind) true with state.</summary>
        private static Boolean EmitStateTest(EmitContext context, int state, OperatorKind kind, object label)
        {
            // The test is built as an ordinary binary node over @State and an Int32 constant. A
            // null node from the factory counts as a failure.
            var test = CodeGenerator.NodeFactory.CreateBinary(context, StateField(context.Scope), new CodeModel.ConstantInitializer(context.Resolver.FindType("SYSTEM.INT32"), state), kind, false);
            if (test == null || !CodeGenerator.EmitNode(context, test, EmitMode.get_value))
                return false;
            // The conditional branch consumes the test's value, hence the -1.
            context.HasBranches = true;
            context.Builder.EmitBranch(ScopeKind.IfTrue, label);
            context.AdjustStack(-1);
            return true;
        }

        /// <summary>A temporary of an iterator's MoveNext that yields: a field of its enumerator, so it outlives a yield; null elsewhere.</summary>
        private static ExpressionNode HoistedTemp(EmitContext context, TypeReference type)
        {
            var method = context.Scope;
            // Only an iterator's MoveNext that yields needs a field, since a local would not
            // survive the return at a yield. Every other method gets null, and Temp then uses a
            // local.
            if (method.ClosureClass == null || method.Iterator.YieldStatements.Count == 0)
                return null;
            var variable = new AttributeSpec();
            variable.SetName("@temp", "@TEMP");
            variable.VariableType = type;
            // Each call adds a new @temp field. It is taken as the closure class's last field,
            // then defined on its type builder so accesses to it can be emitted.
            FrontEnd.IteratorRewriter.AddHoistedField((FrontEnd.CompilerProject)context.Resolver, method, variable);
            var field = method.ClosureClass.GetField(method.ClosureClass.FieldCount - 1);
            context.Module.DefineField((ITypeBuilder)method.ClosureClass.Payload, field);
            return new ParamRefNode(field, new NullExpression());
        }

        /// <summary>A temporary of the statement emitter: a local, or HoistedTemp's field in an iterator that yields.</summary>
        private static ExpressionNode Temp(EmitContext context, TypeReference type)
        {
            // Hoisted fields are tried first, and a scope local is allocated otherwise. Only the
            // local is given back by ReleaseTemp.
            return HoistedTemp(context, type) ?? new ConstantHandle(context.Scope.AllocateTemp(type));
        }

        private static void ReleaseTemp(EmitContext context, ExpressionNode temp)
        {
            // Only locals are freed. Hoisted fields and null temporaries are ignored, so callers
            // may pass either.
            if (temp is ConstantHandle)
                context.Scope.ReleaseTemp(((ConstantHandle)temp).LocalIndex);
        }

        /// <summary>The condition's value and a jump to falseLabel when it is false.</summary>
        private static Boolean EmitCondition(EmitContext context, ExpressionNode condition, object falseLabel)
        {
            if (!CodeGenerator.EmitNode(context, condition, EmitMode.get_value))
                return false;
            // The false branch consumes the condition's value, hence the -1 after it.
            context.HasBranches = true;
            context.Builder.EmitBranch(ScopeKind.IfFalse, falseLabel);
            context.AdjustStack(-1);
            return true;
        }

        /// <summary>A loop's body with break and continue going to the loop's own labels.</summary>
        private static Boolean EmitLoopBody(EmitContext context, CodeModel.ElementBase2 body, object breakLabel, object continueLabel)
        {
            // The outer break and continue labels and LoopTryDepth are restored even when the body
            // fails, so a nested loop does not leave its labels in place for the enclosing code.
            var outerBreak = context.BreakLabel;
            var outerContinue = context.ContinueLabel;
            var outerDepth = context.LoopTryDepth;
            context.BreakLabel = breakLabel;
            context.ContinueLabel = continueLabel;
            // Recording the try depth at loop entry lets break and continue compare against it to
            // choose between Leave and a plain branch.
            context.LoopTryDepth = context.TryDepth;
            var result = EmitStatement(context, body);
            context.BreakLabel = outerBreak;
            context.ContinueLabel = outerContinue;
            context.LoopTryDepth = outerDepth;
            return result;
        }

        /// <summary>
        /// for Right := Condition to (downto, IsSimple) Left [step Result] do Statement: the end
        /// value is read once into a temporary; the counter is tested before each round and
        /// stepped (by 1 when no step is given) after it.
        /// </summary>
        private static Boolean EmitFor(EmitContext context, ConditionalNode loop)
        {
            if (loop.Body != null && loop.Body.Value == null) // a variable the loop declares is stored in a temporary, as for each's
                loop.Body.Value = Temp(context, loop.Body.Type);
            // The start value is stored into the counter, and the end value is read into the
            // temporary last. Both are evaluated once before the first test.
            if (!CodeGenerator.EmitImplicitConversion(context, loop.Condition, loop.Right))
                return false;
            var counterType = context.Resolver.GetArgumentType(context.Scope, loop.Right);
            var last = Temp(context, counterType);
            if (!CodeGenerator.EmitImplicitConversion(context, loop.Left, last))
                return false;
            var top = context.Builder.GetCodeGen();
            var next = context.Builder.GetCodeGen();
            var end = context.Builder.GetCodeGen();
            context.Builder.SetCodeGen(top);
            // Downto loops (IsSimple) run while the counter is at least last, and others while it
            // is at most last. With to 3 from 1 the body runs for 1, 2 and 3, and with 3 downto 5
            // not at all.
            var test = CodeGenerator.NodeFactory.CreateBinary(context, loop.Right, last, loop.IsSimple ? OperatorKind.GreaterOrEqual : OperatorKind.LessOrEqual, false);
            if (test == null || !EmitCondition(context, test, end) || !EmitLoopBody(context, loop.Statement, end, next))
                return false;
            context.Builder.SetCodeGen(next);
            // the loop ends at its last value before stepping past it, which the counter's type may not hold (a Byte's 255 + 1)
            var atLast = CodeGenerator.NodeFactory.CreateBinary(context, loop.Right, last, OperatorKind.NotEqual, false);
            // Stepping happens only when the counter is not yet at last. For a Byte counter from
            // 250 to 255, after the round with 255 the loop ends before 255 + 1 is computed.
            if (atLast == null || !EmitCondition(context, atLast, end))
                return false;
            // The step defaults to Int32 1, and downto subtracts it. A for 10 downto 1 step 3 runs
            // for 10, 7 and 4, with no round at 1.
            var step = loop.Result ?? new CodeModel.ConstantInitializer(context.Resolver.FindType("SYSTEM.INT32"), 1);
            var stepped = CodeGenerator.NodeFactory.CreateBinary(context, loop.Right, step, loop.IsSimple ? OperatorKind.Subtract : OperatorKind.Add, false);
            if (stepped == null || !CodeGenerator.EmitImplicitConversion(context, stepped, loop.Right))
                return false;
            context.Builder.EmitBranch(ScopeKind.Always, top);
            context.Builder.SetCodeGen(end);
            ReleaseTemp(context, last);
            return true;
        }

        /// <summary>
        /// case Selector of labels: Body ... else ElseStatement end: the selector is read once into
        /// a temporary and tested against each branch's labels (a value, or a range Low..High) in turn.
        /// </summary>
        private static Boolean EmitCase(EmitContext context, ExprNodeF node)
        {
            // The selector is evaluated once into a scope local, and every label test reads that
            // local.
            var selector = new ConstantHandle(context.Scope.AllocateTemp(context.Resolver.GetArgumentType(context.Scope, node.Selector)));
            if (!CodeGenerator.EmitImplicitConversion(context, node.Selector, selector))
                return false;
            var end = context.Builder.GetCodeGen();
            context.HasBranches = true;
            for (var i = 0; i < node.Count; i++)
            {
                var branch = node[i];
                var body = context.Builder.GetCodeGen();
                var next = context.Builder.GetCodeGen();
                for (var j = 0; j < branch.Count; j++)
                {
                    var clause = branch[j];
                    // A single label is compared by Equal, or by Is in ByType case mode. A range
                    // becomes Low <= selector and selector <= High, joined with And. Selector 'm'
                    // against 'a'..'z' passes both tests.
                    var test = clause.High == null
                        ? CodeGenerator.NodeFactory.CreateBinary(context, selector, clause.Low, node.CaseMode == Core.Visibility2.ByType ? OperatorKind.Is : OperatorKind.Equal, node.CaseMode == Core.Visibility2.ByType)
                        : CodeGenerator.NodeFactory.CreateBinary(context,
                            CodeGenerator.NodeFactory.CreateBinary(context, selector, clause.Low, OperatorKind.GreaterOrEqual, false),
                            CodeGenerator.NodeFactory.CreateBinary(context, selector, clause.High, OperatorKind.LessOrEqual, false),
                            OperatorKind.And, true);
                    if (test == null || !CodeGenerator.EmitNode(context, test, EmitMode.get_value))
                        return false;
                    // Any label that matches branches to this branch's body. If none matches,
                    // control jumps to next, the following branch's tests. Each body ends with a
                    // jump to end.
                    context.Builder.EmitBranch(ScopeKind.IfTrue, body);
                    context.AdjustStack(-1);
                }
                context.Builder.EmitBranch(ScopeKind.Always, next);
                context.Builder.SetCodeGen(body);
                if (!EmitStatement(context, branch.Body))
                    return false;
                context.Builder.EmitBranch(ScopeKind.Always, end);
                context.Builder.SetCodeGen(next);
            }
            // The else part runs only when every branch's labels failed. When it is null,
            // EmitStatement emits nothing.
            if (!EmitStatement(context, node.ElseStatement))
                return false;
            context.Builder.SetCodeGen(end);
            context.Scope.ReleaseTemp(selector.LocalIndex);
            return true;
        }

        /// <summary>
        /// try Statements except handlers [finally First] end, or try Statements finally Second
        /// [except handlers] end: the part written second encloses the first.
        /// </summary>
        private static Boolean EmitTry(EmitContext context, PairNode node)
        {
            // With a finally part (Second) and handlers, the handlers enclose the try/finally.
            // Without handlers, EmitProtected passes body and Second to EmitFinally.
            if (node.Second != null)
                return EmitProtected(context, node.Symbol == null ? null : (Func<bool>)(() => EmitFinally(context, node.Statements, node.Second)),
                    node.Symbol, node.Symbol == null ? node.Statements : null, node.Second);
            // A finally part written after the handlers (First) encloses the try/except. With
            // neither part only the handlers are emitted.
            if (node.First != null)
                return EmitFinally(context, () => EmitProtected(context, null, node.Symbol, node.Statements, null), node.First);
            return EmitProtected(context, null, node.Symbol, node.Statements, null);
        }

        private static Boolean EmitFinally(EmitContext context, CodeModel.ElementBase2 body, CodeModel.ElementBase2 final)
        {
            return EmitFinally(context, () => EmitStatement(context, body), () => EmitStatement(context, final));
        }

        private static Boolean EmitFinally(EmitContext context, Func<bool> body, CodeModel.ElementBase2 final)
        {
            return EmitFinally(context, body, () => EmitStatement(context, final));
        }

        /// <summary>body inside a try block whose finally part final emits.</summary>
        private static Boolean EmitFinally(EmitContext context, Func<bool> body, Func<bool> final)
        {
            // The body is emitted at TryDepth + 1, so exits, gotos and loop jumps from inside it
            // choose Leave.
            var end = context.Builder.GetCodeGen();
            context.Builder.BeginTry();
            context.TryDepth++;
            // in an iterator, a yield may resume in the try block, and while MoveNext returns at one (@State its number) the finally part is skipped
            var resumable = context.Resumes != null && context.ResumeDepth == context.TryDepth - 1;
            var result = resumable ? EmitResumable(context, body, end) : body();
            if (result)
                context.Builder.EmitBranch(ScopeKind.Leave, end);
            context.TryDepth--;
            var block = context.Builder.EndTry();
            // When the body failed, the try block is still closed with EndTry, but no finally part
            // is emitted.
            if (!result)
                return false;
            context.Builder.BeginFinally(block);
            context.TryDepth++;
            var skip = context.Builder.GetCodeGen();
            // In a resumable try, the finally part is skipped while @State is above 0. That state
            // means MoveNext is returning at a yield, which sets its number. At -1 (running or
            // ended) or 0, the finally part runs.
            result = (!resumable || EmitStateTest(context, 0, OperatorKind.Greater, skip)) && final();
            context.Builder.SetCodeGen(skip);
            context.TryDepth--;
            context.Builder.EndFinally(block);
            context.Builder.SetCodeGen(end);
            return result;
        }

        /// <summary>
        /// The protected part (inner, or the statement body) with the except part's handlers, each
        /// a catch of its exception type (any object when it names none) whose exception is stored
        /// in its variable or dropped. With only a finally part (Second) the statement is EmitFinally's.
        /// </summary>
        private static Boolean EmitProtected(EmitContext context, Func<bool> inner, Symbol2 handlers, CodeModel.ElementBase2 body, CodeModel.ElementBase2 final)
        {
            // With no handlers there is no except part. inner runs on its own when given, and
            // otherwise the statement becomes a try/finally through EmitFinally.
            if (handlers == null)
                return inner != null ? inner() : EmitFinally(context, body, final);
            var end = context.Builder.GetCodeGen();
            context.HasBranches = true;
            context.Builder.BeginTry();
            context.TryDepth++;
            var result = inner != null ? inner() : EmitStatement(context, body);
            if (result)
                context.Builder.EmitBranch(ScopeKind.Leave, end);
            context.TryDepth--;
            var block = context.Builder.EndTry();
            // Handlers are emitted in order as clauses of the same try block, and the loop stops
            // at the first failure.
            for (var i = 0; result && i < handlers.Count; i++)
            {
                var handler = handlers[i];
                // A handler that names no exception type catches System.Object, which takes any
                // thrown object.
                var type = context.Module.GetTypeRef(handler.ExceptionType ?? context.Resolver.FindType("SYSTEM.OBJECT"));
                object filter = null;
                if (handler.Value != null)
                {
                    // on E: T where condition: a filter takes the exception when it is a T (stored
                    // in the variable) and the condition holds; the handler then drops it
                    context.Builder.BeginFilter(block);
                    context.AdjustStack(1);
                    var typed = context.Builder.GetCodeGen();
                    var decided = context.Builder.GetCodeGen();
                    // The isinst result is tested. A non-matching exception is replaced by 0, so
                    // the filter declines. A matching one is stored into the variable and the
                    // filter's condition decides.
                    context.Builder.EmitIsInst(type);
                    context.Builder.Emit(StackOp.Dup);
                    context.AdjustStack(1);
                    context.Builder.EmitBranch(ScopeKind.IfTrue, typed);
                    context.Builder.Emit(StackOp.Pop);
                    context.Builder.EmitInt32(0);
                    context.Builder.EmitBranch(ScopeKind.Always, decided);
                    context.Builder.SetCodeGen(typed);
                    context.AdjustStack(-1);
                    if (!StoreException(context, handler) || !CodeGenerator.EmitNode(context, handler.Value, EmitMode.get_value))
                        return false;
                    context.Builder.SetCodeGen(decided);
                    filter = context.Builder.EndFilter(block);
                    context.AdjustStack(-1);
                    // The filter handler receives the exception again and drops it, because the
                    // filter has already stored it in the variable.
                    context.Builder.BeginFilterHandler(block);
                    context.AdjustStack(1);
                    context.Builder.Emit(StackOp.Pop);
                    context.AdjustStack(-1);
                }
                else
                {
                    context.Builder.BeginCatch(block, type);
                    context.AdjustStack(1);
                    if (!StoreException(context, handler))
                        return false;
                }
                // Statements inside a handler run at one more try depth, so their exits use Leave.
                // A successful handler leaves to end.
                context.TryDepth++;
                result = EmitStatement(context, handler.Statement);
                if (result)
                    context.Builder.EmitBranch(ScopeKind.Leave, end);
                context.TryDepth--;
                if (filter != null)
                    context.Builder.EndFilterHandler(block, filter);
                else
                    context.Builder.EndCatch(block, type);
            }
            context.Builder.SetCodeGen(end);
            return result;
        }

        /// <summary>The caught exception on the stack stored in the handler's variable, or dropped when it has none.</summary>
        private static Boolean StoreException(EmitContext context, ExceptItem handler)
        {
            // A handler without a variable just pops the exception the catch or filter pushed.
            if (handler.Variable == null)
            {
                context.Builder.Emit(StackOp.Pop);
                context.AdjustStack(-1);
                return true;
            }
            // The parser makes the variable its own value (ParseCatchClauses): its local comes here.
            if (handler.Variable.Target.Value == null || handler.Variable.Target.Value == handler.Variable)
                handler.Variable.Target.Value = new ConstantHandle(context.Scope.AllocateTemp(handler.ExceptionType ?? handler.Variable.Target.Type));
            // The exception already on the stack is the value, so the store needs no prepared
            // receiver.
            return CodeGenerator.EmitNode(context, handler.Variable, EmitMode.set_value);
        }

        /// <summary>
        /// with (using, locking) items do Statement: each item's value is read once into a temporary
        /// the item's uses then read (an item held by reference, ᐒ, keeps a typed reference to its
        /// value); using's Dispose and locking's Monitor calls are in the statement, in a finally
        /// part, as the parser lowered it (ExpressionVerifier.LowerSpecialCall).
        /// </summary>
        private static Boolean EmitWith(EmitContext context, StatementBlock node)
        {
            // values keeps each item's original expression, which is put back after the body.
            // temps holds each item's temporary, released at the end.
            var values = new ExpressionNode[node.Count];
            var temps = new ExpressionNode[node.Count];
            ExpressionNode kept = null;
            object skip = null;
            var result = true;
            for (var i = 0; result && i < node.Count; i++)
            {
                var item = node[i];
                values[i] = item.Value;
                if (item.Value == null)
                    continue;
                if (item.MethodKind == MethodKind.ᐒ)
                {
                    // Held by reference, the item's address is pushed, and the wrapper's
                    // set_indirect makes a typed reference of it and stores it into a
                    // System.TypedReference local. Uses of the item then reach it through
                    // EmitNode's ᐒ get path.
                    temps[i] = new ConstantHandle(context.Scope.AllocateTemp(context.Resolver.FindType("SYSTEM.TYPEDREFERENCE")));
                    result = CodeGenerator.EmitNode(context, item.Value, EmitMode.get_or_address);
                    item.Value = temps[i];
                    result = result && CodeGenerator.EmitNode(context, new ExpressionWrapper(item), EmitMode.set_indirect);
                }
                else
                {
                    // Otherwise the item's value is stored once into a temporary of the item's
                    // type, and uses of the item read that temporary.
                    temps[i] = Temp(context, item.Type);
                    var value = item.Value;
                    if (node.IsEnabled)
                    {
                        // with matching (one item): the value is kept and the body skipped unless it is of the item's type
                        kept = value = Temp(context, context.Resolver.GetArgumentType(context.Scope, item.Value));
                        skip = context.Builder.GetCodeGen();
                        result = CodeGenerator.EmitImplicitConversion(context, item.Value, value)
                            && EmitCondition(context, CodeGenerator.NodeFactory.CreateBinary(context, value, new CoreModel.LocalVariableExpression { Type = item.Type }, OperatorKind.Is, true), skip);
                    }
                    result = result && CodeGenerator.EmitImplicitConversion(context, value, temps[i]);
                    item.Value = temps[i];
                }
            }
            if (result)
                result = EmitStatement(context, node.Statement);
            // The skip label is placed after the body, so a value that failed the matching test
            // bypasses the statement.
            if (skip != null)
                context.Builder.SetCodeGen(skip);
            ReleaseTemp(context, kept);
            for (var i = 0; i < node.Count; i++)
            {
                node[i].Value = values[i];
                ReleaseTemp(context, temps[i]);
            }
            return result;
        }

        /// <summary>
        /// for each Right in Guard [index Alternative] do Statement: the source's enumerator
        /// (GetEnumerator, MoveNext, Current) is kept in a temporary, disposed in a finally part when
        /// it is disposable; each item is stored in the loop variable (matching, IsNegated: only the
        /// items of the variable's type, the others skipped); the index counts from 0.
        /// </summary>
        private static Boolean EmitForEach(EmitContext context, NegatedConditional loop)
        {
            // GetEnumerator is looked up on the source type, its bases and interfaces. Its result
            // type is instantiated for the source, and MoveNext and get_Current are found on that.
            // A missing method or loop variable is an internal error.
            var sourceType = context.Resolver.GetArgumentType(context.Scope, loop.Guard);
            var getEnumerator = FindInstanceMethod(sourceType, "GETENUMERATOR");
            var enumeratorType = getEnumerator == null || getEnumerator.Result == null ? null : context.Resolver.InstantiateType(sourceType, getEnumerator.Result.Type);
            var moveNext = FindInstanceMethod(enumeratorType, "MOVENEXT");
            var current = FindInstanceMethod(enumeratorType, "GET_CURRENT");
            var item = loop.Body;
            if (moveNext == null || current == null || item == null)
            {
                context.Resolver.ReportError(loop, OpCode.GenInternalError, "S" + (int)loop.Kind);
                return false;
            }
            var currentType = context.Resolver.InstantiateType(enumeratorType, current.Result.Type);
            var enumerator = Temp(context, enumeratorType);
            // A value-type enumerator is pushed by address, so MoveNext and Current act on the
            // temporary itself rather than on a copy.
            Func<bool> load = () => CodeGenerator.EmitNode(context, enumerator, enumeratorType.IsValueType ? EmitMode.get_or_address : EmitMode.get_value);
            var source = -1;
            // A value-type source is stored in a local whose address is the receiver of
            // GetEnumerator. Either way the enumerator's store is prepared first, so a hoisted
            // field's receiver lies below the call's result.
            if (sourceType.IsValueType)
            {
                source = context.Scope.AllocateTemp(sourceType);
                if (!CodeGenerator.EmitImplicitConversion(context, loop.Guard, new ConstantHandle(source)) || !CodeGenerator.PrepareNode(context, enumerator, EmitMode.set_value))
                    return false;
                context.Builder.EmitLoadLocal(source, true);
                context.AdjustStack(1);
            }
            else if (!CodeGenerator.PrepareNode(context, enumerator, EmitMode.set_value) || !CodeGenerator.EmitNode(context, loop.Guard, EmitMode.get_value))
                return false;
            // GetEnumerator replaces the receiver with the enumerator, which is then stored in its
            // temporary.
            EmitInstanceCall(context, sourceType, getEnumerator, false);
            if (!CodeGenerator.EmitNode(context, enumerator, EmitMode.set_value))
                return false;
            var itemValue = item.Value;
            // A loop variable or index with no storage of its own gets a temporary. The index is
            // set to 0 before the first round.
            if (item.Value == null)
                item.Value = Temp(context, item.Type);
            var index = loop.Alternative == null ? null : loop.Tail;
            var indexValue = index == null ? null : index.Value;
            if (index != null && index.Value == null)
                index.Value = Temp(context, index.Type);
            if (index != null && !CodeGenerator.EmitImplicitConversion(context, new CodeModel.ConstantInitializer(index.Type, 0), index.Value))
                return false;

            Func<bool> rounds = () =>
            {
                var top = context.Builder.GetCodeGen();
                var next = context.Builder.GetCodeGen();
                var end = context.Builder.GetCodeGen();
                context.HasBranches = true;
                context.Builder.SetCodeGen(top);
                if (!load())
                    return false;
                // MoveNext's result is tested, and false leaves the loop at end. The branch
                // consumes it, hence the -1.
                EmitInstanceCall(context, enumeratorType, moveNext, true);
                context.Builder.EmitBranch(ScopeKind.IfFalse, end);
                context.AdjustStack(-1);
                // the store into the variable (a field of the enumerator, in an iterator) takes its receiver first
                if (!loop.IsNegated && !CodeGenerator.PrepareNode(context, new ExpressionWrapper(item), EmitMode.set_value) || !load())
                    return false;
                EmitInstanceCall(context, enumeratorType, current, true);
                if (loop.IsNegated)
                {
                    // a matching loop skips the items that are not of the variable's type
                    var candidate = context.Scope.AllocateTemp(context.Resolver.FindType("SYSTEM.OBJECT"));
                    // Current's value is passed to EmitLoadType when its type is a value type. It
                    // is then given to EmitLdcI4 with the candidate local's index, read back, and
                    // tested with isinst against the variable's type.
                    if (currentType.IsValueType)
                        context.Builder.EmitLoadType(context.Module.GetTypeRef(currentType));
                    context.Builder.EmitLdcI4(candidate);
                    context.Builder.EmitLoadLocal(candidate, false);
                    context.Builder.EmitIsInst(context.Module.GetTypeRef(item.Type));
                    context.Builder.EmitBranch(ScopeKind.IfFalse, next);
                    if (!CodeGenerator.PrepareNode(context, new ExpressionWrapper(item), EmitMode.set_value))
                        return false;
                    // A matching item is read from candidate again, then unboxed for a value-type
                    // variable or cast for a reference-type one, before the store.
                    context.Builder.EmitLoadLocal(candidate, false);
                    if (item.Type.IsValueType)
                        context.Builder.EmitUnbox(context.Module.GetTypeRef(item.Type), true);
                    else
                        context.Builder.EmitCastClass(context.Module.GetTypeRef(item.Type));
                    context.Scope.ReleaseTemp(candidate);
                }
                else if (!CodeGenerator.EmitTypeConversion(context, currentType, item.Type, false))
                    return false;
                if (!CodeGenerator.EmitNode(context, new ExpressionWrapper(item), EmitMode.set_value)
                    || !EmitLoopBody(context, loop.Statement, end, next))
                    return false;
                context.Builder.SetCodeGen(next);
                // next increments the index. Continue and the items skipped by a matching loop
                // also arrive there, so skipped items still count. With items A, skip, B, B is
                // seen with index 2.
                if (index != null && !CodeGenerator.EmitImplicitConversion(context, CodeGenerator.NodeFactory.CreateBinary(context, index.Value, new CodeModel.ConstantInitializer(context.Resolver.FindType("SYSTEM.INT32"), 1), OperatorKind.Add, false), index.Value))
                    return false;
                context.Builder.EmitBranch(ScopeKind.Always, top);
                context.Builder.SetCodeGen(end);
                return true;
            };
            var disposable = context.Resolver.FindType("SYSTEM.IDISPOSABLE");
            var dispose = FindInstanceMethod(disposable, "DISPOSE");
            bool result;
            // When the enumerator is compatible with System.IDisposable and Dispose is found, the
            // rounds run inside a try/finally whose finally part disposes the enumerator.
            if (dispose != null && disposable.IsCompatibleWith(enumeratorType, null))
                result = EmitFinally(context, rounds, () =>
                {
                    if (!load())
                        return false;
                    // A value-type enumerator is disposed with a constrained call on its address,
                    // with no null test.
                    if (enumeratorType.IsValueType)
                        context.Builder.EmitConstrainedCall(context.Module.GetTypeRef(enumeratorType), context.Module.GetMethodRef(dispose));
                    else
                    {
                        // A reference enumerator is tested first and Dispose is skipped when it is
                        // null. It is then loaded again and Dispose is called virtually. The -1
                        // and the final -1 account for the two loads.
                        var skip = context.Builder.GetCodeGen();
                        context.Builder.EmitBranch(ScopeKind.IfFalse, skip);
                        context.AdjustStack(-1);
                        if (!load())
                            return false;
                        context.Builder.EmitCall(RefKind.CallVirtual, context.Module.GetMethodRef(dispose));
                        context.Builder.SetCodeGen(skip);
                    }
                    context.AdjustStack(-1);
                    return true;
                });
            else
                result = rounds();
            // The loop variable and index get their original values back. The enumerator temporary
            // and the source local are then released.
            item.Value = itemValue;
            if (index != null)
                index.Value = indexValue;
            ReleaseTemp(context, enumerator);
            context.Scope.ReleaseTemp(source);
            return result;
        }

        /// <summary>The instance method called name without parameters of type, its bases or its interfaces.</summary>
        private static MethodSymbol FindInstanceMethod(TypeReference type, string name)
        {
            // The search goes depth-first. A null type gives null.
            if (type == null)
                return null;
            var methods = new MethodList();
            type.GetMethods(TypeFindMethodsMask.None, name, methods);
            // The first non-static method with no parameters among those GetMethods returns for
            // name is taken.
            for (var i = 0; i < methods.Count; i++)
                if (!methods.GetItem(i).IsStatic && methods.GetItem(i).ParameterCount == 0)
                    return methods.GetItem(i);
            // Without a match the parent type is searched, unless ParentType is the type itself,
            // then each interface in order. The first method found anywhere wins.
            var inherited = type.ParentType == type ? null : FindInstanceMethod(type.ParentType, name);
            if (inherited != null)
                return inherited;
            var interfaces = type.Interfaces;
            for (var i = 0; interfaces != null && i < interfaces.Length; i++)
            {
                var found = FindInstanceMethod(interfaces[i], name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A call of method without arguments on the receiver on the stack (its address for a value
        /// type), the result pushed in its place.
        /// </summary>
        private static void EmitInstanceCall(EmitContext context, TypeReference owner, MethodSymbol method, bool virtualCall)
        {
            // the method as a member of the instance of its (generic) declaring type the owner is or implements
            var instance = context.Resolver.GetDeclaringInstance(owner, method) as GenericInstance;
            // The generic instance is kept only when its generic type is the method's declaring
            // type. Otherwise the method is referenced on its plain declaring type.
            if (instance != null && !OverloadResolver.IsSameType(instance.GenInstType, method.DeclaringType, false))
                instance = null;
            var reference = context.Module.GetMethodRef(instance, method);
            // A value-type receiver is an address, so the method is called directly. Otherwise a
            // virtual or interface method is called virtually and any other directly.
            if (owner.IsValueType)
                context.Builder.EmitCall(RefKind.Call, reference);
            else
                context.Builder.EmitCall(method.IsVirtual || method.DeclaringType.IsInterface ? RefKind.CallVirtual : RefKind.Call, reference);
            // A void method leaves nothing in the receiver's place, so the depth drops by one. A
            // result replaces the receiver and leaves the depth unchanged.
            if (method.Result == null || method.Result.Type == null)
                context.AdjustStack(-1);
        }
    }
}
