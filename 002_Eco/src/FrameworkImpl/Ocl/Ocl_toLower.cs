namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'toLower': operation
  /// Returns the string as lowercase
  /// Requires one operand
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelptoLower")]
  public class Ocl_toLower : OclPsOperationBase
  {
    /// <summary>
    /// Evaluation is inherited and throws, so this works only inside database-translated
    /// expressions.
    /// </summary>
    protected override void Init()
    {
      this.InternalInit("toLower", new IOclType[1] { Support.StringType }, Support.StringType);
    }
  }
}
