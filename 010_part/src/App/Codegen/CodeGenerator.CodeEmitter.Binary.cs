/*
 * Emits stack code for binary expressions. EmitBinaryOperation first folds boolean-and and
 * boolean-or when an operand evaluates to a constant. It then resolves both operand types and
 * widens numeric constants and operands to the higher kind code. Next it emits the left operand,
 * the right operand and one stack instruction chosen by the operator and by the integer or
 * unsigned kind of the types involved. Nullable operands take one of three routes: equality and
 * inequality go to EmitLiftedOperator, some boolean-and/or go to EmitLiftedLogical, and the rest
 * get an inline null check with a shared exit label and a result local. The small helpers at the
 * end look up members such as GET_HASVALUE, GETVALUEORDEFAULT or constructors by name, filter them
 * by parameter count, and emit a call to the first match.
 */
using System;
using System.Text;
using BranoMex.Prirara.Compiler.Properties;

namespace App.Codegen
{
    using CoreModel;
    using OpCode = Metadata.OpCode;
    using ConstantExpression = CodeModel.ConstantInitializer;
    using LookupFlags = CoreModel.TypeFindMethodsMask;
    internal partial class CodeGenerator
    {
        /// <summary>
        /// Returns false when an operand fails to emit or a diagnostic ends emission, and true
        /// otherwise. It may replace node.Left or node.Right with retyped constants, so the tree is
        /// changed as a side effect. For OperatorKind.Assign only the left operand is emitted. The
        /// stack count is kept through AdjustStack, and a normal binary operator ends with a net
        /// change of -1.
        /// </summary>
        internal static bool EmitBinaryOperation(EmitContext self, BinaryNode node)
        {
            // Results of EvaluateConstant for each side, used only to fold boolean-and and
            // boolean-or before any type work.
            AccessKind lvalue, rvalue;
            if (node.Operator == OperatorKind.BooleanAnd)
            {
                lvalue = EvaluateConstant(node.Left);
                rvalue = EvaluateConstant(node.Right);

                // For boolean-and, an always-false left fixes the result, and an always-true right
                // leaves the left as the result, so only the left operand is emitted. For example,
                // "x and true" emits x alone with no warning. The left case is tested first, so
                // when both sides are always false the left one wins.
                if (lvalue == AccessKind.AlwaysFalse || rvalue == AccessKind.AlwaysTrue)
                {
                    if (lvalue == AccessKind.AlwaysFalse)
                        self.Resolver.AddWarning(node.Left, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, Boolean.FalseString);
                    return EmitNode(self, node.Left, EmitMode.Value);
                }
                // Mirror case: an always-false right fixes the result, and an always-true left
                // leaves the right as the result, so only the right operand is emitted. The
                // warning is raised only for the constant false side.
                if (rvalue == AccessKind.AlwaysFalse || lvalue == AccessKind.AlwaysTrue)
                {
                    if (rvalue == AccessKind.AlwaysFalse)
                        self.Resolver.AddWarning(node.Right, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, Boolean.FalseString);
                    return EmitNode(self, node.Right, EmitMode.Value);
                }
            }
            else if (node.Operator == OperatorKind.BooleanOr)
            {
                lvalue = EvaluateConstant(node.Left);
                rvalue = EvaluateConstant(node.Right);

                // Boolean-or mirrors the boolean-and folding. An always-true side fixes the
                // result, and an always-false side drops out in favour of the other operand.
                if (lvalue == AccessKind.AlwaysTrue || rvalue == AccessKind.AlwaysFalse)
                {
                    if (lvalue == AccessKind.AlwaysTrue)
                        self.Resolver.AddWarning(node.Left, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, Boolean.TrueString);
                    return EmitNode(self, node.Left, EmitMode.Value);
                }
                if (rvalue == AccessKind.AlwaysTrue || lvalue == AccessKind.AlwaysFalse)
                {
                    if (rvalue == AccessKind.AlwaysTrue)
                        self.Resolver.AddWarning(node.Right, NodeKind.BooleanCalculationWillAlwaysEvaluateTo, Boolean.TrueString);
                    return EmitNode(self, node.Right, EmitMode.Value);
                }
            }

            // Either type may be null. Every later step checks for null before use and skips the
            // typed handling when a type is missing.
            TypeReference lefttemp = self.Resolver.GetArgumentType(self.Scope, node.Left);
            TypeReference righttemp = self.Resolver.GetArgumentType(self.Scope, node.Right);

            // A type operand (the right side of Is, IsNot or As) has no argument type, so its type
            // is taken from the node's ExpressionType.
            if (righttemp == null && node.Right.ValueKind == ValueKind.Type)
                righttemp = ((LocalVariableExpression)node.Right).ExpressionType;

            // Each side's type is applied as the expected type of the other side. The right is
            // applied to the left first, then the possibly updated left type is applied to the
            // right. A side's type is read again only when ApplyExpectedType reports a change.
            if ((righttemp != null) && (ApplyExpectedType(self, righttemp, node.Left)))
            {
                lefttemp = self.Resolver.GetArgumentType(self.Scope, node.Left);
            }
            if ((lefttemp != null) && (ApplyExpectedType(self, lefttemp, node.Right)))
            {
                righttemp = self.Resolver.GetArgumentType(self.Scope, node.Right);
            }

            // Shifts and unmanaged-pointer left operands are excluded. Otherwise a constant
            // operand is rebuilt at the other side's type so that no runtime conversion is needed.
            // For example, a constant left of code 6 against a right of code 9 becomes a constant
            // of the right's type, and lefttemp becomes righttemp.
            if ((lefttemp != null) && (righttemp != null) && TypeCodes.IsNumericCode(lefttemp.TypeCode) && TypeCodes.IsNumericCode(righttemp.TypeCode) && !lefttemp.IsUnmanagedPtr && (node.Operator != OperatorKind.LeftShift) && (node.Operator != OperatorKind.RightShift))
            {
                if (node.Left.ValueKind == ValueKind.Constant && righttemp.TypeCode > lefttemp.TypeCode)
                {
                    // The new constant copies the old one's position and value, so only its type
                    // differs.
                    var constant = new ConstantExpression(righttemp);
                    constant.Position.CopyFrom(node.Left);
                    constant.Value.Assign(((ConstantExpression)node.Left).Value);
                    node.Left = constant;
                    lefttemp = righttemp;
                }
                else if (node.Right.ValueKind == ValueKind.Constant && righttemp.TypeCode < lefttemp.TypeCode)
                {
                    var constant = new ConstantExpression(lefttemp);
                    constant.Position.CopyFrom(node.Right);
                    constant.Value.Assign(((ConstantExpression)node.Right).Value);
                    node.Right = constant;
                    righttemp = lefttemp;
                }
            }

            // A type operand does not count as a value. Clearing righttemp keeps it out of the
            // numeric, string and compatibility checks below, while Is, IsNot and As read the type
            // again from the node.
            if (node.Right.ValueKind == ValueKind.Type)
                righttemp = null;

            // A non-null errlabel marks the inline nullable path. errlocal is the result local
            // that both the null exits and the normal exit load at errlabel.
            object errlabel = null;
            int errlocal = -1;
            if (lefttemp != null && righttemp != null)
            {
                if (lefttemp.IsNullable || righttemp.IsNullable)
                {
                    if ((node.Operator == OperatorKind.Equal) || (node.Operator == OperatorKind.NotEqual))
                    {
                        // Equality and inequality on nullable operands are built as a conditional
                        // tree instead of inline code.
                        return EmitLiftedOperator(self, node.Left, node.Right, lefttemp, righttemp, node.Operator == OperatorKind.Equal);
                    }
                    if ((node.Operator == OperatorKind.BooleanOr) || (node.Operator == OperatorKind.BooleanAnd))
                    {
                        // The lifted logical form applies only when the result type is nullable
                        // and its generic parameter has kind code 1. Other nullable boolean-and/or
                        // fall through to the inline null check.
                        if ((node.ExpressionType != null) && (node.ExpressionType.IsNullable) && (node.ExpressionType.GetGenInstParam(0).TypeCode == 1))
                        {
                            return EmitLiftedLogical(self, node.Left, node.Right, node.Operator, node.ExpressionType, lefttemp.IsNullable, righttemp.IsNullable);
                        }
                    }

                    // The result local is loaded with the flag true before either operand is
                    // emitted. That entry is then consumed by EmitInitObject on a null exit or by
                    // the one-argument constructor at the end, which is why the stack is raised by
                    // one here.
                    errlabel = self.Builder.GetCodeGen();
                    errlocal = self.Scope.AddLocal(node.ExpressionType);
                    self.Builder.EmitLoadLocal(errlocal, true);
                    self.AdjustStack(1);
                }
            }

            if (!EmitNode(self, node.Left, EmitMode.Value)) return false;

            // Assign emits only the left operand. The inline nullable setup above does not run on
            // this path, because errlabel is never set for it.
            if (node.Operator == OperatorKind.Assign)
                return true;

            // A nullable left operand is stored in a temporary and its HasValue getter is called.
            // If there is no value, the result local is initialised to its default and control
            // jumps to errlabel, skipping the operator. If there is a value, GetValueOrDefault
            // puts the underlying value on the stack, and lefttemp becomes the generic parameter
            // so that later checks see the unwrapped type.
            if (errlabel != null && lefttemp.IsNullable)
            {
                int leftlocal = self.Scope.AddLocal(lefttemp);
                self.Builder.EmitLdcI4(leftlocal);
                self.Builder.EmitLoadLocal(leftlocal, true);
                EmitLoadHasValue(self, lefttemp);
                object leftlabel = self.Builder.GetCodeGen();
                // HasBranches is set whenever this code emits a branch.
                self.HasBranches = true;
                self.Builder.EmitBranch(ScopeKind.IfTrue, leftlabel);
                self.Builder.EmitInitObject(self.Module.GetTypeRef(node.ExpressionType));
                self.Builder.EmitBranch(ScopeKind.Always, errlabel);
                self.Builder.SetCodeGen(leftlabel);
                self.Builder.EmitLoadLocal(leftlocal, true);
                EmitLoadValueOrDefault(self, lefttemp);
                lefttemp = lefttemp.GetGenInstParam(0);
                self.Scope.ReleaseLocal(leftlocal);
            }

            // The right type is unwrapped only for the left-side conversion checks below. It is
            // restored at the reassignment further down, because the right-side null check needs
            // the nullable type.
            TypeReference temprighttemp = righttemp;
            if (righttemp != null && righttemp.IsNullable)
                righttemp = righttemp.GetGenInstParam(0);

            // For equality on a generic parameter with a reference constraint, or for a value-type
            // left compared with Nil, EmitLoadType is applied to the left value before the right
            // operand is pushed.
            if (((node.Operator == OperatorKind.Equal) || (node.Operator == OperatorKind.NotEqual)) && lefttemp != null && lefttemp.Kind == TypeKind.GenericParameter && lefttemp.HasIsReferenceConstraint)
            {
                self.Builder.EmitLoadType(self.Module.GetTypeRef(lefttemp));
            }
            else if ((lefttemp != null) && lefttemp.IsValueType && (node.Right.ValueKind == ValueKind.Nil))
            {
                self.Builder.EmitLoadType(self.Module.GetTypeRef(lefttemp));
            }

            // The Char made a String is compared as one.
            if ((lefttemp != null) && (righttemp != null) && (lefttemp.TypeCode == 2) && (righttemp.TypeCode == 13))
            {
                self.Builder.Emit(StackOp.ConvertToString);
                lefttemp = righttemp;
            }

            // After constants were retyped above, a left operand with a lower numeric code than
            // the right is converted at runtime. It is converted now, while it is still on top of
            // the stack and before the right operand is pushed.
            if ((lefttemp != null) && (righttemp != null) && TypeCodes.IsNumericCode(lefttemp.TypeCode) && TypeCodes.IsNumericCode(righttemp.TypeCode) && (righttemp.TypeCode > lefttemp.TypeCode) && !lefttemp.IsUnmanagedPtr && (node.Operator != OperatorKind.LeftShift) && (node.Operator != OperatorKind.RightShift))
            {
                EmitNumericConversion(self, lefttemp, righttemp);
                lefttemp = righttemp;
            }

            // Restores the possibly nullable right type so the right-side null check can detect
            // it.
            righttemp = temprighttemp;

            // Is, IsNot and As take a type as their right operand, so nothing is pushed for it.
            if ((node.Operator != OperatorKind.Is) && (node.Operator != OperatorKind.IsNot) && (node.Operator != OperatorKind.As))
            {
                if (!EmitNode(self, node.Right, EmitMode.Value)) return false;

                // Same check as on the left. The extra Pop removes the left value that is already
                // on the stack before the jump, so errlabel is reached with the same stack on
                // every path.
                if (errlabel != null && righttemp != null && righttemp.IsNullable)
                {
                    int rightlocal = self.Scope.AddLocal(righttemp);
                    self.Builder.EmitLdcI4(rightlocal);
                    self.Builder.EmitLoadLocal(rightlocal, true);
                    EmitLoadHasValue(self, righttemp);
                    object rightlabel = self.Builder.GetCodeGen();
                    self.HasBranches = true;
                    self.Builder.EmitBranch(ScopeKind.IfTrue, rightlabel);
                    self.Builder.Emit(StackOp.Pop);
                    self.Builder.EmitInitObject(self.Module.GetTypeRef(node.ExpressionType));
                    self.Builder.EmitBranch(ScopeKind.Always, errlabel);
                    self.Builder.SetCodeGen(rightlabel);
                    self.Builder.EmitLoadLocal(rightlocal, true);
                    EmitLoadValueOrDefault(self, righttemp);
                    righttemp = righttemp.GetGenInstParam(0);
                    self.Scope.ReleaseLocal(rightlocal);
                }

                if (((node.Operator == OperatorKind.Equal) || (node.Operator == OperatorKind.NotEqual)) && righttemp != null && righttemp.HasIsReferenceConstraint)
                {
                    // For equality whose right type has a reference constraint, EmitLoadType is
                    // applied to the right value, mirroring the left-side handling.
                    self.Builder.EmitLoadType(self.Module.GetTypeRef(righttemp));
                }
                else if ((lefttemp != null) && (righttemp != null) && (righttemp.TypeCode == 2) && (lefttemp.TypeCode == 13))
                {
                    // A right of kind code 2 against a left of kind code 13 is converted with
                    // ConvertToString, and righttemp takes the left type. This mirrors the
                    // left-side conversion.
                    self.Builder.Emit(StackOp.ConvertToString);
                    righttemp = lefttemp;
                }
                else if ((lefttemp != null) && lefttemp.IsUnmanagedPtr)
                {
                    // With an unmanaged-pointer left, the right value is converted to native int,
                    // so an ordinal right passes the compatibility check below.
                    self.Builder.EmitConvert(ConversionKind.NativeInt);
                }
            }

            // When only one side has kind code 13, a warning is raised. Which warning kind is used
            // depends on whether the right or the left side has that code.
            if ((lefttemp != null) && (righttemp != null) && (righttemp.TypeCode != lefttemp.TypeCode))
            {
                if ((righttemp.TypeCode == 13) || (lefttemp.TypeCode == 13))
                {
                    if (righttemp.TypeCode == 13)
                        self.Resolver.AddWarning(node, NodeKind.RefCompareStringLeftSide, "string");
                    else
                        self.Resolver.AddWarning(node, NodeKind.RefCompareStringRightSide, "string");
                }
            }

            // When both operands have kind code 13 and the operator is a comparison (relational, =
            // or <>), the comparison becomes a call to a one-argument COMPARETO whose int result is
            // tested against a constant. For example, >= becomes "result > -1" and <= becomes "result <
            // 1"; equality and inequality test against 0.
            if ((lefttemp != null) && (righttemp != null) && (righttemp.TypeCode == 13) && (lefttemp.TypeCode == 13) && (TypeCodes.IsRelationalOperator(node.Operator) || (node.Operator == OperatorKind.Equal) || (node.Operator == OperatorKind.NotEqual)))
            {
                var methods = new MethodList();
                ((lefttemp.TypeCode == 13) ? lefttemp : righttemp).GetMethods(TypeCodes.BuildRelationFlags(false, false), "COMPARETO", methods);

                // The loop runs backwards so that RemoveAt does not shift candidates that are
                // still to be checked. A method survives only if it has exactly one parameter of
                // kind code 13.
                for (int i = methods.Count - 1; i >= 0; i--)
                {
                    var method = methods.GetItem(i);
                    if (method.ParameterCount != 1)
                    {
                        methods.RemoveAt(i);
                    }
                    else if (method.GetParameter(0).Type.TypeCode != 13)
                    {
                        methods.RemoveAt(i);
                    }
                }

                // With no suitable method the comparison cannot be emitted, so an internal-error
                // diagnostic is added and emission stops.
                if (methods.Count == 0)
                {
                    self.Resolver.AddDiagnostic(node, OpCode.InternalError, "Y03");
                    return false;
                }

                // The first remaining candidate is used. The call consumes both operands and
                // leaves its int result on the stack for the constant test below.
                self.Builder.EmitCall(RefKind.Call, self.Module.GetMethodRef(methods.GetItem(0)));

                switch (node.Operator)
                {
                    case OperatorKind.GreaterOrEqual:
                        self.Builder.EmitInteger(-1);
                        self.Builder.Emit(StackOp.Cgt);
                        break;
                    case OperatorKind.LessOrEqual:
                        self.Builder.EmitInteger(1);
                        self.Builder.Emit(StackOp.Clt);
                        break;
                    case OperatorKind.Greater:
                        self.Builder.EmitInteger(0);
                        self.Builder.Emit(StackOp.Cgt);
                        break;
                    case OperatorKind.Less:
                        self.Builder.EmitInteger(0);
                        self.Builder.Emit(StackOp.Clt);
                        break;
                    case OperatorKind.Equal:
                        self.Builder.EmitInteger(0);
                        self.Builder.Emit(StackOp.Ceq);
                        break;
                    case OperatorKind.NotEqual:
                        self.Builder.EmitInteger(0);
                        self.Builder.Emit(StackOp.Cne);
                        break;
                }
                // The two operands become one boolean, a net change of -1. The method returns
                // here, so the general operator switch and the nullable join are never reached on
                // this path.
                self.AdjustStack(-1);
                return true;
            }

            // The shift count is converted to the type of FInt32TypeDef unless it already has
            // kind code 7. Otherwise the narrower right operand is widened to the left operand's
            // kind.
            if ((node.Operator == OperatorKind.RightShift) || (node.Operator == OperatorKind.LeftShift))
            {
                if (righttemp != null && righttemp.TypeCode != 7)
                    EmitNumericConversion(self, null, self.Resolver.FInt32TypeDef);
            }
            else if ((lefttemp != null) && (righttemp != null) && TypeCodes.IsNumericCode(lefttemp.TypeCode) && (righttemp.TypeCode < lefttemp.TypeCode))
            {
                // The right operand is converted from the top of the stack, so only the narrower
                // right side is widened here. The left side was handled before the right was
                // pushed.
                EmitNumericConversion(self, righttemp, lefttemp);
            }

            // Mixing a value type with a reference type is reported as incompatible operands,
            // unless the left is an unmanaged pointer and the right has an ordinal code. Emission
            // continues after the diagnostic, and the module is marked as having errors.
            if (lefttemp != null && righttemp != null && (lefttemp.IsValueType != righttemp.IsValueType))
            {
                if (!lefttemp.IsUnmanagedPtr || !TypeCodes.IsOrdinalCode(righttemp.TypeCode))
                {
                    self.Resolver.AddDiagnostic(node, OpCode.IncompatibleOperands, TypeCodes.GetDisplayTypeName(lefttemp) + "|" + OperatorNames.OperatorSymbol(node.Operator) + "|" + TypeCodes.GetDisplayTypeName(righttemp));
                    self.Module.HasErrors = true;
                }
            }

            // lstr selects the integer variant of an instruction and rstr the unsigned variant,
            // both taken from the result type. In arithmetic the unsigned variant wins over the
            // integer one. Modulus has no unsigned variant.
            bool lstr = false, rstr = false;
            if (node.ExpressionType != null)
            {
                if (TypeCodes.IsIntegerKindCode(node.ExpressionType.TypeCode))
                    lstr = true;

                if (TypeCodes.IsUnsignedCode(node.ExpressionType.TypeCode))
                    rstr = true;
            }

            // A relational result is not of the operands' type, so lstr is computed again from the
            // operands: it is true only when both are of integer kind. rstr does not affect the
            // comparison cases.
            if (TypeCodes.IsRelationalOperator(node.Operator) && (lefttemp != null) && (righttemp != null))
                lstr = TypeCodes.IsIntegerKindCode(lefttemp.TypeCode) && TypeCodes.IsIntegerKindCode(righttemp.TypeCode);

            switch (node.Operator)
            {
                case OperatorKind.Equal:
                    self.Builder.Emit(StackOp.Ceq);
                    break;
                case OperatorKind.NotEqual:
                    self.Builder.Emit(StackOp.Cne);
                    break;
                case OperatorKind.Greater:
                    self.Builder.Emit(lstr ? StackOp.CgtInteger : StackOp.Cgt);
                    break;
                case OperatorKind.Less:
                    self.Builder.Emit(lstr ? StackOp.CltInteger : StackOp.Clt);
                    break;
                case OperatorKind.GreaterOrEqual:
                    self.Builder.Emit(lstr ? StackOp.CgeInteger : StackOp.Cge);
                    break;
                case OperatorKind.LessOrEqual:
                    self.Builder.Emit(lstr ? StackOp.CleInteger : StackOp.Cle);
                    break;
                case OperatorKind.Addition:
                    self.Builder.Emit(rstr ? StackOp.AddUnsigned : lstr ? StackOp.AddInteger : StackOp.Add);
                    break;
                case OperatorKind.Subtraction:
                    self.Builder.Emit(rstr ? StackOp.SubUnsigned : lstr ? StackOp.SubInteger : StackOp.Sub);
                    break;
                case OperatorKind.Multiplication:
                    self.Builder.Emit(rstr ? StackOp.MulUnsigned : lstr ? StackOp.MulInteger : StackOp.Mul);
                    break;
                case OperatorKind.Division:
                case OperatorKind.IntegerDivision:
                    self.Builder.Emit(rstr ? StackOp.DivUnsigned : lstr ? StackOp.DivInteger : StackOp.Div);
                    break;
                case OperatorKind.Modulus:
                    self.Builder.Emit(lstr ? StackOp.RemInteger : StackOp.Rem);
                    break;
                case OperatorKind.BooleanAnd:
                    self.Builder.Emit(StackOp.And);
                    break;
                case OperatorKind.BooleanOr:
                    self.Builder.Emit(StackOp.Or);
                    break;
                case OperatorKind.BooleanXor:
                    self.Builder.Emit(StackOp.Xor);
                    break;
                case OperatorKind.LeftShift:
                    self.Builder.Emit(StackOp.Shl);
                    break;
                case OperatorKind.RightShift:
                    // Right shift chooses its variant from the result type alone. This requires
                    // node.ExpressionType to be set here, because it is read without a null check.
                    self.Builder.Emit(TypeCodes.IsIntegerKindCode(node.ExpressionType.TypeCode) ? StackOp.ShrInteger : StackOp.Shr);
                    break;
                case OperatorKind.Is:
                    // Is requires a type operand. A value-type left has EmitLoadType applied
                    // before EmitIsInstance, and NotNull turns the instance-test result into a
                    // boolean.
                    if (node.Right.ValueKind != ValueKind.Type)
                    {
                        self.Resolver.AddDiagnostic(node.Right, OpCode.TypeMismatchAssign, self.Resolver.GetDisplayTypeName(self.Scope, node.Right) + "|" + Resources.COTypeIdentifier);
                        return false;
                    }
                    self.AdjustStack(1);
                    self.AdjustStack(-1);
                    if (lefttemp != null && lefttemp.IsValueType)
                        self.Builder.EmitLoadType(self.Module.GetTypeRef(lefttemp));
                    self.Builder.EmitIsInstance(self.Module.GetTypeRef(((LocalVariableExpression)node.Right).ExpressionType));
                    self.Builder.Emit(StackOp.NotNull);
                    break;
                case OperatorKind.IsNot:
                    // IsNot emits the same instance test as Is and then uses IsNull, which gives
                    // the opposite boolean.
                    if (node.Right.ValueKind != ValueKind.Type)
                    {
                        self.Resolver.AddDiagnostic(node.Right, OpCode.TypeMismatchAssign, self.Resolver.GetDisplayTypeName(self.Scope, node.Right) + "|" + Resources.COTypeIdentifier);
                        return false;
                    }
                    self.AdjustStack(1);
                    self.AdjustStack(-1);
                    if (lefttemp != null && lefttemp.IsValueType)
                        self.Builder.EmitLoadType(self.Module.GetTypeRef(lefttemp));
                    self.Builder.EmitIsInstance(self.Module.GetTypeRef(((LocalVariableExpression)node.Right).ExpressionType));
                    self.Builder.Emit(StackOp.IsNull);
                    break;
                case OperatorKind.As:
                    if (node.Right.ValueKind != ValueKind.Type)
                    {
                        self.Resolver.AddDiagnostic(node.Right, OpCode.TypeMismatchAssign, self.Resolver.GetDisplayTypeName(self.Scope, node.Right) + "|" + Resources.COTypeIdentifier);
                        return false;
                    }
                    // righttemp was cleared for type operands, so the target type is read again
                    // from the node.
                    righttemp = ((LocalVariableExpression)node.Right).ExpressionType;
                    // When the left type is already assignable to the target, no code is emitted
                    // and the left value passes through unchanged.
                    if (!OverloadResolver.IsAssignable(righttemp, lefttemp, false))
                    {
                        if (righttemp.IsValueType)
                        {
                            // Left kind code 18 is unboxed to the value-type target. A
                            // generic-parameter target uses the unbox form flagged true. Any other
                            // target uses the false form and is followed by EmitTypeLoad.
                            if (lefttemp.TypeCode == 18)
                            {
                                if (righttemp != null && righttemp.Kind == TypeKind.GenericParameter)
                                {
                                    self.Builder.EmitUnbox(self.Module.GetTypeRef(righttemp), true);
                                }
                                else
                                {
                                    self.Builder.EmitUnbox(self.Module.GetTypeRef(righttemp), false);
                                    EmitTypeLoad(self, righttemp);
                                }
                            }
                            else if (self.Resolver.CanConvert(righttemp, lefttemp, null, false))
                            {
                                EmitTypeConversion(self, lefttemp, righttemp, false);
                            }
                            else
                            {
                                // A generic-parameter target with a generic or reference-type left
                                // is cast and then unboxed with the true flag. Any other
                                // value-type target that cannot be converted is a type mismatch.
                                if (lefttemp != null && righttemp.Kind == TypeKind.GenericParameter)
                                {
                                    if (lefttemp.Kind == TypeKind.GenericParameter || !lefttemp.IsValueType)
                                    {
                                        self.Builder.EmitCastClass(self.Module.GetTypeRef(righttemp));
                                        self.Builder.EmitUnbox(self.Module.GetTypeRef(righttemp), true);
                                        break;
                                    }
                                }
                                self.Resolver.AddDiagnostic(node, OpCode.TypeMismatchAssign, TypeCodes.GetDisplayTypeName(lefttemp) + "|" + TypeCodes.GetDisplayTypeName(righttemp));
                                return false;
                            }
                        }
                        else
                        {
                            // For a reference-type target, a value-type left first has
                            // EmitLoadType applied, and then the cast to the target is emitted.
                            if (lefttemp.IsValueType)
                                self.Builder.EmitLoadType(self.Module.GetTypeRef(lefttemp));
                            self.Builder.EmitCastClass(self.Module.GetTypeRef(righttemp));
                        }
                    }
                    break;
                default:
                    // Any operator not covered above reaches this case, which adds an
                    // internal-error diagnostic.
                    self.Resolver.AddDiagnostic(node, OpCode.InternalError, "D08");
                    return false;
            }

            // Join for the inline nullable path. The computed value is passed to the result type's
            // one-argument constructor together with the local loaded at the start. Every null
            // exit jumps to errlabel, where the local is read back (flag false) and released. The
            // -1 balances the +1 made when the local was first loaded.
            if (errlabel != null)
            {
                EmitDefaultConstructorCall(self, node.ExpressionType);
                self.Builder.SetCodeGen(errlabel);
                self.Builder.EmitLoadLocal(errlocal, false);
                self.Scope.ReleaseLocal(errlocal);
                self.AdjustStack(-1);
            }

            // The operators that pushed two values end with one result, a net change of -1. Is,
            // IsNot and As pushed only the left value, so their count is left unchanged.
            if ((node.Operator != OperatorKind.Is) && (node.Operator != OperatorKind.IsNot) && (node.Operator != OperatorKind.As))
                self.AdjustStack(-1);

            return true;
        }

