namespace CompilerCore
{
  using System.Collections.Generic;
  using CoreModel;

  // The values the completion provider gives the overload resolver for what only the code model
  // evaluates (its IsAnonymous, GetAnonymousValueType, GetExtendedTypeNo and
  // IsCompatibleParameter overrides tell them apart by ValueKind).

  /// <summary>
  /// An anonymous method matched against a delegate (FindEventHandler builds one for an event
  /// handler): the method named on a self value, with the name it is shown under.
  /// </summary>
  public class AnonymousMethodValue : MethodCallNode
  {
    public override ValueKind ValueKind { get { return ValueKind.Anonymous; } }

    /// <summary>The instance the method belongs to (the same as Target).</summary>
    public ExpressionNode SelfValue { get { return Target; } set { Target = value; } }
    public string DisplayName { get; set; }
  }

  /// <summary>A type given where its instance is extended (the class an event handler is looked for in).</summary>
  public class ExtendedTypeValue : ExpressionNode
  {
    public ExtendedTypeValue(TypeReference type)
    {
      Type = type;
    }

    public override ValueKind ValueKind { get { return ValueKind.ExtendedTypeExpression; } }
    public TypeReference Type { get; set; }
  }

  /// <summary>What a callable selector names.</summary>
  public enum SelectorKind
  {
    Method,
    CallablePropertyOrFieldOrDelegate,
  }

  /// <summary>A selector that calls a member of the lambda's argument (a method, or a property, field or delegate it calls).</summary>
  public class CallableSelectorValue : ExpressionNode
  {
    public override ValueKind ValueKind { get { return ValueKind.CallableSelectorExpression; } }
    public SelectorKind Kind { get; set; }
  }

  /// <summary>A selector with its own parameter list (Signature), whose anonymous type is made when it is checked.</summary>
  public class ImplicitSelectorValue : ExpressionNode
  {
    public override ValueKind ValueKind { get { return ValueKind.ImplicitSelectorExpression; } }
    public CoreModel.MethodSignature Signature { get; set; }
    public TypeReference AnonymousType { get; set; }
  }

  /// <summary>An explicit conversion of a value to a type.</summary>
  public class ConversionValue : ExpressionNode
  {
    public override ValueKind ValueKind { get { return ValueKind.ConversionExpression; } }
    public ExpressionNode Value { get; set; }
    public TypeReference TargetType { get; set; }
  }

  /// <summary>An inherited call, with the arguments it passes (none for a bare "inherited").</summary>
  public class InheritedValue : ExpressionNode
  {
    private readonly ArgumentList arguments = new ArgumentList();

    public override ValueKind ValueKind { get { return ValueKind.InheritedExpression; } }
    public ArgumentList Arguments { get { return arguments; } }
  }

  /// <summary>A method group named where a delegate is expected; Invocation is the method it stands for.</summary>
  public class MethodGroupValue : ExpressionNode
  {
    public override ValueKind ValueKind { get { return ValueKind.MethodGroup; } }
    public MethodSymbol Invocation { get; set; }
  }
}
