/*
 * Type objects whose contents are settled late: DeferredOrdinalType keeps a return reference and
 * calls Resolve before returning its bounds or subtype, and ExpressionTypeLink keeps an expression
 * node and is marked linked when constructed.
 */
namespace CodeCompletion {
  using ParseTree;
  using CoreModel;

  public partial class DeferredOrdinalType : IntegerSubrangeType {
    public override long Low {
      get {
        // Whichever of Low, High or SubType is read first runs Resolve; later reads skip it while
        // isResolved is true.
        if (!isResolved) Resolve();
        return base.Low;
      }
    }

    public override long High {
      get {
        if (!isResolved) Resolve();
        return base.High;
      }
    }

    public override TypeReference SubType {
      get {
        if (!isResolved) Resolve();
        return base.SubTypeValue;
      }
    }

    public DeferredOrdinalType(CodeDocument document, CodeCompletionProvider provider, IReturnReference node) : base(document, provider, null) {
      reference = node;
    }
  }

  public partial class ExpressionTypeLink : TypeLinkDefinition {
    public override TypeReference LinkTypeNo {
      set {
      }
    }

    public ExpressionTypeLink(CodeDocument document, OverloadResolver provider, ExpressionNode node) : base(document, provider) {
      expression = node;
      base.IsLinked = true;
    }
  }

}
