/*
 * The two-operand operators used by IType.GetBinaryOperators and ITypeDefinition.AddOperator.
 */
namespace BranoMex.Prirara.Cirrus.Values
{
    public enum BinaryOperator { Add, And, Divide, Equal, Greater, GreaterOrEqual, In, Less, LessOrEqual, Modulus, Multiply, NotEqual, Or, ShiftLeft, ShiftRight, Subtract, Xor, NotIn, Is, IsNot, Implies, As }
}
