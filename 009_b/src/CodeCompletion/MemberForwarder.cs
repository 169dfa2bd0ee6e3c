namespace CodeCompletion
{
  using CoreModel;

  /// <summary>
  /// A member of one type that stands for a member of another: the metaclass view
  /// (NetMetaClassTypeDeclaration) lists its class's static methods through forwarders, whose
  /// declaring type is the metaclass. Everything but the declaring type is the target's.
  /// </summary>
  public class MemberForwarder : MethodSymbol
  {
    private readonly TypeReference owner;
    private readonly MethodSymbol target;

    public MemberForwarder(TypeReference owner, MethodSymbol target)
    {
      this.owner = owner;
      this.target = target;
    }

    /// <summary>The member the forwarder stands for.</summary>
    public MethodSymbol Target
    {
      get { return target; }
    }

    /// <summary>Whether the forwarder lists a static method of the class on its metaclass.</summary>
    public bool IsMetaClassMember { get; set; }

    public override TypeReference DeclaringType
    {
      get { return owner; }
      set { }
    }

    public override string Name
    {
      get { return target.Name; }
      set { }
    }

    public override bool IsStatic
    {
      get { return target.IsStatic; }
      set { }
    }

    public override MethodKind2 Kind
    {
      get { return target.Kind; }
    }

    public override AccessLevel Visibility
    {
      get { return target.Visibility; }
      set { }
    }

    public override ParameterSymbol Result
    {
      get { return target.Result; }
      set { }
    }

    public override int ParameterCount
    {
      get { return target.ParameterCount; }
    }

    public override ParameterSymbol GetParameter(int index)
    {
      return target.GetParameter(index);
    }
  }
}
