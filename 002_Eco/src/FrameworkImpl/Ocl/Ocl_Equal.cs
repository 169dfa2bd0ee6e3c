namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// '=' operation
  /// Returns whether two Values are equal or Not
  /// Requires Two operands
  /// Note: Overrides all other equals method
  /// </summary>
  public class Ocl_Equal : Ocl_AbstractCompare
  {
    /// <summary>
    /// The operand types are left open, since '=' accepts any pair.
    /// </summary>
    protected override void Init()
    {
      this.InternalInit("=", new IOclType[2], OclResultTypeDeduceMethod.Boolean_TypesMustShareDomain);
      IsInfix = true;
    }

    /// <summary>
    /// Uses the shared CompareEquals, so null, enum and type-node rules match '&lt;&gt;'.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      Support.MakeNewBoolean(__Params.Result, this.CompareEquals(__Params));
    }
  }
}
