namespace ڄ
{
  public class GenericArity : ڎ
  {
    private int value;
    public int Value => value;
    public override bool HasMethodScope => true;
    public override ᄙ Kind => ᄙ.ᓾ;
    /// <summary>
    /// Invariant culture keeps the name machine-independent: arity 2 always reads "2".
    /// </summary>
    public override string FullName => value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
    public GenericArity(OverloadResolver resolver, int value) : base(null, resolver) => this.value = value;
  }
}
