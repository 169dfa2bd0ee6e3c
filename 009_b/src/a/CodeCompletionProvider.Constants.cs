namespace a
{
  using b;
  using ڄ;

  public partial class CodeCompletionProvider
  {
    /// <summary>
    /// The value of a constant's initializer, evaluated in the member's and type's scope of the
    /// document with constants standing for their values (a constant declaration's value).
    /// </summary>
    internal ExpressionNode ResolveValue(ICodeElement member, CodeDocument document, TypeReference scope, ParseNode value)
    {
      SymbolContext context = new SymbolContext();
      context.Member = member;
      context.Document = document;
      context.Scope = scope;
      context.EvaluateConstants = true;
      return ResolveExpressionType(context, value);
    }
  }
}
