/*
 * Represents a generic arity count as a method-scoped type reference that is created with no
 * owner.
 */
namespace CoreModel
{
  public partial class GenericArity : TypeReference
  {
    private int value;
    public int Value => value;
    public override bool HasMethodScope => true;
    public override TypeKind Kind => TypeKind.GenericArity;
    /// <summary>
    /// Invariant formatting keeps the name independent of the current culture, so an arity of 3
    /// gives "3".
    /// </summary>
    public override string FullName => value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
    public GenericArity(OverloadResolver resolver, int value) : base(null, resolver) => this.value = value;
  }
}
