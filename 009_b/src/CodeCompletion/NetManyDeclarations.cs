namespace CodeCompletion {
  using CoreModel;

  /// <summary>
  /// The "Instance" property of a metaclass view (NetMetaClassTypeDeclaration): GetMembers lists
  /// it and a lookup of INSTANCE finds its reader, OtherDeclaration, a static method of the
  /// metaclass that gives an instance of the class the metaclass is for.
  /// </summary>
  public class NetManyDeclarations {
    private NetMetaClassTypeDeclaration owner;
    private CodeCompletionProvider provider;
    private MethodSymbol otherDeclaration;

    public NetManyDeclarations(NetMetaClassTypeDeclaration owner, CodeCompletionProvider provider) {
      this.owner = owner;
      this.provider = provider;
    }
    public MethodSymbol OtherDeclaration {
      get {
        if (otherDeclaration == null) {
          otherDeclaration = new MethodSymbol();
          otherDeclaration.Name = "Instance";
          otherDeclaration.DeclaringType = owner;
          otherDeclaration.IsStatic = true;
          otherDeclaration.Result = new ParameterSymbol("Result", owner.IsMetaClassFor);
        }
        return otherDeclaration;
      }
    }
  }
}
