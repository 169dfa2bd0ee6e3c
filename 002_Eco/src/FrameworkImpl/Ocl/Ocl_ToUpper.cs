namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'toUpper': operation
  /// Returns the string as uppercase
  /// Requires one operand
  /// </summary>

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpToUpper")]
  public class Ocl_ToUpper : OclPsOperationBase
  {
    /// <summary>
    /// Evaluation is inherited and throws, so this works only inside database-translated
    /// expressions.
    /// </summary>
    protected override void Init()
    {
      this.InternalInit("toUpper", new IOclType[1] { Support.StringType }, Support.StringType);
    }
  }
}
