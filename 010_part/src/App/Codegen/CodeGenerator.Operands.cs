namespace App.Codegen
{
    using System;
    using ڄ;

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
    }
}