        /// <summary>
        /// Emits boolean-and or boolean-or over a nullable boolean result, rtype, using one local
        /// of that type. If a non-nullable side decides the result, it is wrapped by the
        /// one-argument constructor. A null left is handled by evaluating the right with a neutral
        /// default. For example, null-and-false gives false, null-and-true gives a default (null)
        /// result, and null-or-true gives true.
        /// </summary>
        private static bool EmitLiftedLogical(EmitContext self, ExpressionNode node1, ExpressionNode node2, OperatorKind optype, TypeReference rtype, bool leftNullable, bool rightNullable)
        {
            object endlabel = self.Builder.GetCodeGen();
            int local = self.Scope.AddLocal(rtype);
            // Nullable left: the left value is stored in the local and its HasValue is tested. A
            // null left jumps to nulllabel. Otherwise its value is branched on, if false for and
            // or if true for or, to shortlabel, where the stored left becomes the result
            // unchanged.
            if (leftNullable)
            {
                if (!EmitNode(self, node1, EmitMode.Value)) return false;
                self.Builder.EmitLdcI4(local);
                self.AdjustStack(-1);
                self.Builder.EmitLoadLocal(local, true);
                EmitLoadHasValue(self, rtype);
                object nulllabel = self.Builder.GetCodeGen();
                self.Builder.EmitBranch(ScopeKind.IfFalse, nulllabel);
                self.HasBranches = true;
                self.Builder.EmitLoadLocal(local, true);
                EmitLoadValueOrDefault(self, rtype);
                object shortlabel = self.Builder.GetCodeGen();
                if (optype == OperatorKind.BooleanAnd)
                    self.Builder.EmitBranch(ScopeKind.IfFalse, shortlabel);
                else
                    self.Builder.EmitBranch(ScopeKind.IfTrue, shortlabel);
                // With a non-nullable right, the local is loaded first so that the constructor
                // after the right operand can wrap the right value into the local.
                if (!rightNullable)
                {
                    self.Builder.EmitLoadLocal(local, true);
                    self.AdjustStack(2);
                    self.AdjustStack(-2);
                }
                // A nullable right value is left on the stack as the result. A non-nullable one is
                // wrapped into the local and then loaded.
                if (!EmitNode(self, node2, EmitMode.Value)) return false;
                self.AdjustStack(-1);
                if (!rightNullable)
                {
                    EmitDefaultConstructorCall(self, rtype);
                    self.Builder.EmitLoadLocal(local, false);
                }
                self.Builder.EmitBranch(ScopeKind.Always, endlabel);
                self.Builder.SetCodeGen(shortlabel);
                self.Builder.EmitLoadLocal(local, false);
                self.Builder.EmitBranch(ScopeKind.Always, endlabel);
                self.Builder.SetCodeGen(nulllabel);
                // Null-left path: the right value decides the result. A nullable right is stored
                // in the local and read through the one-argument GETVALUEORDEFAULT, with the
                // argument true for and and false for or. That makes a null right act like a
                // non-deciding value, so it falls through to the null result.
                if (rightNullable)
                {
                    if (!EmitNode(self, node2, EmitMode.Value)) return false;
                    self.Builder.EmitLdcI4(local);
                    self.AdjustStack(-1);
                    self.Builder.EmitLoadLocal(local, true);
                    self.Builder.EmitBoolean(optype == OperatorKind.BooleanAnd);
                    self.AdjustStack(2);
                    self.AdjustStack(-2);
                    EmitLoadValueForTrue(self, rtype);
                }
                else
                {
                    if (!EmitNode(self, node2, EmitMode.Value)) return false;
                    self.AdjustStack(-1);
                }
                // If the right does not decide the result, the local is initialised to its default
                // and returned. If it does decide it, control goes to the new shortlabel.
                shortlabel = self.Builder.GetCodeGen();
                if (optype == OperatorKind.BooleanAnd)
                    self.Builder.EmitBranch(ScopeKind.IfFalse, shortlabel);
                else
                    self.Builder.EmitBranch(ScopeKind.IfTrue, shortlabel);
                self.Builder.EmitLoadLocal(local, true);
                self.HasBranches = true;
                self.Builder.EmitInitObject(self.Module.GetTypeRef(rtype));
                self.Builder.EmitLoadLocal(local, false);
                self.Builder.EmitBranch(ScopeKind.Always, endlabel);
                self.Builder.SetCodeGen(shortlabel);
                // At this shortlabel a nullable right is already stored in the local. A
                // non-nullable right is replaced by a constructed constant: false for and, true
                // for or.
                if (!rightNullable)
                {
                    self.Builder.EmitLoadLocal(local, true);
                    self.Builder.EmitBoolean(optype != OperatorKind.BooleanAnd);
                    self.AdjustStack(2);
                    self.AdjustStack(-2);
                    EmitDefaultConstructorCall(self, rtype);
                }
                self.Builder.EmitLoadLocal(local, false);
                self.Scope.ReleaseLocal(local);
            }
            else
            {
                // Non-nullable left: if it decides the result (false for and, true for or),
                // control branches to shortlabel. There the local is built from that boolean
                // through the one-argument constructor and loaded. Otherwise the nullable right
                // value is the result.
                if (!EmitNode(self, node1, EmitMode.Value)) return false;
                self.AdjustStack(-1);
                object shortlabel = self.Builder.GetCodeGen();
                if (optype == OperatorKind.BooleanAnd)
                    self.Builder.EmitBranch(ScopeKind.IfFalse, shortlabel);
                else
                    self.Builder.EmitBranch(ScopeKind.IfTrue, shortlabel);
                if (!EmitNode(self, node2, EmitMode.Value)) return false;
                self.AdjustStack(-1);
                self.HasBranches = true;
                self.Builder.EmitBranch(ScopeKind.Always, endlabel);
                self.Builder.SetCodeGen(shortlabel);
                self.Builder.EmitLoadLocal(local, true);
                self.Builder.EmitBoolean(optype != OperatorKind.BooleanAnd);
                EmitDefaultConstructorCall(self, rtype);
                self.Builder.EmitLoadLocal(local, false);
            }
            // Every path reaches endlabel with one value of rtype, recorded here as +1 on the
            // stack count.
            self.Builder.SetCodeGen(endlabel);
            self.AdjustStack(1);
            return true;
        }

