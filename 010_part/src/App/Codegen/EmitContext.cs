namespace App.Codegen;

/// <summary>
/// The state of one method body while it is emitted: the builder the instructions go to and the
/// stack depth, whose peak becomes the method's max stack.
/// </summary>
public partial class EmitContext {
  public IStackBuilder Builder { get; set; }

  /// <summary>Arithmetic is emitted in its overflow-checking form ({$Q+}).</summary>
  public bool CheckOverflow { get; set; }

  public int StackDepth { get; private set; }
  public int MaxStack { get; private set; }

  /// <summary>Records that delta slots were pushed (or popped, when negative).</summary>
  public void AdjustStack(int delta) {
    StackDepth += delta;
    if (StackDepth > MaxStack) {
      MaxStack = StackDepth;
    }
  }
}
