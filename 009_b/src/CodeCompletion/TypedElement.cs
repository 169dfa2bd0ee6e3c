namespace CodeCompletion {
  using CoreModel;

  /// <summary>
  /// An element of the code model that belongs to a type (AnnotatedElement is one): the type it
  /// was made for is its Parent.
  /// </summary>
  public class TypedElement {
    private TypeReference fParent;

    public TypedElement(TypeReference aParent) {
      fParent = aParent;
    }

    public TypeReference Parent {
      get { return fParent; }
    }
  }
}
