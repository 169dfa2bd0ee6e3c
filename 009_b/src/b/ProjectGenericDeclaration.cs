namespace b {
  using a;
  using CompilerModel;

  /// <summary>
  /// Placeholder for a method's generic parameter, identified by position; it has no constraints
  /// and is invariant.
  /// </summary>
  internal class ProjectGenericDeclaration : CompilerDirective {
    int parNo;
    Member parentDecl;

    public ProjectGenericDeclaration(CodeCompletionProvider pf, int number, string name)
      : base(null, pf) {
      this.parNo = number;
      // Stores the name together with its upper-cased form used for lookups.
      SetName(name, Helper.GetUpperName(name));
    }
    public override TypeDeclaration GetConstraint(int constraintNr) {
      return null;
    }

    public override int get_ParameterNo() {
      return parNo;
    }

    public override TypeDeclaration get_OwnerType() {
        return null;
    }

    public override Member get_OwnerMethod() {
      return parentDecl;
    }

    public override bool get_IsReference() {
      return false;
    }

    public override bool get_EmptyPublicCtors() {
      return false;
    }
    public override int get_ConstraintCount() {
      return 0;
    }
    /// <summary>
    /// Set-only; the owner stays null until it is assigned, and get_OwnerMethod returns that value.
    /// </summary>
    public Member OwnerMethod {
      set { parentDecl = value; }
    }

    public override GenericsVariance Variance {
      get { return GenericsVariance.Invariant; }
    }

    public override bool IsExported {
      get { return true; }
    }
  }
}
