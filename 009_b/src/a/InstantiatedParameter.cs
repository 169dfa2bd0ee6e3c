namespace a {
  using System;

  /// <summary>
  /// Wraps a parameter so that its type is instantiated against the declaring generic type.
  /// </summary>
  class InstantiatedParameter : ڄ.ParameterSymbol, ڄ.IParameterElement {
    // The declared type as the compiler's parameter reads it.
    public override ڄ.TypeReference Type { get { return ResolvedType; } }

    private ڄ.TypeReference declaringType;
    private ڄ.ParameterSymbol parameter;
    private object tag;

    public InstantiatedParameter(ڄ.TypeReference ownerType, ڄ.ParameterSymbol baseParameter) {
      this.declaringType = ownerType;
      this.parameter = baseParameter;
    }

    public ڄ.SlotInfo GetMemberSlot(int slot) {
      ڄ.SlotInfo result = default(ڄ.SlotInfo);
      return result;
    }

    public ڄ.ICodeNode Symbol {
      get {
        return this.parameter.Owner;
      }
    }

    public object Tag {
      get {
        return this.tag;
      }
      set {
        this.tag = value;
      }
    }

    public bool HasDefault {
      get {
        return this.parameter.HasDefault;
      }
    }

    /// <summary>
    /// Instantiated on every access through the owner; e.g. a parameter of type T on a
    /// List&lt;Integer&gt; would resolve to Integer.
    /// </summary>
    public ڄ.TypeReference ResolvedType {
      get {
        return this.declaringType.Owner.InstantiateGenerics(this.declaringType, this.parameter.ResolvedType);
      }
    }

    public string FullName {
      get {
        return ڄ.Helpers.GetDisplayTypeName(this.ResolvedType);
      }
    }

    public override ڄ.ParameterMode Modifier {
      get {
        return this.parameter.Modifier;
      }
    }

    public override ڄ.AttributeCollection Attributes {
      get {
        return this.parameter.Attributes;
      }
    }

    public ڄ.Category MemberKind {
      get {
        return ڄ.Category.Parameter;
      }
    }

    /// <summary>
    /// Returns the parameter's name, not documentation text.
    /// </summary>
    public string Documentation {
      get {
        return this.parameter.Name;
      }
    }

    public bool IsHidden {
      get {
        return false;
      }
    }

    // The wrapped parameter's name, as the compiler's parameter reads it.
    public override string Name {
      get {
        return this.parameter.Name;
      }
    }

    public string UpperName {
      get {
        return this.parameter.UpperName;
      }
    }

    public int NameHash {
      get {
        return this.parameter.NameHash;
      }
    }

    public int Index {
      get {
        return 0;
      }
    }
  }
}
