namespace BranoMex.Prirara.Cirrus.Values
{
    /// <summary>
    /// Binary operators used in values and in operator lookups on types.
    /// </summary>
    public enum BinaryOperator { Add, And, Div, Equal, Greater, GreaterEqual, In, Less, LessEqual, Mod, Mul, NotEqual, Or, Shl, Shr, Sub, Xor, NotIn, Is, IsNot, Implies, As }
}
