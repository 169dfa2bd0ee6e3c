using CoreModel;
using CodeModel;

/// <summary>
/// Walks an expression tree. Each VisitXValue gets one kind of node and returns the node that takes
/// its place; the defaults visit the node's operands (storing what comes back) and return the node
/// itself. Subclasses override the kinds they look at or replace.
/// </summary>
public abstract class ValueVisitor
{
  public virtual ExpressionNode VisitValue(ExpressionNode value)
  {
    switch (value)
    {
      case null: return null;
      case Prirara.Compiler.NullExpression self: return VisitSelfValue(self);
      case ConstantHandle local: return VisitLocalValue(local);
      case ArgumentLoad parameter: return VisitParamValue(parameter);
      case ExpressionWrapper with: return VisitWithValue(with);
      case DefaultValueNode result: return VisitResultValue(result);
      case ConstantNode anonymousParameter: return VisitAnonymousParameterValue(anonymousParameter);
      case AnonymousFieldValue anonymousField: return VisitAnonymousFieldValue(anonymousField);
      case CodeModel.TypeSymbol anonymousMethod: return VisitAnonymousMethodValue(anonymousMethod);
      case MethodCallNode procPtr: return VisitProcPtrValue(procPtr);
      case CallNode call: return VisitProcValue(call);
      case ParamRefNode field: return VisitFieldValue(field);
      case FieldAccessExpression staticField: return VisitStaticValue(staticField);
      default:
        VisitOperands(value);
        return value;
    }
  }

  protected virtual ExpressionNode VisitSelfValue(Prirara.Compiler.NullExpression value) { return value; }
  protected virtual ExpressionNode VisitLocalValue(ConstantHandle value) { return value; }
  protected virtual ExpressionNode VisitParamValue(ArgumentLoad value) { return value; }
  protected virtual ExpressionNode VisitWithValue(ExpressionWrapper value) { return value; }
  protected virtual ExpressionNode VisitResultValue(DefaultValueNode value) { return value; }
  protected virtual ExpressionNode VisitAnonymousParameterValue(ConstantNode value) { return value; }
  protected virtual ExpressionNode VisitAnonymousFieldValue(AnonymousFieldValue value) { return value; }

  /// <summary>An anonymous method is a value of its own; its body is not walked from here.</summary>
  protected virtual ExpressionNode VisitAnonymousMethodValue(CodeModel.TypeSymbol value) { return value; }

  protected virtual ExpressionNode VisitProcPtrValue(MethodCallNode value)
  {
    value.Target = VisitValue(value.Target);
    return value;
  }

  protected virtual ExpressionNode VisitProcValue(CallNode value)
  {
    value.Self = VisitValue(value.Self);
    for (int i = 0; i < value.Arguments.Count; i++)
      value.Arguments[i].Value = VisitValue(value.Arguments[i].Value);
    return value;
  }

  protected virtual ExpressionNode VisitFieldValue(ParamRefNode value)
  {
    value.Instance = VisitValue(value.Instance);
    return value;
  }

  protected virtual ExpressionNode VisitStaticValue(FieldAccessExpression value) { return value; }

