namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'mod': operation
  /// Returns the remainder of the integer division
  /// Requires two operands
  /// </summary>
  public class Ocl_Mod : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("mod", new IOclType[2] { Support.IntegerType, Support.IntegerType }, Support.IntegerType);
      IsInfix = true;
    }

    /// <summary>
    /// The remainder takes the sign of the dividend, for example -7 mod 3 = -1. A zero divisor is
    /// not caught here.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewInteger(__Params.Result, Support.GetAsInteger(__Params.Values[0]) % Support.GetAsInteger(__Params.Values[1]));
    }
  }
}
