namespace App.Codegen
{
    using System;
    using CoreModel;

    // The operand steps the emitters call before they emit a value into a place of a known type
    // (ExpressionEmitter's assignments and conditionals, the binary emitter's operands).
    internal partial class CodeGenerator
    {
        /// <summary>
        /// Fits a constant value to the type of the place it goes to (target's type), replacing
        /// value by the converted constant. False after the resolver reported the constant out of
        /// that type's range.
        /// </summary>
        internal static Boolean PrepareOperand(EmitContext context, ExpressionNode target, ref ExpressionNode value)
        {
            ExpressionNode converted = context.Resolver.ConvertConstantToType(context.Scope, value, context.Resolver.GetArgumentType(context.Scope, target));
            if (converted == null)
                return false;
            value = converted;
            return true;
        }

        /// <summary>Converts a constant value in place to type (a range error is reported by the resolver).</summary>
        internal static void ConvertConstant(EmitContext context, TypeReference type, ExpressionNode value)
        {
            context.Resolver.ConvertConstantToType(context.Scope, value, type);
        }

        /// <summary>
        /// Gives an operand that has no type of its own (nil) the other operand's type; true when the
        /// operand's type changed, so the caller reads it again.
        /// </summary>
        internal static Boolean ApplyExpectedType(EmitContext context, TypeReference type, ExpressionNode operand)
        {
            LiteralNode literal = operand as LiteralNode;
            if (literal == null || operand.ValueKind != ValueKind.Nil || type.IsValueType && !type.IsNullable || literal.LiteralType == type)
                return false;
            literal.LiteralType = type;
            return true;
        }
    
        /// <summary>
        /// Pushes a constant's value by its kind (0 null, 1 boolean, 2 char, 3-8 the 8- to 32-bit
        /// integers, 9/10 the 64-bit ones, 203 an enum's element, 11 single, 12 double, 13 string, 15/16 native integers).
        /// The caller counts the push. False for a kind that has no single load (decimals, arrays,
        /// ANSI strings); the callers report that.
        /// </summary>
        internal static Boolean EmitConstant(EmitContext context, CodeModel.ConstantInitializer constant)
        {
            ConstantValue value = constant.Value;
            switch (value.Kind)
            {
                case 0:
                    context.Builder.EmitNull();
                    return true;
                case 1:
                    context.Builder.EmitInt32(value.AsBoolean ? 1 : 0);
                    return true;
                case 2:
                    context.Builder.EmitInt32((int)value.AsChar);
                    return true;
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    context.Builder.EmitInt32((int)value.AsInt64);
                    return true;
                case 8:
                    context.Builder.EmitInt32((uint)value.AsUInt64);
                    return true;
                case 9:
                    context.Builder.EmitInt64(value.AsInt64);
                    return true;
                case 203:
                    // an enum's element: its value as the enum's underlying integer
                    TypeReference underlying = value.DeclaredType == null ? null : value.DeclaredType.EnumBaseType;
                    if (underlying != null && (underlying.TypeCode == 9 || underlying.TypeCode == 10))
                        context.Builder.EmitInt64(value.AsInt64);
                    else
                        context.Builder.EmitInt32((int)value.AsInt64);
                    return true;
                case 10:
                    context.Builder.EmitInt64(value.AsUInt64);
                    return true;
                case 11:
                    context.Builder.EmitSingle(value.AsSingle);
                    return true;
                case 12:
                    context.Builder.EmitDouble(value.AsDouble);
                    return true;
                case 13:
                    context.Builder.EmitString(value.AsString);
                    return true;
                case 15:
                    context.Builder.EmitInt64(value.AsInt64);
                    context.Builder.EmitConversion(ConversionTarget.IntPtr);
                    return true;
                case 16:
                    context.Builder.EmitInt64(value.AsUInt64);
                    context.Builder.EmitConversion(ConversionTarget.UIntPtr);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Pushes an omitted argument's default (a parameter's DefaultValue constant).</summary>
        internal static Boolean EmitDefaultParameter(EmitContext context, ExpressionNode defaultValue)
        {
            CodeModel.ConstantInitializer constant = defaultValue as CodeModel.ConstantInitializer;
            return constant != null && EmitConstant(context, constant);
        }

        /// <summary>ILMethods' name for ConvertConstant before an argument is emitted.</summary>
        internal static void PrepareArgument(EmitContext context, TypeReference type, ExpressionNode value)
        {
            ConvertConstant(context, type, value);
        }
    }
}
