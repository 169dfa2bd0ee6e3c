using System.Collections.Generic;
using CodeModel;
using ڄ;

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

/// <summary>
/// A begin..end block: its statements in order under a parent element. Info is the span of the
/// block's closing part, which the parser sets and the checks copy into inserted statements.
/// </summary>
public class BlockNode2 : ElementBase2
{
  private readonly List<ElementBase2> items = new List<ElementBase2>();
  private readonly SourcePosition info = new SourcePosition();

  public BlockNode2(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Block; }
  }

  public int Count
  {
    get { return items.Count; }
  }

  public ElementBase2 this[int index]
  {
    get { return items[index]; }
    set { items[index] = value; }
  }

  public SourcePosition Info
  {
    get { return info; }
  }

  public void Add(ElementBase2 statement)
  {
    items.Add(statement);
  }

  public void InsertChild(ElementBase2 statement, int index)
  {
    items.Insert(index, statement);
  }

  /// <summary>The statement's index in this block, or -1 when it is not one of them.</summary>
  public int IndexOfChild(ElementBase2 statement)
  {
    return items.IndexOf(statement);
  }
}

/// <summary>
/// An assignment statement: Target := Value.
/// </summary>
public class AssignNode : ElementBase2
{
  public AssignNode(ElementBase2 parent) : base(parent)
  {
  }

  public AssignNode(ElementBase2 parent, ExpressionNode target, ExpressionNode value) : base(parent)
  {
    Target = target;
    Value = value;
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Assignment; }
  }

  public ExpressionNode Target { get; set; }
  public ExpressionNode Value { get; set; }
}

/// <summary>
/// A return (exit) statement, with the value it returns or null.
/// </summary>
public class ReferenceTemp : ElementBase2
{
  public ReferenceTemp(ElementBase2 parent) : base(parent)
  {
  }

  public ReferenceTemp(ElementBase2 parent, ExpressionNode value) : base(parent)
  {
    Value = value;
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Return; }
  }

  public ExpressionNode Value { get; set; }
}
