/*
 * Holds the three things that place a code element: the element itself, the type that declares it,
 * and the method symbol it belongs to. Each is set by the constructor and can be replaced later
 * through its property, and none is checked for null.
 */
namespace CodeCompletion {

  class MemberContext {
    private ICodeElement element;
    private CoreModel.TypeReference declaringType;
    private CoreModel.MethodSymbol member;

    public MemberContext(ICodeElement codeElement, CoreModel.TypeReference ownerType, CoreModel.MethodSymbol contextMember) {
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

    public CoreModel.TypeReference DeclaringType {
      get {
        return this.declaringType;
      }
      set {
        this.declaringType = value;
      }
    }

    public CoreModel.MethodSymbol Member {
      get {
        return this.member;
      }
      set {
        this.member = value;
      }
    }
  }
}
