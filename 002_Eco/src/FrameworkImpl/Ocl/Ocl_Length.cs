namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'length': operation
  /// Returns the length of a string
  /// Requires one operand
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpLength")]
  public class Ocl_Length : OclPsOperationBase
  {
    /// <summary>
    /// Evaluation is inherited and throws, so this works only inside database-translated
    /// expressions.
    /// </summary>
    protected override void Init()
    {
      this.InternalInit("length", new IOclType[1] { Support.StringType }, Support.IntegerType);
    }
  }
}
