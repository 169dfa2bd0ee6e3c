namespace App.Codegen;

/// <summary>
/// The state of one method body while it is emitted: the builder the instructions go to and the
/// stack depth, whose peak becomes the method's max stack.
/// </summary>
public partial class EmitContext {
  public IStackBuilder Builder { get; set; }

  /// <summary>The project the method belongs to: its validator answers types, conversions and messages.</summary>
  public CoreModel.ValidatorBase Resolver { get; set; }

  /// <summary>The module's emitter: the back end's handles of types, methods and fields.</summary>
  internal ModuleEmitter Module { get; set; }

  /// <summary>The method whose body is emitted (its locals and temporaries).</summary>
  public CoreModel.MethodDefinition Scope { get; set; }

  /// <summary>The method emitted, as the scope its locals and expression types are read in (the same as Scope).</summary>
  public CoreModel.MethodDefinition Locals { get { return Scope; } }

  /// <summary>A branch has been emitted into the body.</summary>
  public bool HasBranches { get; set; }
  /// <summary>MainCode's and Emitter's name for HasBranches.</summary>
  public bool HasPendingBranch { get { return HasBranches; } set { HasBranches = value; } }
  /// <summary>ILMethods' name for HasBranches.</summary>
  public bool NeedsLabels { get { return HasBranches; } set { HasBranches = value; } }

  /// <summary>Range checks are emitted ({$R+}).</summary>
  public bool CheckRanges { get; set; }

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
