/*
 * Wraps a method parameter so that its type is seen through a given declaring type, with that
 * type's generic arguments substituted. Name, modifier, attributes and the default flag come
 * straight from the wrapped parameter; only the type is derived again.
 */
namespace CodeCompletion {
  using System;

  class InstantiatedParameter : CoreModel.ParameterSymbol, CoreModel.IParameterElement {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ResolvedType; } }

    private CoreModel.TypeReference declaringType;
    /// <summary>
    /// The wrapped parameter, whose ResolvedType is the type before substitution.
    /// </summary>
    private CoreModel.ParameterSymbol parameter;
    private object tag;

    public InstantiatedParameter(CoreModel.TypeReference ownerType, CoreModel.ParameterSymbol baseParameter) {
      this.declaringType = ownerType;
      this.parameter = baseParameter;
    }

    public CoreModel.SlotInfo GetMemberSlot(int slot) {
      CoreModel.SlotInfo result = default(CoreModel.SlotInfo);
      return result;
    }

    public CoreModel.ICodeNode Symbol {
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

    public CoreModel.TypeReference ResolvedType {
      get {
        // Recomputed on every read: the declaring type's owner substitutes the declaring type's
        // generic arguments into the wrapped parameter's resolved type. Type and FullName both go
        // through this.
        return this.declaringType.Owner.InstantiateGenerics(this.declaringType, this.parameter.ResolvedType);
      }
    }

    public string FullName {
      get {
        return CoreModel.Helpers.GetDisplayTypeName(this.ResolvedType);
      }
    }

    public override CoreModel.ParameterMode Modifier {
      get {
        return this.parameter.Modifier;
      }
    }

    public override CoreModel.AttributeCollection Attributes {
      get {
        return this.parameter.Attributes;
      }
    }

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.Parameter;
      }
    }

    public string Documentation {
      get {
        // Holds the wrapped parameter's name.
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
