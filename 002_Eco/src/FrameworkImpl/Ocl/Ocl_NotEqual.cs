namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// '&lt;&gt;': operation
  /// compares if two values are not equal
  /// requires two operands
  /// Note: Overrides all other equals method
  /// </summary>
  public class Ocl_NotEqual : Ocl_AbstractCompare
  {
    protected override void Init()
    {
      this.InternalInit("<>", new IOclType[2], OclResultTypeDeduceMethod.Boolean_TypesMustShareDomain);
      IsInfix = true;
    }

    /// <summary>
    /// Always the exact negation of '=', including for nulls, which means null &lt;&gt; x is true
    /// when x is not null.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, !this.CompareEquals(__Params));
    }
  }
}
