namespace CodeCompletion
{
  public partial class MethodElement
  {
    // The method's attributes once resolved (EnsureAttributesResolved); null before.
    private CoreModel.AttributeSet resolvedAttributes;
  }
}
