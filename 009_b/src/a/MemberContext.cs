namespace a {

  /// <summary>
  /// Mutable holder for the element, declaring type and member that make up a lookup context; every
  /// field can be replaced after construction.
  /// </summary>
  class MemberContext {
    private ICodeElement element;
    private ڄ.TypeReference declaringType;
    private ڄ.MethodSymbol member;

    public MemberContext(ICodeElement codeElement, ڄ.TypeReference ownerType, ڄ.MethodSymbol contextMember) {
      this.element = codeElement;
      this.declaringType = ownerType;
      this.member = contextMember;
    }

    public ICodeElement Element {
      get {
        return this.element;
      }
      set {
        this.element = value;
      }
    }

    public ڄ.TypeReference DeclaringType {
      get {
        return this.declaringType;
      }
      set {
        this.declaringType = value;
      }
    }

    public ڄ.MethodSymbol Member {
      get {
        return this.member;
      }
      set {
        this.member = value;
      }
    }
  }
}
