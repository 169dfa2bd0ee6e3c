/*
 * Presents one name of a parsed field declaration to code completion as a field member. The
 * constructor fixes the name's upper-case form and its hash once, so lookups through Index and
 * UpperName reuse them. Most other properties read the field node or the declaring type afresh on
 * each access. Type resolution and browsability are worked out from the parse tree when asked,
 * through the completion provider and the node's attributes.
 */
namespace CodeCompletion {
  using System;
  using System.ComponentModel;

  public class FieldMember : ISourceElement, IIndexedElement, CoreModel.IVariable, SourceMember, CoreModel.IEntity {
    /// <summary>
    /// Hash of upperName, set once in the constructor and returned by Index for fast name matching.
    /// </summary>
    private int hash;
    private string upperName;
    private CodeCompletionProvider provider;
    private SourceTypeBase declaringType;
    /// <summary>
    /// Which of the node's declared names this member stands for, since one field node can carry
    /// several names.
    /// </summary>
    private int nameIndex;
    private ParseTree.FieldNode node;
    private object tag;

    public int Index {
      get {
        return this.hash;
      }
    }

    public EditorBrowsableState BrowsableState {
      get {
        EditorBrowsableState state = EditorBrowsableState.Always;
        // Looks for an EditorBrowsable attribute on the field. The state stays Always when the
        // attribute is missing, has no arguments, or its first argument is not a qualified name.
        ParseTree.AttributeNode attribute = (this.node.Attributes.FindAttribute("System.ComponentModel.EditorBrowsable") as ParseTree.AttributeNode);
        if (attribute != null && attribute.Arguments.Items.Count > 0) {
          ParseTree.ParseNode argument = attribute.Arguments.Items[0].Value;
          if (argument.Count > 0 && argument[0] is ParseTree.QualifiedName) {
            string text = argument[0].GetString(false).Trim();
            // Keeps the text after the last dot, so EditorBrowsableState.Never gives Never. With
            // no dot, LastIndexOf returns -1 and the whole text is kept.
            text = text.Substring(text.LastIndexOf('.') + 1);
            try {
              // Enum.Parse throws on text that names no enum member, and the empty catch then
              // leaves the state at Always.
              state = (EditorBrowsableState)Enum.Parse(typeof(EditorBrowsableState), text);
            }
            catch {
            }
          }
        }
        return state;
      }
    }

    bool ISourceElement.IsExternal() {
      return this.declaringType.External;
    }

    public FieldMember(ParseTree.FieldNode fieldNode, int index, SourceTypeBase ownerType, CodeCompletionProvider completionProvider) {
      this.provider = completionProvider;
      this.node = fieldNode;
      this.nameIndex = index;
      this.declaringType = ownerType;
      // RawName reads node and nameIndex, so both must be assigned before this line. The upper
      // name and hash are not recomputed afterwards.
      this.upperName = CoreModel.Helpers.ToUpperFast(this.RawName);
      this.hash = CoreModel.Helpers.GetStringHash(this.upperName);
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

    public ObsoleteAttribute ObsoleteInfo {
      get {
        return null;
      }
    }

    public ParseTree.AttributeSectionCollection Document {
      get {
        return this.node.Attributes;
      }
    }

    public CoreModel.TypeReference ResolvedType {
      get {
        // Resolved again on every read, with no method context, against the declaring type and its
        // document taken as a CodeDocument.
        return this.provider.ResolveTypeReference((CoreModel.MethodSymbol)null, (CoreModel.TypeReference)this.declaringType, (this.declaringType.Document as ParseTree.CodeDocument), this.node.TypeNode);
      }
    }

    public bool IsStatic {
      get {
        return this.node.IsStatic;
      }
    }

    public bool IsAbstract {
      get {
        return this.node.HasModifier(Tokens.TokenKind.Abstract);
      }
    }

    public CoreModel.AccessLevel Visibility {
      get {
        return ParseTree.KeywordRegistry.ToVisibility(this.node.VisibilityToken);
      }
    }

    public string RawName {
      get {
        return this.node.GetName(this.nameIndex).GetString(false);
      }
    }

    public string UpperName {
      get {
        return this.upperName;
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
        return this.IsStatic;
      }
    }

    public ParseTree.FieldNode Source {
      get {
        return this.node;
      }
    }

    /// <summary>The documentation written before the field's declaration.</summary>
    public string DocText {
      get {
        return this.node.GetDocumentation();
      }
    }

    public ParseTree.SyntaxNode Node {
      get {
        // Gives the node's first child when the declaration has any names, otherwise null.
        return ((this.node.NameCount <= 0) ? null : this.node[0]);
      }
    }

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

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.Field;
      }
    }

    public bool IsVirtual {
      get {
        return false;
      }
    }

    public int Index2 {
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
