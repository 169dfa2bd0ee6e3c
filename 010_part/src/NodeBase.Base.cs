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

  /// <summary>The statement the node runs: the loop or with body, the try block.</summary>
  public ElementBase2 Statement { get; set; }

  /// <summary>The same as Statement, as the parser names it.</summary>
  public ElementBase2 Statements { get { return Statement; } set { Statement = value; } }
}

/// <summary>
/// The except part of a try statement (PairNode.Symbol), as the parser's ParseCatchClauses builds it
/// under its PairNode.
/// </summary>
public class Symbol2 : ElementBase2
{
  private readonly List<ExceptItem> handlers = new List<ExceptItem>();

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Symbol2; }
  }

  public Symbol2(ElementBase2 parent) : base(parent)
  {
  }

  /// <summary>The handlers in source order (on E: T do ...).</summary>
  public int Count
  {
    get { return handlers.Count; }
  }

  public ExceptItem this[int index]
  {
    get { return handlers[index]; }
    set { handlers[index] = value; }
  }

  /// <summary>Appends a new handler under this except part and returns it.</summary>
  public ExceptItem Add()
  {
    ExceptItem handler = new ExceptItem(this);
    handlers.Add(handler);
    return handler;
  }
}

/// <summary>
/// One handler of an except part: the exception type it catches, the variable it binds (or null),
/// its where condition (Value, or null) and its statement.
/// </summary>
public class ExceptItem : ElementBase2
{
  public ExceptItem(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Except; }
  }

  public TypeReference ExceptionType { get; set; }
  public ExpressionWrapper Variable { get; set; }
  public ExpressionNode Value { get; set; }
  public ElementBase2 Statement { get; set; }

  /// <summary>The same as Statement, as the parser names it.</summary>
  public ElementBase2 Statements { get { return Statement; } set { Statement = value; } }

  /// <summary>The same as Variable, as the code model names it.</summary>
  public ExpressionWrapper ExceptionVariable { get { return Variable; } set { Variable = value; } }
}

/// <summary>
/// if Condition then ThenStatement else ElseStatement (either statement may be null).
/// </summary>
public class ExprNodeC : ElementBase2
{
  public ExprNodeC(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.If; }
  }

  public ExpressionNode Condition { get; set; }
  public ElementBase2 ThenStatement { get; set; }
  public ElementBase2 ElseStatement { get; set; }

  /// <summary>The same as Condition, as the checks name it.</summary>
  public ExpressionNode Value { get { return Condition; } set { Condition = value; } }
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

  /// <summary>The same as Value (the assigned value), as several files name it.</summary>
  public ExpressionNode Source { get { return Value; } set { Value = value; } }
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

  /// <summary>The same as Value, as the invariant rewriter names it.</summary>
  public ExpressionNode ExitValue { get { return Value; } set { Value = value; } }
}
