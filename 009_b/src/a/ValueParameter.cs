namespace a {

  /// <summary>
  /// Implicit "value" parameter of a property setter, whose type is taken from the property's
  /// declared type.
  /// </summary>
  public class ValueParameter : ڄ.ParameterSymbol, ISourceElement, ڄ.IParameterElement {
    // The declared type as the compiler's parameter reads it.
    public override ڄ.TypeReference Type { get { return ResolvedType; } }

    private CodeCompletionProvider provider;
    private SourceTypeBase declaringType;
    private ڄ.MethodSymbol member;
    private b.DisplayNodeBase propertyNode;
    private b.CodeDocument document;
    private object tag;

    bool ISourceElement.IsExternal() {
      return false;
    }

    public ValueParameter(SourceTypeBase ownerType, ڄ.MethodSymbol ownerMember, b.CodeDocument ownerDocument, b.DisplayNodeBase node, CodeCompletionProvider completionProvider) {
      this.document = ownerDocument;
      this.propertyNode = node;
      this.declaringType = ownerType;
      this.member = ownerMember;
      this.provider = completionProvider;
    }

    public ڄ.SlotInfo GetMemberSlot(int slot) {
      ڄ.SlotInfo result = default(ڄ.SlotInfo);
      return result;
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
        return false;
      }
    }

    /// <summary>
    /// Resolved again on every access, in the context of the owning member and declaring type, from
    /// the property node's TypeNode.
    /// </summary>
    public ڄ.TypeReference ResolvedType {
      get {
        return this.provider.ResolveTypeReference(this.member, (ڄ.TypeReference)this.declaringType, this.document, this.propertyNode.TypeNode);
      }
    }

    public string FullName {
      get {
        return this.ResolvedType.FullName;
      }
    }

    public override ڄ.ParameterMode Modifier {
      get {
        return ڄ.ParameterMode.None;
      }
    }

    public override ڄ.AttributeCollection Attributes {
      get {
        return null;
      }
    }

    public System.ComponentModel.EditorBrowsableState BrowsableState {
      get {
        return System.ComponentModel.EditorBrowsableState.Always;
      }
    }

    public ڄ.MethodSymbol TypeRef {
      get {
        return this.member;
      }
    }

    public ڄ.Category MemberKind {
      get {
        return ڄ.Category.Parameter;
      }
    }

    public b.SyntaxNode Node {
      get {
        return null;
      }
    }

    public bool External {
      get {
        return ((ISourceElement)this).IsExternal();
      }
    }

    public string SourceText {
      get {
        return "";
      }
    }

    // The name as the compiler's parameter reads it (the same as ParameterName).
    public override string Name {
      get {
        return ParameterName;
      }
    }

    public string ParameterName {
      get {
        return "value";
      }
    }

    public string UpperName {
      get {
        return "VALUE";
      }
    }

    /// <summary>
    /// Hash of the fixed name "VALUE", computed on each call.
    /// </summary>
    public int NameHash {
      get {
        return ڄ.Helpers.GetStringHash(this.UpperName);
      }
    }

    public int Index {
      get {
        return 0;
      }
    }
  }
}
