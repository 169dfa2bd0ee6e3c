using System.Collections.Generic;
using CodeModel;
using CoreModel;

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

  /// <summary>The same as Statement, as the aspect host (CompilerHost) names it.</summary>
  public ElementBase2 Code { get { return Statement; } set { Statement = value; } }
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

  /// <summary>Statement and Value as the aspect host (CompilerHost.BuildTry) names them.</summary>
  public ElementBase2 Code { get { return Statement; } set { Statement = value; } }
  public ExpressionNode Condition { get { return Value; } set { Value = value; } }
}

/// <summary>
/// if Condition then ThenStatement else ElseStatement (either statement may be null).
/// </summary>
public partial class ExprNodeC : ElementBase2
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

  /// <summary>The same as ThenStatement, as the dynamic-call builders name it.</summary>
  public ElementBase2 Statement { get { return ThenStatement; } set { ThenStatement = value; } }
  public ElementBase2 ElseStatement { get; set; }
  // ExpressionParser2's names for the two branches.
  public ElementBase2 ThenBranch { get { return ThenStatement; } set { ThenStatement = value; } }
  public ElementBase2 ElseBranch { get { return ElseStatement; } set { ElseStatement = value; } }
  // FutureBridgeBuilder's names for them.
  public ElementBase2 Then { get { return ThenStatement; } set { ThenStatement = value; } }
  public ElementBase2 Else { get { return ElseStatement; } set { ElseStatement = value; } }

  /// <summary>The same as Condition, as the checks name it.</summary>
  public ExpressionNode Value { get { return Condition; } set { Condition = value; } }
  /// <summary>The two branches as the aspect host (CompilerHost.BuildIf) names them.</summary>
  public ElementBase2 TrueCode { get { return ThenStatement; } set { ThenStatement = value; } }
  public ElementBase2 FalseCode { get { return ElseStatement; } set { ElseStatement = value; } }
}

/// <summary>
/// A begin..end block: its statements in order under a parent element. Info is the span of the
/// block's closing part, which the parser sets and the checks copy into inserted statements.
/// </summary>
public partial class BlockNode2 : ElementBase2
{
  private readonly List<ElementBase2> items = new List<ElementBase2>();
  private readonly SourcePosition info = new SourcePosition();
  private LocalDeclarationList locals = new LocalDeclarationList();

  /// <summary>The locals the block declares (var statements inside it).</summary>
  public LocalDeclarationList Locals
  {
    get { return locals; }
    set { locals = value; }
  }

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

  /// <summary>The same as Value, as the type inference of a lambda (ReferenceResolver) names it.</summary>
  public ExpressionNode ReturnValue { get { return Value; } set { Value = value; } }
}

/// <summary>
/// raise Exception (Exception is null in the bare form that re-raises).
/// </summary>
public class ExprNodeD : ElementBase2
{
  public ExprNodeD(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Raise; }
  }

  public ExpressionNode Exception { get; set; }

  /// <summary>The same as Exception, as the checks name it.</summary>
  public ExpressionNode Expression { get { return Exception; } set { Exception = value; } }
}

/// <summary>
/// case Selector of branches else ElseStatement end.
/// </summary>
public partial class ExprNodeF : ElementBase2
{
  private readonly List<CaseBranch> branches = new List<CaseBranch>();

  public ExprNodeF(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Case; }
  }

  public ExpressionNode Selector { get; set; }
  public ElementBase2 ElseStatement { get; set; }

  /// <summary>The same as Selector, as the parser names it.</summary>
  public ExpressionNode Right { get { return Selector; } set { Selector = value; } }

  /// <summary>The same as ElseStatement, as the parser names it.</summary>
  public ElementBase2 ElseBlock { get { return ElseStatement; } set { ElseStatement = value; } }
  /// <summary>The same as ElseStatement, as the aspect host (CompilerHost.BuildCase) names it.</summary>
  public ElementBase2 ElseCode { get { return ElseStatement; } set { ElseStatement = value; } }

  public int Count
  {
    get { return branches.Count; }
  }

  public CaseBranch this[int index]
  {
    get { return branches[index]; }
  }

  /// <summary>Appends a new branch and returns it.</summary>
  public CaseBranch Add()
  {
    CaseBranch branch = new CaseBranch();
    branches.Add(branch);
    return branch;
  }
}

/// <summary>
/// One branch of a case statement: its labels (a value, or a range Low..High) and its statement.
/// </summary>
public class CaseBranch
{
  private readonly List<CaseClause> clauses = new List<CaseClause>();

  public ElementBase2 Body { get; set; }
  /// <summary>The same as Body, as the aspect host (CompilerHost.BuildCase) names it.</summary>
  public ElementBase2 Code { get { return Body; } set { Body = value; } }

  public int Count
  {
    get { return clauses.Count; }
  }

  public CaseClause this[int index]
  {
    get { return clauses[index]; }
  }

  /// <summary>Appends a new label and returns it.</summary>
  public CaseClause Add()
  {
    CaseClause clause = new CaseClause();
    clauses.Add(clause);
    return clause;
  }
}

/// <summary>A case label: a value (Low) or a range Low..High.</summary>
public class CaseClause
{
  public ExpressionNode Low { get; set; }
  public ExpressionNode High { get; set; }

  /// <summary>The same as Low, as the parser names it.</summary>
  public ExpressionNode Lower { get { return Low; } set { Low = value; } }

  /// <summary>The same as High, as the parser names it.</summary>
  public ExpressionNode Upper { get { return High; } set { High = value; } }
}

/// <summary>break: leaves the innermost loop.</summary>
public class BreakStatement : ElementBase2
{
  public BreakStatement(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Break; }
  }
}

/// <summary>continue: starts the innermost loop's next round.</summary>
public class ContinueStatement : ElementBase2
{
  public ContinueStatement(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Continue; }
  }
}

/// <summary>yield Value: an iterator's next item.</summary>
public partial class YieldStatement : ElementBase2
{
  public YieldStatement(ElementBase2 parent) : base(parent)
  {
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.Yield; }
  }

  public ExpressionNode Value { get; set; }
}

/// <summary>
/// A local a block declares: its name, its declared type and the wrapper expression that reads it
/// (Declaration, whose Variable is the local itself).
/// </summary>
public partial class LocalDeclaration
{
  public string Name { get; set; }
  public TypeReference DeclaredType { get; set; }
  public ExpressionWrapper Declaration { get; set; }
}

/// <summary>The locals of a block in declaration order.</summary>
public class LocalDeclarationList : List<LocalDeclaration>
{
  /// <summary>Appends a new local and returns it.</summary>
  public LocalDeclaration Add()
  {
    LocalDeclaration local = new LocalDeclaration();
    Add(local);
    return local;
  }
}
