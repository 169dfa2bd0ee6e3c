namespace BranoMex.Prirara.Cirrus.Values
{
    /// <summary>
    /// Unary operators. Cast and ImplicitCast stand for the explicit and implicit conversion operators.
    /// </summary>
    public enum UnaryOperator { Not, Minus, Cast, ImplicitCast, Plus, Increment, Decrement, BitwiseNot, Dereference, AddressOf }
}
