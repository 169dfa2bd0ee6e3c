using CodeModel;

/// <summary>
/// Base of the statement nodes NodeBase.cs declares (with, try, while, repeat and for statements):
/// a statement element under a parent element; each node names its own kind.
/// </summary>
public abstract class NodeBase : ElementBase2
{
  protected NodeBase(ElementBase2 parent) : base(parent)
  {
  }
}

/// <summary>
/// The except part of a try statement (PairNode.Symbol), as the parser's ParseCatchClauses builds it
/// under its PairNode.
/// </summary>
public class Symbol2 : ElementBase2
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.Symbol2; }
  }

  public Symbol2(ElementBase2 parent) : base(parent)
  {
  }
}
