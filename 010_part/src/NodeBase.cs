/*
 * Declares tree-node holder classes and a flow-analysis state. Each node overrides Kind with its
 * own NodeKind2 value and passes its parent to the base constructor, while its properties only
 * store and return fields. StatementBlock keeps an ordered list of ArgumentItem entries with an
 * access mode and an owner. FlowState is a bit set with a second BitSetBuilder beside it. It can
 * be cloned and merged, either as a union or as an intersection.
 */
using System.Collections.Generic;
using CoreModel;
using CodeModel;
using Core;

/// <summary>
/// The item list is created in the constructor, so Add, Count and the indexer work on a new block.
/// Items can only be read by index, removed by index or cleared.
/// </summary>
public class StatementBlock : NodeBase
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.StatementBlock; }
  }

  private bool isEnabled;
  public bool IsEnabled
  {
    get { return isEnabled; }
    set { isEnabled = value; }
  }

  private List<ArgumentItem> items;

  public void Add(ArgumentItem item)
  {
    items.Add(item);
  }

  public void Clear()
  {
    items.Clear();
  }

  public void RemoveAt(int index)
  {
    items.RemoveAt(index);
  }

  public int Count
  {
    get { return items.Count; }
  }

  [System.Runtime.CompilerServices.IndexerName("Item")]
  public ArgumentItem this[int index]
  {
    get { return items[index]; }
  }

  private AccessMode mode;
  public AccessMode Mode
  {
    get
    {
      return mode;
    }
    set
    {
      mode = value;
    }
  }

  private ElementBase2 owner;
  public ElementBase2 Owner
  {
    get
    {
      return owner;
    }
    set
    {
      owner = value;
    }
  }

  /// <summary>
  /// Using and Locking are aliases that share the values of Fixed and Variable, 1 and 2.
  /// Comparisons therefore cannot tell them apart, and a switch cannot list both an alias and its
  /// original as cases.
  /// </summary>
  public enum AccessMode
  {
    Empty,
    Fixed,
    Variable,
    // the statements the parser builds: with (Empty), using and locking (one resource variable)
    Using = Fixed,
    Locking = Variable
  }

  public StatementBlock(ElementBase2 parent) : base(parent)
  {
    items = new List<ArgumentItem>();
  }
}

/// <summary>
/// Holds a symbol and two elements, all null until they are set.
/// </summary>
public class PairNode : NodeBase
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.PairNode; }
  }

  private Symbol2 symbol;
  public Symbol2 Symbol
  {
    get
    {
      return symbol;
    }
    set
    {
      symbol = value;
    }
  }

  private ElementBase2 first;
  public ElementBase2 First
  {
    get
    {
      return first;
    }
    set
    {
      first = value;
    }
  }

  private ElementBase2 second;
  public ElementBase2 Second
  {
    get
    {
      return second;
    }
    set
    {
      second = value;
    }
  }

  public PairNode(ElementBase2 parent) : base(parent)
  {
    ; 
  }
}

public class StateExpression : Operand
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.StateExpression; }
  }

  private ExpressionNode value;
  public ExpressionNode Value
  {
    get
    {
      return value;
    }
    set
    {
      this.value = value;
    }
  }

  /// <summary>
  /// States is created eagerly and has no setter, so it is never null and callers change it in
  /// place.
  /// </summary>
  private SourcePosition states = new SourcePosition();
  public SourcePosition States
  {
    get { return states; }
  }
    
  public StateExpression(ElementBase2 parent) : base(parent)
  {
    ;
  }
}

public abstract class Operand : NodeBase
{
  protected Operand(ElementBase2 parent) : base(parent)
  {
    ;
  }
}

public class WrappedOperand : Operand
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.WrappedOperand; }
  }

  private ExpressionNode value;
  public ExpressionNode Value
  {
    get
    {
      return value;
    }
    set
    {
      this.value = value;
    }
  }

  public WrappedOperand(ElementBase2 parent) : base(parent)
  {
    ;
  }
}

/// <summary>
/// Holds the parts of a conditional. Every field is null or false until assigned, since the
/// constructor sets nothing.
/// </summary>
public class ConditionalNode : Operand
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.ConditionalNode; }
  }

  private bool isSimple;
  private ExpressionNode left;
  private ExpressionNode condition;
  private ExpressionNode right;
  private ArgumentItem body;
  private ExpressionNode result;

  public ConditionalNode(ElementBase2 parent) : base(parent)
  {
    ;
  }

  public ExpressionNode Left
  {
    get
    {
      return left;
    }
    set
    {
      left = value;
    }
  }

  public ExpressionNode Right
  {
    get
    {
      return right;
    }
    set
    {
      right = value;
    }
  }

  public ExpressionNode Result
  {
    get
    {
      return result;
    }
    set
    {
      result = value;
    } 
  }

  public bool IsSimple
  {
    get
    {
      return isSimple;
    }
    set
    {
      isSimple = value;
    }
  }

  public ExpressionNode Condition
  {
    get
    {
      return condition;
    }
    set
    {
      condition = value;
    }
  }

  public ArgumentItem Body
  {
    get
    {
      return body;
    }
    set
    {
      body = value;
    }
  }
}

