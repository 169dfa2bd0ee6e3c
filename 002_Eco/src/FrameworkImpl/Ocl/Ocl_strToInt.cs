namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.Services;
  using Eco.Support;
  using Eco.UmlRt;

  /// <summary>
  /// 'strToInt': operation
  /// Tests if the operand string can be converted to an integer and returns either that integer or 0
  /// Requires One operand
  /// </summary>

  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpstrToInt")] 
  public class Ocl_strToInt : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("strToInt", new IOclType[1] { Support.StringType }, Support.IntegerType);
    }

    /// <summary>
    /// Strings that cannot be parsed give 0, so "0" and "abc" both produce 0.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewInteger(__Params.Result, EcoSupport.StrToIntDef(Support.GetAsString(__Params.Values[0]),0));
    }
  }
}
