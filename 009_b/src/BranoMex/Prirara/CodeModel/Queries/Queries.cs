// A query clause's lambda as the provider checks it against a delegate (IsLambdaCompatible):
// its parameters are the range (LambdaParameterList), a join's result selector takes two.
global using LambdaNode = BranoMex.Prirara.CodeModel.Queries.LambdaValue;
global using LambdaParameterList = BranoMex.Prirara.CodeModel.Queries.QueryRange;
global using LambdaKind = BranoMex.Prirara.CodeModel.Queries.LambdaMode;

namespace BranoMex.Prirara.CodeModel.Queries
{
  using CoreModel;

  // What the completion provider evaluates a query expression with (EvaluateQuery): each clause
  // becomes a call of the sequence method of its name on the range so far, its expressions
  // passed as lambdas over the range variable.

  /// <summary>
  /// The range of a query: the variable's name as written (Identifier) and keyed (Name), the
  /// value of the query so far, and whether that value is a composite of named ranges (IsNamed).
  /// </summary>
  public class QueryRange
  {
    public string Identifier { get; set; }
    public string Name { get; set; }
    public ExpressionNode Value { get; set; }
    public bool IsNamed { get; set; }
  }

  /// <summary>What a query lambda stands for: a selector over the range, or a join's result selector.</summary>
  public enum LambdaMode
  {
    Selector,
    ResultSelector,
    /// <summary>A lambda of two parameters (a join's result selector: the range and the joined one).</summary>
    TwoParameters = ResultSelector,
  }

  /// <summary>
  /// A clause's expression passed to a sequence method as a lambda over the range variable;
  /// a result selector names the range it joins (ResultName), a select its result (TypeName).
  /// </summary>
  public class LambdaValue : ExpressionNode
  {
    private readonly QueryRange range;
    private readonly ParseTree.ParseNode body;

    public LambdaValue(QueryRange range, ParseTree.ParseNode body)
    {
      this.range = range;
      this.body = body;
    }

    public override ValueKind ValueKind { get { return ValueKind.Lambda; } }
    public QueryRange Range { get { return range; } }
    public ParseTree.ParseNode Body { get { return body; } }
    public LambdaMode Mode { get; set; }
    public string ResultName { get; set; }
    public string TypeName { get; set; }

    /// <summary>The lambda's (first) parameter: the range (Range).</summary>
    public QueryRange Parameters { get { return range; } }

    /// <summary>Which lambda it is (Mode).</summary>
    public LambdaMode Kind { get { return Mode; } }

    /// <summary>A result selector's second parameter: the range it joins (ResultName).</summary>
    public string SecondParameterName { get { return ResultName; } }
  }
}
