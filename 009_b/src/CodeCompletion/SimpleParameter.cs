namespace CodeCompletion {
  using CoreModel;

  /// <summary>
  /// A named parameter of a synthetic member (the metaclass's "new" entries copy their
  /// constructor's parameters into it; GetMetaClass gives its result as one): a result slot with
  /// a name. The upper-case name is MemberID, as the code model keys names.
  /// </summary>
  public class SimpleParameter : MethodResult {
    private string name;

    public SimpleParameter(Member owner, string name, TypeReference type) : base(type, owner) {
      this.name = name;
    }
    public override string Name {
      get { return name; }
    }
    public override string MemberID {
      get { return name == null ? "" : name.ToUpperInvariant(); }
    }
  }
}
