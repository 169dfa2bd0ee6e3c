namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// &lt;: operation
  /// Compares if the left operand is less than the right operand
  /// Requires two operands
  /// Supported types are integer or String. Also works for both if they are aValue1 and sValue1 or not null.
  /// </summary>
  public class Ocl_Less : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("<", new IOclType[2], Support.BooleanType);
      IsInfix = true;
    }

    /// <summary>
    /// A null on either side makes the result false rather than an error.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      // Both sides must be non-null, and ordering is decided by the CompareNodes sign.
      if (__Params.Values[0].Element != null && __Params.Values[1].Element != null)
      {
        Support.MakeNewBoolean(__Params.Result, SymbolImplementationUtils.CompareNodes(__Params, Support) < 0);//GompareNodes always looks at the OclValue (i.e. __Params.Values[0] and __Params.Values[1]
      }
      else
      {
        Support.MakeNewBoolean(__Params.Result, false);
      }
  }
  }
}
