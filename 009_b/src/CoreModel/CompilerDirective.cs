namespace CoreModel
{
  /// <summary>
  /// A generic parameter of a type or method as the code model sees it (from source or from
  /// metadata): the compiler's generic parameter (GenericParameterSymbol), whose owner, position,
  /// variance and constraints the subclass gives; once its constraints are in, ComputeConstraints
  /// (EndUpdate) points its lookups at them.
  /// </summary>
  public abstract class CompilerDirective : GenericParameterSymbol
  {
    protected CompilerDirective(object source, OverloadResolver provider) : base(source, provider)
    {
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

    /// <summary>Ends adding constraints: the lookups go to them from now on (ComputeConstraints).</summary>
    public void EndUpdate()
    {
      ComputeConstraints();
    }

    /// <summary>Whether the parameter shows in lists; a generic parameter is visible unless hidden.</summary>
    public virtual bool IsVisible
    {
      get { return true; }
    }
  }
}
