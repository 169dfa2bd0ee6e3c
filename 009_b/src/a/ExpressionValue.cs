namespace a
{
  /// <summary>
  /// What evaluating an expression or an annotation argument gives: a type (TypeValue), an error
  /// (ErrorValue), an expression, an annotation name or value. ValueKind tells which.
  /// </summary>
  public abstract class ExpressionValue
  {
    public abstract ItemKind ValueKind { get; }
  }
}
