namespace b
{
  /// <summary>
  /// The operator of a binary expression (BinaryExpression.OperatorKind), as the parser sets it
  /// and as completion evaluates it (CodeCompletionProvider.GetBinaryOperatorResult, where the
  /// same kinds are named ڄ.ڃ): the model's operator kinds (ڄ.OperatorKind), whose numbers
  /// each kind takes, so a type's operator lookup (GetBinOperators) reads them as they are.
  /// </summary>
  public enum BinaryOperator
  {
    Add = ڄ.OperatorKind.Add,
    Subtract = ڄ.OperatorKind.Subtract,
    Multiply = ڄ.OperatorKind.Multiply,
    Divide = ڄ.OperatorKind.Divide,
    IntegerDivide = ڄ.OperatorKind.IntDivide,
    Modulus = ڄ.OperatorKind.Modulo,
    And = ڄ.OperatorKind.And,
    Or = ڄ.OperatorKind.Or,
    Xor = ڄ.OperatorKind.Xor,
    ShiftLeft = ڄ.OperatorKind.ShiftLeft,
    ShiftRight = ڄ.OperatorKind.ShiftRight,
    Equal = ڄ.OperatorKind.Equal,
    NotEqual = ڄ.OperatorKind.NotEqual,
    Less = ڄ.OperatorKind.Less,
    LessOrEqual = ڄ.OperatorKind.LessOrEqual,
    Greater = ڄ.OperatorKind.Greater,
    GreaterOrEqual = ڄ.OperatorKind.GreaterOrEqual,
    In = ڄ.OperatorKind.In,
    NotIn = ڄ.OperatorKind.NotIn,
    Is = ڄ.OperatorKind.Is,
    IsNot = ڄ.OperatorKind.IsNot,
    As = ڄ.OperatorKind.As,
    Compare = ڄ.OperatorKind.Comparison,
    Implies = ڄ.OperatorKind.Implies,
    Coalesce = ڄ.OperatorKind.Coalesce,

    /// <summary>"div": the parser sets IntegerDivide, BinaryExpression.DoParse reads IntDivide.</summary>
    IntDivide = IntegerDivide,
  }

  public static class BinaryOperatorLookups
  {
    /// <summary>A type's user operators of the kind (TypeReference.GetBinOperators), as completion evaluates a binary expression.</summary>
    public static void GetBinOperators(this ڄ.TypeReference type, BinaryOperator op, ڄ.MethodList operators)
    {
      type.GetBinOperators((ڄ.OperatorKind)op, operators);
    }
  }
}