public class NegatedConditional : ConditionalNode
{
  public override NodeKind2 Kind
  {
    get { return NodeKind2.NegatedConditional; }
  }

  public NegatedConditional(ElementBase2 parent) : base(parent)
  {
    ;
  }

  /// <summary>
  /// Guard is another name for the inherited Condition and uses the same storage.
  /// </summary>
  public ExpressionNode Guard
  {
    get
    {
      return Condition;
    }
    set
    {
      Condition = value;
    }
  }

  private bool isNegated;
  public bool IsNegated
  {
    get
    {
      return isNegated;
    }
    set
    {
      isNegated = value;
    }
  }

  private ExpressionNode alternative;
  public ExpressionNode Alternative
  {
    get
    {
      return alternative;  
    }
    set
    {
      alternative = value;
    }
  }

  private ArgumentItem tail;
  public ArgumentItem Tail
  {
    get
    {
      return tail;
    }
    set
    {
      tail = value;
    }
  }
}

public class ScopedContext : ElementBase2
{
  private LeafContext scope;

  public ScopedContext(ElementBase2 parent) : base(parent)
  {
    ;
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.ScopedContext; }
  }

  public LeafContext Scope
  {
    get
    {
      return scope;
    }
    set
    {
      scope = value;
    }
  }
}

public class LeafContext : ElementBase2
{
  public LeafContext(ElementBase2 parent) : base(parent)
  {
    ;
  }

  public override NodeKind2 Kind
  {
    get { return NodeKind2.LeafContext; }
  }
}

/// <summary>
/// The inherited bit words and the separate bits builder are two distinct sets. Merge and CopyFrom
/// handle them differently.
/// </summary>
class FlowState : BitSetBuilder
{
  private BitSetBuilder bits;
  private BuildState condition;
  private bool unreachable;
  private bool isUnion;

  public BitSetBuilder Bits
  {
    get
    {
      return bits;
    }
  }

  public BuildState Condition
  {
    get
    {
      return condition;
    }
    set
    {
      condition = value;
    }
  }

  public bool Unreachable
  {
    get
    {
      return unreachable;
    }
    set
    {
      unreachable = value;
    }
  }

  public bool IsUnion
  {
    get
    {
      return isUnion;
    }
  }
    
  /// <summary>
  /// Copies the state through base(source), gives bits its own BitSetBuilder built from the
  /// source's, and shares the Condition reference. isUnion can only be set here, from the source.
  /// </summary>
  public FlowState(FlowState source) : base(source)
  {
    Unreachable = source.unreachable;
    bits = new BitSetBuilder(source.bits);
    Condition = source.Condition;
    isUnion = source.IsUnion;
  }

  public FlowState Clone()
  {
    return new FlowState(this);
  }

  /// <summary>
  /// Only the copy receives the new condition, and the source keeps its own.
  /// </summary>
  public FlowState CloneWithCondition(BuildState newCondition)
  {
    FlowState copy = new FlowState(this);
    copy.Condition = newCondition;
    return copy;
  }

  /// <summary>
  /// In union mode, each word is ORed with the other state's word; otherwise it is ANDed. For
  /// example, 1100 and 1010 give 1110 when ORed and 1000 when ANDed. The loop runs over the other
  /// state's word count. In the intersection case the bits builder still gains the other's bits.
  /// </summary>
  public void Merge(FlowState other)
  {
    if(isUnion)
    {
      for(int i = other.Words.Length - 1; i >= 0; i--)
      {
        Words[i] |= other.Words[i];
      }
    }
    else
    {
      for (int i = other.Words.Length - 1; i >= 0; i--)
      {
        Words[i] &= other.Words[i];
      }
      bits.Include(other.bits);
    }
  }

  /// <summary>
  /// Copies the inherited words, clears unreachable, and adds the other's bits to this one's
  /// instead of replacing them. Condition is left unchanged.
  /// </summary>
  public void CopyFrom(FlowState other)
  {
    base.CopyFrom(other);
    unreachable = false;
    bits.Include(other.bits);
  }

  /// <summary>
  /// Formats as base words, "/", bits, " Unreach:" with the flag, then the condition.
  /// </summary>
  public override string ToString()
  {
    return base.ToString() + "/" + bits.ToString() + " Unreach:" + unreachable + " " + Condition;
  }
}
