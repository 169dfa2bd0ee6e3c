/*
 * Models an implicit parameter fixed to the name value, whose type is the type written on a given
 * declaration node. That type is resolved on each read through the completion provider, using the
 * owning method, declaring type and document given to the constructor. Every other property is a
 * constant, and the parameter reports no source node, no source text, no attributes and no default
 * value.
 */
namespace CodeCompletion {

  public class ValueParameter : CoreModel.ParameterSymbol, ISourceElement, CoreModel.IParameterElement {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ResolvedType; } }

    private CodeCompletionProvider provider;
    private SourceTypeBase declaringType;
    private CoreModel.MethodSymbol member;
    /// <summary>
    /// Supplies the TypeNode whose type this parameter takes.
    /// </summary>
    private ParseTree.DisplayNodeBase propertyNode;
    private ParseTree.CodeDocument document;
    private object tag;

    bool ISourceElement.IsExternal() {
      return false;
    }

    public ValueParameter(SourceTypeBase ownerType, CoreModel.MethodSymbol ownerMember, ParseTree.CodeDocument ownerDocument, ParseTree.DisplayNodeBase node, CodeCompletionProvider completionProvider) {
      this.document = ownerDocument;
      this.propertyNode = node;
      this.declaringType = ownerType;
      this.member = ownerMember;
      this.provider = completionProvider;
    }

    public CoreModel.SlotInfo GetMemberSlot(int slot) {
      CoreModel.SlotInfo result = default(CoreModel.SlotInfo);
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

    public CoreModel.TypeReference ResolvedType {
      get {
        // Not cached: each read asks the provider again, with the owning member as the method
        // context, so FullName and Type repeat the resolution as well.
        return this.provider.ResolveTypeReference(this.member, (CoreModel.TypeReference)this.declaringType, this.document, this.propertyNode.TypeNode);
      }
    }

    public string FullName {
      get {
        return this.ResolvedType.FullName;
      }
    }

    public override CoreModel.ParameterMode Modifier {
      get {
        return CoreModel.ParameterMode.None;
      }
    }

    public override CoreModel.AttributeCollection Attributes {
      get {
        return null;
      }
    }

    public System.ComponentModel.EditorBrowsableState BrowsableState {
      get {
        return System.ComponentModel.EditorBrowsableState.Always;
      }
    }

    public CoreModel.MethodSymbol TypeRef {
      get {
        return this.member;
      }
    }

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.Parameter;
      }
    }

    public ParseTree.SyntaxNode Node {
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
        // Name and ParameterName both return this literal. UpperName and NameHash below must stay
        // its upper-case form so that hash and name lookups agree.
        return "value";
      }
    }

    public string UpperName {
      get {
        return "VALUE";
      }
    }

    public int NameHash {
      get {
        // Hash of the constant VALUE, recomputed on each read.
        return CoreModel.Helpers.GetStringHash(this.UpperName);
      }
    }

    public int Index {
      get {
        return 0;
      }
    }
  }
}
