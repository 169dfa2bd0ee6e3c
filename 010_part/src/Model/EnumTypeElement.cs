/*
 * Models an enum as a class symbol with a stored flags setting and a value range taken from its
 * elements.
 */
namespace CoreModel
{
  public partial class EnumTypeElement : ClassSymbol
  {
    private bool isFlags;
    public EnumTypeElement(object owner, ValidatorBase validator) : base(owner, validator)
    {
    }

    public bool IsFlags
    {
      get => isFlags;
      set => isFlags = value;
    }

    public override bool IsEnumFlags => isFlags;
    public override bool IsEnum => true;
    /// <summary>
    /// Casting to nullable long makes an empty element list yield null instead of throwing, so the
    /// base bound is used.
    /// </summary>
    public override long Low => System.Linq.Enumerable.Min(Elements, e => (long?)e.Value.AsInt64) ?? base.Low;
    public override long High => System.Linq.Enumerable.Max(Elements, e => (long?)e.Value.AsInt64) ?? base.High;
  }
}
