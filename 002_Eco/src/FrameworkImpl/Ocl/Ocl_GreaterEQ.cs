namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// '&gt;=': operation
  /// Returns if an operand is greater than, or equal to, the other
  /// Requires two operands
  /// </summary>
  public class Ocl_GreaterEQ : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit(">=", new IOclType[2], Support.BooleanType);
      IsInfix = true;
    }

    /// <summary>
    /// A null on either side gives false. The result is the CompareNodes sign tested with &gt;= 0.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      if (__Params.Values[0].Element != null && __Params.Values[1].Element != null)
      {
        Support.MakeNewBoolean(__Params.Result, SymbolImplementationUtils.CompareNodes(__Params, Support) >= 0); //GompareNodes always looks at the OclValue (i.e. __Params.Values[0] and __Params.Values[1]
      }
      else
      {
        Support.MakeNewBoolean(__Params.Result, false);
      }
    }
  }
}
