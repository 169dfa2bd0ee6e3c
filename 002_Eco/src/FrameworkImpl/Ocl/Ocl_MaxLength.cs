namespace Eco.FrameworkImpl.Ocl
{
  using Eco.Ocl.Support;
  using Eco.ObjectRepresentation;
  using Eco.UmlRt;

  /// <summary>
  /// 'maxLength': operation
  /// returns the max length of a string attribute
  /// Returns MAX_VALUE if max length not given, or if not a string.
  /// Requires one operand
  /// </summary>
  [EcoOclOperationResourcedHelpAttribute("Eco.Internal.BoldOclConst:OclHelpMaxLength")]
  public class Ocl_MaxLength : OclOperationBase
  {
    protected override void Init()
    {
      this.InternalInit("maxLength", new IOclType[1] { Support.StringType}, Support.IntegerType);
    }

    /// <summary>
    /// Only a property of an attribute has a length. Any other value reports int.MaxValue.
    /// </summary>
    public override void Evaluate(IOclOperationParameters __Params)
    {
      IProperty el;
      int MaxLength = int.MaxValue;
      if (__Params.Values[0].Element is IProperty)
      {
        el = __Params.Values[0].Element as IProperty;
        if (el.StructuralFeature is IAttribute)
        {
          MaxLength = (el.StructuralFeature as IAttribute).Length;
        }
      }
      Support.MakeNewInteger(__Params.Result, MaxLength);
    }
  }
}
