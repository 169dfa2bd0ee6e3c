/*
 * Integer division for OCL 'div', registered as an infix operation over two integers with an
 * integer result.
 */
namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;

  /// <summary>
  /// 'div': operation
  /// Returns the integer division
  /// Requires two operands
  /// </summary>
  public class Ocl_Div : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("div", new IOclType[2] { Support.IntegerType, Support.IntegerType }, Support.IntegerType);
      IsInfix = true;
    }

    public override void Evaluate(IOclOperationParameters __Params)
    {
      try
      {
        // C# integer division truncates toward zero, so -7 div 2 gives -3. A zero divisor's
        // DivideByZeroException is rethrown as an OCL run-time error that carries the expression
        // position.
        Support.MakeNewInteger(__Params.Result, Support.GetAsInteger(__Params.Values[0]) / Support.GetAsInteger(__Params.Values[1]));
      }
      catch (System.DivideByZeroException e)
      {
        throw new EBoldOclRunTimeError($"{__Params.Pos}:Division By Zero", e);
      }
    }
  }
}