  /// <summary>Visits the operands of the other composite nodes in place.</summary>
  private void VisitOperands(ExpressionNode value)
  {
    switch (value)
    {
      case BinaryNode binary:
        binary.Left = VisitValue(binary.Left);
        binary.Right = VisitValue(binary.Right);
        break;
      case UnaryNode unary:
        unary.Operand = VisitValue(unary.Operand);
        break;
      case ConditionalExpression conditional:
        conditional.Condition = VisitValue(conditional.Condition);
        conditional.WhenTrue = VisitValue(conditional.WhenTrue);
        conditional.WhenFalse = VisitValue(conditional.WhenFalse);
        break;
      case ArrayExpression array:
        for (int i = 0; i < array.Count; i++)
          array[i] = VisitValue(array[i]);
        break;
      case CompositeValue composite:
        for (int i = 0; i < composite.Items.Count; i++)
          composite.Items[i].Value = VisitValue(composite.Items[i].Value);
        break;
      case ArgumentsNode indexed:
        indexed.ArrayOperand = VisitValue(indexed.ArrayOperand);
        for (int i = 0; i < indexed.Count; i++)
          indexed[i] = VisitValue(indexed[i]);
        break;
      case ParenthesizedNode parenthesized:
        parenthesized.Inner = VisitValue(parenthesized.Inner);
        break;
      case AssignmentTarget target:
        target.Expression = VisitValue(target.Expression);
        break;
      case AssignOpNode assign:
        assign.Target = VisitValue(assign.Target);
        assign.Value = VisitValue(assign.Value);
        break;
      case ConstNode addressOf:
        addressOf.Operand = VisitValue(addressOf.Operand);
        break;
      case AddressOfExpression dereference:
        dereference.Operand = VisitValue(dereference.Operand);
        break;
      case ByRefArgument byRef:
        byRef.Inner = VisitValue(byRef.Inner);
        break;
      case TypeOfExpression unquote:
        unquote.Expression = VisitValue(unquote.Expression);
        break;
      case CoreModel.BinaryExpression range:
        range.Left = VisitValue(range.Left);
        range.Right = VisitValue(range.Right);
        break;
      case Prirara.Compiler.BinaryExpression pair:
        pair.Left = VisitValue(pair.Left);
        pair.Right = VisitValue(pair.Right);
        break;
      case Prirara.Compiler.ConditionalExpression2 chained:
        chained.Condition = VisitValue(chained.Condition);
        chained.WhenTrue = VisitValue(chained.WhenTrue);
        chained.WhenFalse = VisitValue(chained.WhenFalse);
        break;
      case Prirara.Compiler.CastExpression cast:
        cast.Operand = VisitValue(cast.Operand);
        break;
      case Prirara.Compiler.MemberAccessExpression inSet:
        inSet.Target = VisitValue(inSet.Target);
        if (inSet.Member != null)
          for (int i = 0; i < inSet.Member.Count; i++)
            inSet.Member[i] = VisitValue(inSet.Member[i]);
        break;
      case Prirara.Compiler.TypedExpression typed:
        typed.Expression = VisitValue(typed.Expression);
        break;
    }
  }
}

/// <summary>
/// Walks the statements of a body and, when visitValues is set, the expressions in them. Each
/// VisitX returns the statement that takes the visited one's place (Visit stores it back); the
/// defaults visit the parts and return the statement itself.
/// </summary>
public abstract class ExpressionRewriter : ValueVisitor
{
  private readonly bool visitValues;

  protected ExpressionRewriter(bool visitValues)
  {
    this.visitValues = visitValues;
  }

  public override ExpressionNode VisitValue(ExpressionNode value)
  {
    if (!visitValues)
      return value;
    return base.VisitValue(value);
  }

  public virtual ElementBase2 Visit(ElementBase2 statement)
  {
    switch (statement)
    {
      case null: return null;
      case BlockNode2 block: return VisitBegin(block);
      case AssignNode assignment: return VisitAssignment(assignment);
      case ReferenceTemp exit: return VisitExit(exit);
      case ExprNodeC ifStatement: return VisitIf(ifStatement);
      case StatementBlock with: return VisitWith(with);
      case NegatedConditional forIn: return VisitForIn(forIn);
      case ConditionalNode forLoop: return VisitFor(forLoop);
      case StateExpression repeat: return VisitRepeat(repeat);
      case WrappedOperand whileLoop: return VisitWhile(whileLoop);
      case PairNode tryStatement:
        VisitTry(tryStatement);
        return tryStatement;
      case ExceptItem handler: return VisitExceptItem(handler);
      case ExprNodeD raise:
        raise.Exception = VisitValue(raise.Exception);
        return raise;
      case ExprNodeF caseStatement:
        VisitCase(caseStatement);
        return caseStatement;
      case BreakStatement breakStatement: return VisitBreak(breakStatement);
      case ContinueStatement continueStatement: return VisitContinue(continueStatement);
      case YieldStatement yieldStatement: return VisitYield(yieldStatement);
      default: return statement;
    }
  }

