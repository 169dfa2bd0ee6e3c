namespace CodeCompletion {
  using ParseTree;
  using CoreModel;

  // The state the deferred types of DeferredTypes.cs keep, and how
  // they resolve it.

  public partial class DeferredOrdinalType {
    private IReturnReference reference;
    private bool isResolved;

    /// <summary>
    /// Resolves the stored type reference once, in the document the type was made for, and
    /// takes the ordinal type and bounds of the type it names; an unresolved name leaves them
    /// unset.
    /// </summary>
    private void Resolve() {
      isResolved = true;
      TypeReference type = ((CodeCompletionProvider)Resolver).FindType(null, null, SourceElement as CodeDocument, reference);
      if (type == null) return;
      OrdinalType = type.SubType != null ? type.SubType : type;
      LowValue = type.Low;
      HighValue = type.High;
    }
  }

  public partial class ExpressionTypeLink {
    private ExpressionNode expression;

    /// <summary>The type of the stored expression, which is what the link stands for.</summary>
    public override TypeReference LinkTarget {
      get { return Resolver.GetArgumentType(null, expression); }
    }
  }
}
