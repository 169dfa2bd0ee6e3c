/*
 * Implements OCL 'concat', joining two string operands into one string result.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'concat': operation
  /// Concatenates two string to one
  /// Requires two operands
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpconcat")]
  public class Ocl_concat : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("concat", new IOclType[2] { Support.StringType, Support.StringType }, Support.StringType);
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Both operands are read with GetAsString and joined left then right with no separator, so
      // 'ab' concat 'cd' gives 'abcd'.
      Support.MakeNewString(__Params.Result, Support.GetAsString(__Params.Values[0]) + Support.GetAsString(__Params.Values[1]));
    }
  }
}
