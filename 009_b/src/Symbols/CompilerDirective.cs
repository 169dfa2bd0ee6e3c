namespace ڄ
{
  /// <summary>
  /// A generic parameter of a type or method as the code model sees it (from source or from
  /// metadata): a type whose owner, position, variance and constraints the subclass gives.
  /// </summary>
  public abstract class CompilerDirective : TypeReference
  {
    protected CompilerDirective(object source, OverloadResolver provider) : base(source, provider)
    {
    }

    public override TypeKind Kind
    {
      get { return TypeKind.GenericParameter; }
    }

    /// <summary>The parameter's key as the compiler's generic parameter writes it: !n(owner) or !!n.</summary>
    public override string FullName
    {
      get
      {
        if (OwnerMethod == null)
          return "!" + ParameterNo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "(" + Helpers.GetDisplayTypeName(OwnerType) + ")";
        return "!!" + ParameterNo.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
      }
    }

    /// <summary>As the compiler's generic parameter answers it: the owner type's, else the owner method's.</summary>
    public override bool HasMethodScope
    {
      get
      {
        if (OwnerType == null)
          return OwnerMethod != null && OwnerMethod.HasMethodScope;
        return OwnerType.HasMethodScope;
      }
    }

    public abstract int ParameterNo { get; }
    public abstract TypeReference OwnerType { get; }
    public abstract Member OwnerMethod { get; }
    public abstract GenericVariance Variance { get; }
    public abstract int ConstraintCount { get; }
    public abstract bool EmptyPublicCtors { get; }
    public abstract TypeReference GetConstraint(int index);

    /// <summary>Whether the parameter shows in lists; a generic parameter is visible unless hidden.</summary>
    public virtual bool IsVisible
    {
      get { return true; }
    }
  }
}