        /// <summary>
        /// Builds and emits a conditional tree for nullable equality (equ true) or inequality. The
        /// condition tests whether both HasValue results are equal, where a non-nullable side
        /// counts as constant true. If they differ, the result is !equ. If they match, the
        /// GETVALUEORDEFAULT values are compared. For example, null = 5 gives false, and null =
        /// null compares two defaults and gives true.
        /// </summary>
        private static bool EmitLiftedOperator(EmitContext self, ExpressionNode node1, ExpressionNode node2, TypeReference ptype1, TypeReference ptype2, bool @equ)
        {
            int local1 = -1, local2 = -1;

            var type1 = ptype1;
            var type2 = ptype2;

            // Each nullable operand is evaluated once into its own local. The call nodes built
            // below refer to it through ConstantHandle, so the operand expression is never emitted
            // again.
            if (ptype1.IsNullable)
            {
                type1 = ptype1.GetGenInstParam(0);
                local1 = self.Scope.AddLocal(ptype1);
                if (!EmitNode(self, node1, EmitMode.Value)) return false;
                self.Builder.EmitLdcI4(local1);
                self.AdjustStack(-1);
            }

            if (ptype2.IsNullable)
            {
                type2 = ptype2.GetGenInstParam(0);
                local2 = self.Scope.AddLocal(ptype2);
                if (!EmitNode(self, node2, EmitMode.Value)) return false;
                self.Builder.EmitLdcI4(local2);
                self.AdjustStack(-1);
            }

            var meths = new MethodList();
            // GET_HASVALUE is looked up on NullableTypeMarker, and its first match is bound to
            // each concrete nullable type by BuildMethodCall.
            self.Resolver.NullableTypeMarker.GetMethods(LookupFlags.Default, "GET_HASVALUE", meths);
            bool failed = false;

            ExpressionNode left;
            if (local1 != -1)
                left = BuildMethodCall(self, ptype1, meths.GetItem(0), new ConstantHandle(local1), new ExpressionNode[0]);
            else
                left = new ConstantExpression(self.Resolver.FBooleanTypeDef, true);

            ExpressionNode right;
            if (local2 != -1)
                right = BuildMethodCall(self, ptype2, meths.GetItem(0), new ConstantHandle(local2), new ExpressionNode[0]);
            else
                right = new ConstantExpression(self.Resolver.FBooleanTypeDef, true);

            var conditional = new ConditionalExpression(ResolveBinaryOperator(self, self.Resolver.FBooleanTypeDef, self.Resolver.FBooleanTypeDef, left, right, OperatorKind.Equal, ref failed), null, null, self.Resolver.FBooleanTypeDef);
            // The WhenFalse branch gives false for equality and true for inequality whenever
            // exactly one side has a value.
            conditional.WhenFalse = new ConstantExpression(self.Resolver.FBooleanTypeDef, !@equ);

            meths.Clear();
            self.Resolver.NullableTypeMarker.GetMethods(LookupFlags.Default, "GETVALUEORDEFAULT", meths);
            // The loop keeps only the parameterless GETVALUEORDEFAULT, so the call takes no
            // default argument.
            for (int i = meths.Count - 1; i >= 0; i--)
                if (meths.GetItem(i).ParameterCount != 0)
                    meths.RemoveAt(i);

            if (local1 != -1)
                node1 = BuildMethodCall(self, ptype1, meths.GetItem(0), new ConstantHandle(local1), new ExpressionNode[0]);

            if (local2 != -1)
                node2 = BuildMethodCall(self, ptype2, meths.GetItem(0), new ConstantHandle(local2), new ExpressionNode[0]);

            // The operand with the lower numeric code is wrapped in a Convert node to the other
            // type, so both values are compared at one kind.
            if (TypeCodes.IsNumericCode(type1.TypeCode) && TypeCodes.IsNumericCode(type2.TypeCode))
            {
                if (type2.TypeCode > type1.TypeCode)
                {
                    node1 = new UnaryNode(node1, type2, UnaryKind.Convert);
                    type1 = type2;
                }
                else if (type1.TypeCode > type2.TypeCode)
                {
                    node2 = new UnaryNode(node2, type1, UnaryKind.Convert);
                }
            }

            // The failed flag is shared by both ResolveBinaryOperator calls and is checked once,
            // after the second call.
            conditional.WhenTrue = ResolveBinaryOperator(self, type1, type2, node1, node2, @equ ? OperatorKind.Equal : OperatorKind.NotEqual, ref failed);
            if (failed)
                return false;

            if (!EmitConditionalPair(self, conditional))
                return false;

            // The locals are released only after EmitConditionalPair has run, because the emitted
            // calls read them.
            if (local1 != -1)
                self.Scope.ReleaseLocal(local1);

            if (local2 != -1)
                self.Scope.ReleaseLocal(local2);

            return true;
        }

