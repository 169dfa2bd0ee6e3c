namespace BranoMex.Prirara.Cirrus.Values
{
    /// <summary>
    /// Unary operators. Cast and ImpCast stand for the explicit and implicit conversion operators.
    /// </summary>
    public enum UnaryOperator { Not, Neg, Cast, ImpCast, Plus, Increment, Decrement }
}
