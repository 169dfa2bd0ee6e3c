namespace b
{
  /// <summary>
  /// The operator of a binary expression (BinaryExpression.OperatorKind), as the parser sets it
  /// and as completion evaluates it (CodeCompletionProvider.GetBinaryOperatorResult, where the
  /// same kinds are named ڄ.ڃ). The numbers are not known from the code; none is relied on.
  /// </summary>
  public enum BinaryOperator
  {
    Add,
    Subtract,
    Multiply,
    Divide,
    IntegerDivide,
    Modulus,
    And,
    Or,
    Xor,
    ShiftLeft,
    ShiftRight,
    Equal,
    NotEqual,
    Less,
    LessOrEqual,
    Greater,
    GreaterOrEqual,
    In,
    NotIn,
    Is,
    IsNot,
    As,
    Compare,
    Implies,
    Coalesce,

    /// <summary>"div": the parser sets IntegerDivide, BinaryExpression.DoParse reads IntDivide.</summary>
    IntDivide = IntegerDivide,
  }
}
