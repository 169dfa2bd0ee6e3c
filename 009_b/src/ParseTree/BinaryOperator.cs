namespace ParseTree
{
  /// <summary>
  /// The operator of a binary expression (BinaryExpression.OperatorKind), as the parser sets it
  /// and as completion evaluates it (CodeCompletionProvider.GetBinaryOperatorResult, where the
  /// same kinds are named CoreModel.ڃ): the model's operator kinds (CoreModel.OperatorKind), whose numbers
  /// each kind takes, so a type's operator lookup (GetBinOperators) reads them as they are.
  /// </summary>
  public enum BinaryOperator
  {
    Add = CoreModel.OperatorKind.Add,
    Subtract = CoreModel.OperatorKind.Subtract,
    Multiply = CoreModel.OperatorKind.Multiply,
    Divide = CoreModel.OperatorKind.Divide,
    IntegerDivide = CoreModel.OperatorKind.IntDivide,
    Modulus = CoreModel.OperatorKind.Modulo,
    And = CoreModel.OperatorKind.And,
    Or = CoreModel.OperatorKind.Or,
    Xor = CoreModel.OperatorKind.Xor,
    ShiftLeft = CoreModel.OperatorKind.ShiftLeft,
    ShiftRight = CoreModel.OperatorKind.ShiftRight,
    Equal = CoreModel.OperatorKind.Equal,
    NotEqual = CoreModel.OperatorKind.NotEqual,
    Less = CoreModel.OperatorKind.Less,
    LessOrEqual = CoreModel.OperatorKind.LessOrEqual,
    Greater = CoreModel.OperatorKind.Greater,
    GreaterOrEqual = CoreModel.OperatorKind.GreaterOrEqual,
    In = CoreModel.OperatorKind.In,
    NotIn = CoreModel.OperatorKind.NotIn,
    Is = CoreModel.OperatorKind.Is,
    IsNot = CoreModel.OperatorKind.IsNot,
    As = CoreModel.OperatorKind.As,
    Compare = CoreModel.OperatorKind.Comparison,
    Implies = CoreModel.OperatorKind.Implies,
    Coalesce = CoreModel.OperatorKind.Coalesce,

    /// <summary>"div": the parser sets IntegerDivide, BinaryExpression.DoParse reads IntDivide.</summary>
    IntDivide = IntegerDivide,
  }

  public static class BinaryOperatorLookups
  {
    /// <summary>A type's user operators of the kind (TypeReference.GetBinOperators), as completion evaluates a binary expression.</summary>
    public static void GetBinOperators(this CoreModel.TypeReference type, BinaryOperator op, CoreModel.MethodList operators)
    {
      type.GetBinOperators((CoreModel.OperatorKind)op, operators);
    }
  }
}
