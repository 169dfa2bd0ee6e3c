namespace CodeCompletion
{
  using CoreModel;

  /// <summary>
  /// A value the provider knows only by its type: an expression evaluated to an instance of Type
  /// (a local, an operator's result, an operand passed on to overload resolution). Its kind is no
  /// plain Expression, which ResolveExpressionType types only by an expected array.
  /// </summary>
  public class TypedValue : TypedNode
  {
    public TypedValue(TypeReference type)
    {
      Type = type;
    }

    public override ValueKind ValueKind { get { return ValueKind.ExpressionValue; } }
  }
}
