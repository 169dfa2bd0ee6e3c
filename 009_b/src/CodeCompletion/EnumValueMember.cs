/*
 * Models one enum value as a completion member whose type is the enum that declares it. The
 * constructor reads the value's name from its parse node and stores the name's upper-case form and
 * that form's hash, which Index returns for name lookups. Most other properties return fixed
 * answers, such as static, public and not virtual, or read straight through to the parse node or
 * the declaring type. The attribute collection is created only when first requested.
 */
namespace CodeCompletion {
  using System;
  using System.ComponentModel;
  using System.Text;

  /// <summary>
  /// An enum value exposed as a static constant whose type is the enum itself.
  /// </summary>
  public partial class EnumValueMember : ISourceElement, IIndexedElement, CoreModel.IVariable, CoreModel.IConstant, SourceMember, CoreModel.IEntity {
    /// <summary>
    /// Hash of upperName, computed once in the constructor and exposed through Index.
    /// </summary>
    private int hash;
    private string upperName;
    private SourceTypeBase declaringType;
    private ParseTree.EnumValueNode node;
    private object tag;
    private CoreModel.AttributeCollection cache;

    public int Index {
      get {
        return this.hash;
      }
    }

    bool ISourceElement.IsExternal() {
      return this.declaringType.External;
    }

    /// <summary>
    /// The attribute collection is created on first access and kept for later calls.
    /// </summary>
    private CoreModel.AttributeCollection GetCache() {
      // Repeated calls return the same collection instance once it exists.
      if (this.cache != null) {
        return this.cache;
      }
      this.cache = new CoreModel.AttributeCollection();
      return this.cache;
    }

    public EnumValueMember(ParseTree.EnumValueNode valueNode, SourceTypeBase ownerType) {
      this.node = valueNode;
      this.declaringType = ownerType;
      // RawName reads this.node, so the node has to be assigned before this line; moving it below
      // would dereference a null node.
      this.upperName = CoreModel.Helpers.ToUpperFast(this.RawName);
      this.hash = CoreModel.Helpers.GetStringHash(this.upperName);
    }

    /// <summary>
    /// The slot argument is ignored, and a default SlotInfo is returned for every index.
    /// </summary>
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

    public ObsoleteAttribute ObsoleteInfo {
      get {
        return null;
      }
    }

    public CoreModel.AttributeCollection Cache {
      get {
        return this.GetCache();
      }
    }

    /// <summary>
    /// The declaring enum doubles as the value's type, so ResolvedType, ResolvedTypeAlias and
    /// DeclaringType all return the same reference.
    /// </summary>
    public CoreModel.TypeReference ResolvedType {
      get {
        return this.declaringType;
      }
    }

    public bool IsStatic {
      get {
        return true;
      }
    }

    /// <summary>
    /// Enum values are static constants, never abstract, and are always hidden.
    /// </summary>
    public bool IsAbstract {
      get {
        return false;
      }
    }

    public CoreModel.AccessLevel Visibility {
      get {
        return CoreModel.AccessLevel.Public;
      }
    }

    public EditorBrowsableState BrowsableState {
      get {
        return EditorBrowsableState.Always;
      }
    }

    public ParseTree.AttributeSectionCollection Attributes {
      get {
        return null;
      }
    }

    public string RawName {
      get {
        // Read from the node on each call, unlike UpperName, which is cached at construction, so
        // the two can disagree if the identifier node is later edited.
        return this.node.Identifier.GetString(false);
      }
    }

    public string UpperName {
      get {
        return this.upperName;
      }
    }

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.EnumValue;
      }
    }

    public CoreModel.TypeReference DeclaringType {
      get {
        return this.declaringType;
      }
    }

    public CoreModel.TypeReference ResolvedTypeAlias {
      get {
        return this.ResolvedType;
      }
    }

    public bool IsHidden {
      get {
        return true;
      }
    }

    /// <summary>The documentation written before the enum value.</summary>
    public string DocText {
      get {
        return this.node.GetDocumentation();
      }
    }

    public ParseTree.SyntaxNode Node {
      get {
        return this.node;
      }
    }

    /// <summary>
    /// Follows the declaring type's External flag through the explicit ISourceElement
    /// implementation.
    /// </summary>
    public bool External {
      get {
        return ((ISourceElement)this).IsExternal();
      }
    }

    public string SourceText {
      get {
        return this.node.GetText();
      }
    }

    public bool IsVirtual {
      get {
        return false;
      }
    }

    public int Index5 {
      get {
        return 0;
      }
    }

    public bool IsMember {
      get {
        return true;
      }
    }
  }
}
