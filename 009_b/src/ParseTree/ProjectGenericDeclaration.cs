/*
 * A generic parameter placeholder that records its position number and a name together with its
 * upper-case form. It has no constraints, no owner type and no public constructor requirements.
 * The owning method stays null until SetOwnerMethod is called, and OwnerMethod returns whatever
 * was assigned.
 */
namespace ParseTree {
  using CodeCompletion;
  using CoreModel;

  internal class ProjectGenericDeclaration : CompilerDirective {
    int parNo;
    Member parentDecl;

    public ProjectGenericDeclaration(CodeCompletionProvider pf, int number, string name)
      : base(null, pf) {
      this.parNo = number;
      // The upper-case form comes from Helpers.ToUpperFast, which keeps lookups by upper-case name
      // consistent.
      SetNames(name, Helpers.ToUpperFast(name));
    }
    public override TypeReference GetConstraint(int constraintNr) {
      return null;
    }

    public override int ParameterNo {
      get { return parNo; }
    }

    public override TypeReference OwnerType {
        get { return null; }
    }

    public override Member OwnerMethod {
      get { return parentDecl; }
    }

    public override bool IsReference {
      get { return false; }
    }

    public override bool EmptyPublicCtors {
      get { return false; }
    }
    public override int ConstraintCount {
      get { return 0; }
    }
    /// <summary>
    /// The owner stays null until it is assigned, and OwnerMethod returns that value.
    /// </summary>
    public void SetOwnerMethod(Member value) {
      parentDecl = value;
    }

    public override GenericVariance Variance {
      get { return GenericVariance.None; }
    }

    public override bool IsExported {
      get { return true; }
    }
  }
}
