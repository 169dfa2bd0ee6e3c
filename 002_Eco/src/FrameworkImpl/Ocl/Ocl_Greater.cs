namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// &gt;: operation
  /// Compares if the left operand is greater then the right operand
  /// Requires two operands both with same datatype. Supported java-datatypes are integer or String.
  /// </summary>
  public class Ocl_Greater : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit(">", new IOclType[2], Support.BooleanType);
      IsInfix = true;
    }

    /// <summary>
    /// A null on either side gives false, so x &gt; null and null &gt; x are both false.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      if (__Params.Values[0].Element != null && __Params.Values[1].Element != null)
      {
        Support.MakeNewBoolean(__Params.Result, SymbolImplementationUtils.CompareNodes(__Params, Support) > 0); //GompareNodes always looks at the OclValue (i.e. __Params.Values[0] and __Params.Values[1]
      }
      else
      {
        Support.MakeNewBoolean(__Params.Result, false);
      }
    }
  }
}