  public virtual ElementBase2 VisitBegin(BlockNode2 block)
  {
    for (int i = 0; i < block.Count; i++)
      block[i] = Visit(block[i]);
    return block;
  }

  public virtual ElementBase2 VisitAssignment(AssignNode assignment)
  {
    assignment.Target = VisitValue(assignment.Target);
    assignment.Value = VisitValue(assignment.Value);
    return assignment;
  }

  public virtual ElementBase2 VisitExit(ReferenceTemp exit)
  {
    exit.Value = VisitValue(exit.Value);
    return exit;
  }

  public virtual ElementBase2 VisitIf(ExprNodeC ifStatement)
  {
    ifStatement.Condition = VisitValue(ifStatement.Condition);
    ifStatement.ThenStatement = Visit(ifStatement.ThenStatement);
    ifStatement.ElseStatement = Visit(ifStatement.ElseStatement);
    return ifStatement;
  }

  public virtual ElementBase2 VisitWith(StatementBlock with)
  {
    for (int i = 0; i < with.Count; i++)
      with[i].Value = VisitValue(with[i].Value);
    with.Statement = Visit(with.Statement);
    return with;
  }

  public virtual ElementBase2 VisitFor(ConditionalNode forLoop)
  {
    forLoop.Left = VisitValue(forLoop.Left);
    forLoop.Right = VisitValue(forLoop.Right);
    forLoop.Condition = VisitValue(forLoop.Condition);
    forLoop.Result = VisitValue(forLoop.Result);
    forLoop.Statement = Visit(forLoop.Statement);
    return forLoop;
  }

  public virtual ElementBase2 VisitForIn(NegatedConditional forIn)
  {
    forIn.Alternative = VisitValue(forIn.Alternative);
    return VisitFor(forIn);
  }

  public virtual ElementBase2 VisitRepeat(StateExpression repeat)
  {
    repeat.Statement = Visit(repeat.Statement);
    repeat.Value = VisitValue(repeat.Value);
    return repeat;
  }

  public virtual ElementBase2 VisitWhile(WrappedOperand whileLoop)
  {
    whileLoop.Value = VisitValue(whileLoop.Value);
    whileLoop.Statement = Visit(whileLoop.Statement);
    return whileLoop;
  }

  public virtual ExceptItem VisitExceptItem(ExceptItem handler)
  {
    handler.Value = VisitValue(handler.Value);
    handler.Statement = Visit(handler.Statement);
    return handler;
  }

  public virtual ElementBase2 VisitBreak(BreakStatement statement)
  {
    return statement;
  }

  public virtual ElementBase2 VisitContinue(ContinueStatement statement)
  {
    return statement;
  }

  public virtual ElementBase2 VisitYield(YieldStatement statement)
  {
    statement.Value = VisitValue(statement.Value);
    return statement;
  }

  /// <summary>A case statement: its selector, its labels, its branches and its else part.</summary>
  private void VisitCase(ExprNodeF caseStatement)
  {
    caseStatement.Selector = VisitValue(caseStatement.Selector);
    for (int i = 0; i < caseStatement.Count; i++)
    {
      CaseBranch branch = caseStatement[i];
      for (int j = 0; j < branch.Count; j++)
      {
        branch[j].Low = VisitValue(branch[j].Low);
        branch[j].High = VisitValue(branch[j].High);
      }
      branch.Body = Visit(branch.Body);
    }
    caseStatement.ElseStatement = Visit(caseStatement.ElseStatement);
  }

  /// <summary>A try statement: its block, its handlers and its finally blocks.</summary>
  private void VisitTry(PairNode tryStatement)
  {
    tryStatement.Statement = Visit(tryStatement.Statement);
    if (tryStatement.Symbol != null)
      for (int i = 0; i < tryStatement.Symbol.Count; i++)
        tryStatement.Symbol[i] = VisitExceptItem(tryStatement.Symbol[i]);
    tryStatement.First = Visit(tryStatement.First);
    tryStatement.Second = Visit(tryStatement.Second);
  }
}