        /// <summary>
        /// Emits a call to the first GET_HASVALUE found on the type. A virtual method is called
        /// with CallVirtual and any other with Call.
        /// </summary>
        private static void EmitLoadHasValue(EmitContext self, TypeReference type)
        {
            var methods = new MethodList();
            type.GetMethods(LookupFlags.Default, "GET_HASVALUE", methods);
            self.Builder.EmitCall(methods.GetItem(0).IsVirtual ? RefKind.CallVirtual : RefKind.Call, self.Module.GetMethodRef(type as GenericInstance, methods.GetItem(0)));
        }

        /// <summary>
        /// Emits a call to the first parameterless GETVALUEORDEFAULT, which reads the underlying
        /// value with no default argument.
        /// </summary>
        private static void EmitLoadValueOrDefault(EmitContext self, TypeReference type)
        {
            var methods = new MethodList();
            type.GetMethods(LookupFlags.Default, "GETVALUEORDEFAULT", methods);
            for (int i = methods.Count - 1; i >= 0; i--)
                if (methods.GetItem(i).ParameterCount != 0)
                    methods.RemoveAt(i);
            self.Builder.EmitCall(methods.GetItem(0).IsVirtual ? RefKind.CallVirtual : RefKind.Call, self.Module.GetMethodRef(type as GenericInstance, methods.GetItem(0)));
        }

