namespace CodeCompletion
{
  using System.Collections.Generic;

  /// <summary>
  /// One branch of a case statement as the provider evaluates it (EvaluateLabels): its label
  /// expressions, each a value or the start of a range.
  /// </summary>
  public class CaseElement
  {
    private readonly List<CaseLabel> labels = new List<CaseLabel>();

    public List<CaseLabel> Labels { get { return labels; } }
  }

  /// <summary>One label of a case branch: the expression it is written as.</summary>
  public class CaseLabel
  {
    public CaseLabel(ParseTree.ParseNode expression)
    {
      Expression = expression;
    }

    public ParseTree.ParseNode Expression { get; private set; }
  }
}