        /// <summary>
        /// Emits the one-argument GETVALUEORDEFAULT overload. The caller must push the default
        /// value first, as the null-left path of EmitLiftedLogical does with EmitBoolean.
        /// </summary>
        private static void EmitLoadValueForTrue(EmitContext self, TypeReference type)
        {
            var methods = new MethodList();
            type.GetMethods(LookupFlags.Default, "GETVALUEORDEFAULT", methods);
            for (int i = methods.Count - 1; i >= 0; i--)
                if (methods.GetItem(i).ParameterCount != 1)
                    methods.RemoveAt(i);
            self.Builder.EmitCall(methods.GetItem(0).IsVirtual ? RefKind.CallVirtual : RefKind.Call, self.Module.GetMethodRef(type as GenericInstance, methods.GetItem(0)));
        }

        /// <summary>
        /// Calls the first one-parameter constructor as an ordinary call. Callers push the target
        /// local and then the value, so the constructor wraps the value in place.
        /// </summary>
        private static void EmitDefaultConstructorCall(EmitContext self, TypeReference type)
        {
            var methods = new MethodList();
            type.GetConstructors(LookupFlags.Default, methods);
            for (int i = methods.Count - 1; i >= 0; i--)
                if (methods.GetItem(i).ParameterCount != 1)
                    methods.RemoveAt(i);
            self.Builder.EmitCall(methods.GetItem(0).IsVirtual ? RefKind.CallVirtual : RefKind.Call, self.Module.GetMethodRef(type as GenericInstance, methods.GetItem(0)));
        }

        /// <summary>
        /// Uses the same one-parameter constructor lookup but emits it as NewObject, which creates
        /// a new instance from the value on the stack.
        /// </summary>
        private static void EmitConstructorNew(EmitContext self, TypeReference type)
        {
            var methods = new MethodList();
            type.GetConstructors(LookupFlags.Default, methods);
            for (int i = methods.Count - 1; i >= 0; i--)
                if (methods.GetItem(i).ParameterCount != 1)
                    methods.RemoveAt(i);
            self.Builder.EmitCall(RefKind.NewObject, self.Module.GetMethodRef(type as GenericInstance, methods.GetItem(0)));
        }
    }
}
